using UnityEngine;

/// <summary>Event containing information about the pointer event</summary>
public struct PointerEventArgs
{
    /// <summary> Controller index belongs to </summary>
    public uint controllerIndex;

    /// <summary> Pressed flags </summary>
    public uint flags;
	
	/// <summary>Distance of the hit (from the raycast) for the object that the pointer found</summary>
    public float distance;

    /// <summary>The transform of the object that the pointer hit (from the raycast)</summary>
    public Transform target;
}
