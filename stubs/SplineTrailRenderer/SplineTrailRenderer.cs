// Stand-in for the Spline Trail Renderer asset: keeps its maximum trail length; draws nothing.
using UnityEngine;

public class SplineTrailRenderer : MonoBehaviour
{
    public float maxLength = 50f;
}
