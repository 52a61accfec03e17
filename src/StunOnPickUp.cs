using UnityEngine;

/// <summary>
/// Marks a throwable item whose first pickup stuns every enemy in the scene; ThrowableItem does
/// the stunning when it finds this component.
/// </summary>
public class StunOnPickUp : MonoBehaviour
{
}
