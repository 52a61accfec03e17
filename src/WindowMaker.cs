/*
 * Holds settings and working lists for shaping a glass window and needs a BreakGlass component on
 * the same object. The settings are a ray count, shatter density, angle and distance thresholds,
 * an environment layer mask, side-reversal flags and a thickness. It declares fields only.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(BreakGlass))]
public class WindowMaker : MonoBehaviour
{
    public int RaysAmount = 100;

    public float ShatterDensity = 4f;

    public float AngleThreshold = 10f;

    public float DistanceThreshold = 0.5f;

    public LayerMask Enviro;

    private Mesh glassMesh;

    [HideInInspector]
    public Bounds MeshBounds;

    private List<Vector3> EnviroHits = new List<Vector3>();

    private List<Vector3> GlassCorners = new List<Vector3>();

    public bool RevertSide;

    [HideInInspector]
    public bool RevertFront = true;

    [HideInInspector]
    public bool RevertBack;

    public float Thickness = 0.01f;

    public bool initialized = false;

    private class Vert
    {
        public Vector3 position;

        public bool visited;
    }
}
