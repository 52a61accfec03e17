using UnityEngine;

/// <summary>
/// Follows how the player's body moves: the movement of the last frame and a smoothed velocity in
/// game time, which enemies use to lead their aim.
/// </summary>
public class PlayerControllerBase : MonoBehaviourSingleton<PlayerControllerBase>
{
    /// <summary>
    /// Thrown objects moving faster than this shatter on impact.
    /// </summary>
    public float MinShatterSpeedForObjects = 5f;
    /// <summary>
    /// Share of each new frame's velocity in the estimate.
    /// </summary>
    [Range(0f, 1f)] public float velocitySmoothing = 0.3f;

    private Vector3 lastPosition;
    private Vector3 estimatedVelocity;

    public Vector3 LastFrameMovement { get; private set; }

    public Vector3 GetEstimatedVelocity()
    {
        return estimatedVelocity;
    }

    private void Start()
    {
        lastPosition = transform.position;
    }

    /// <summary>
    /// Measured after the headset has moved this frame. While time stands still the estimate is
    /// kept.
    /// </summary>
    private void LateUpdate()
    {
        LastFrameMovement = transform.position - lastPosition;
        lastPosition = transform.position;
        if (Time.deltaTime > 0f)
        {
            estimatedVelocity = Vector3.Lerp(estimatedVelocity, LastFrameMovement / Time.deltaTime, velocitySmoothing);
        }
    }
}
