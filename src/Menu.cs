using UnityEngine;

/// <summary>
/// A menu that draws its own UI; the IMenu views it holds handle their part between its begin and
/// end.
/// </summary>
public class Menu : MonoBehaviour
{
}
