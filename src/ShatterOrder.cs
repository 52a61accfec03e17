using UnityEngine;

/// <summary>
/// One break waiting in ShatterableScheduler: a shatterable broken where it is, or a pane of glass
/// burst away from a point.
/// </summary>
public class ShatterOrder
{
    /// <summary>
    /// Speed of the glass burst, the lowest BreakGlass breaks at.
    /// </summary>
    private const float GlassBurstSpeed = 8f;

    private Shatterable shatterable;
    private BreakGlass glass;
    private Vector3 origin;

    public ShatterOrder ShatterNoForce(Shatterable target)
    {
        shatterable = target;
        return this;
    }

    public ShatterOrder ShatterGlass(BreakGlass target, Vector3 origin)
    {
        glass = target;
        this.origin = origin;
        return this;
    }

    /// <summary>
    /// A target destroyed, or glass broken, since the order was queued is left alone.
    /// </summary>
    public void Execute()
    {
        if (shatterable != null)
        {
            shatterable.ShatterNoForce();
        }
        if (glass != null && glass.gameObject.activeSelf)
        {
            Vector3 away = glass.transform.position - origin;
            glass.Break();
            glass.InitRadialScattering(glass.transform.position, away.normalized * GlassBurstSpeed);
        }
    }
}
