using UnityEngine;

/// <summary>
/// Keeps the child bodies collected in the editor, inactive ones included, so they are known at
/// run time even when a search of the hierarchy would miss them.
/// </summary>
public class ChildrenInEditor : MonoBehaviour
{
    public Rigidbody[] childrenRigidbodies = new Rigidbody[0];
}
