using UnityEngine;

/// <summary>
/// Box in the level, this object's transform applied to a unit cube, whose Multiplier scales the
/// tactical utility of the probes baked inside it (SHNavMesh.Bake).
/// </summary>
public class EvneTiaTacticalBoostArea : MonoBehaviour
{
    public float Multiplier = 2f;

    public bool IsPointInsideArea(Vector3 point)
    {
        Vector3 local = transform.InverseTransformPoint(point);
        return Mathf.Abs(local.x) <= 0.5f && Mathf.Abs(local.y) <= 0.5f && Mathf.Abs(local.z) <= 0.5f;
    }
}
