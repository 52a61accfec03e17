using UnityEngine;

/// <summary>
/// Marks the gunman of the execution-or-attack choice scene; OldboyChoiceControl holds it.
/// </summary>
public class ChoiceShootingGuy : MonoBehaviour {
}
