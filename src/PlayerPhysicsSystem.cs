/*
 * Samples each hand controller's position and rotation once per frame and turns the change since
 * the last frame into linear and angular velocity over real time. It then writes a smoothed copy
 * of each onto that controller's physics component. OnPlayerRegister must run before the first
 * LateUpdate, because it creates the per-hand state that LateUpdate shifts and overwrites.
 * LateUpdate runs after every Update, so a pose set by tracking in Update is already in place when
 * it is sampled.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerPhysicsSystem : PlayerSystem<PlayerPhysicsSystem>
{
    /// <summary>
    /// Each hand keeps its own previous and current samples, so the two hands' velocities never
    /// mix.
    /// </summary>
    private ControllerPhysicsVariables rightControllerPhysics;
    private ControllerPhysicsVariables leftControllerPhysics;

    /// <summary>
    /// Other code reads these only through the static properties MinLinearVelocityToThrow and
    /// MinAngularVelocityToThrow below.
    /// </summary>
    [SerializeField] private float  minLinearVelocityToThrow = 6f;
    [SerializeField] private float  minAngularVelocityToThrow = 3f;
    /// <summary>
    /// Multiplied by frame time and SmoothingRateScale to give the Lerp factor. At 90 fps with a
    /// speed of 1, t = 0.0111 * 1 * 100 = 1.11, which Lerp clamps to 1, so this frame's raw
    /// velocity is used as is. At 0.5, t is about 0.56, roughly half way between last and current.
    /// </summary>
    [Range(0.1f, 10f)]public float vectorSmoothSpeed = 1f;

    /// <summary>
    /// A plain scale factor of 100 on the frame time in the smoothing blend.
    /// </summary>
    private const float SmoothingRateScale = 100f;

    public override void OnPlayerRegister()
    {
        // Fresh state holds default values until the first LateUpdate shifts in a real sample.
        rightControllerPhysics = new ControllerPhysicsVariables();
        leftControllerPhysics = new ControllerPhysicsVariables();
    }

    /// <summary>
    /// Static shortcuts, so callers need no reference to the instance.
    /// </summary>
    public static float MinLinearVelocityToThrow { get { return PlayerPhysicsSystem.Instance.minLinearVelocityToThrow; } }
    public static float MinAngularVelocityToThrow { get { return PlayerPhysicsSystem.Instance.minAngularVelocityToThrow; } }

    private void LateUpdate()
    {
        
        // The current sample moves into last before the new one is read, so each pair spans
        // exactly one frame.
        rightControllerPhysics.lastPosition = rightControllerPhysics.currentPosition;
        rightControllerPhysics.currentPosition = playerAvatar.RightController.CurrentController.transform.position;
        rightControllerPhysics.lastRotation = rightControllerPhysics.currentRotation;
        rightControllerPhysics.currentRotation = playerAvatar.RightController.CurrentController.transform.rotation;
        
        leftControllerPhysics.lastPosition = leftControllerPhysics.currentPosition;
        leftControllerPhysics.currentPosition = playerAvatar.LeftController.CurrentController.transform.position;
        leftControllerPhysics.lastRotation = leftControllerPhysics.currentRotation;
        leftControllerPhysics.currentRotation = playerAvatar.LeftController.CurrentController.transform.rotation;

        // Velocity is computed only after both poses are updated, and the previous raw velocity is
        // saved first so the blend has two frames to mix.
        rightControllerPhysics.lastVelocity = rightControllerPhysics.currentVelocity;
        rightControllerPhysics.currentVelocity = CalculateLinearVelocity(rightControllerPhysics);
        // Only the physics component gets the smoothed value. currentVelocity keeps the raw one,
        // so the next frame blends raw against raw rather than against an earlier smoothed result.
        playerAvatar.RightController.CurrentController.physics.velocity = Vector3.Lerp(rightControllerPhysics.lastVelocity, rightControllerPhysics.currentVelocity, Time.unscaledDeltaTime * vectorSmoothSpeed * SmoothingRateScale);

        rightControllerPhysics.lastAngularVelocity = rightControllerPhysics.currentAngularVelocity;
        rightControllerPhysics.currentAngularVelocity = CalculateAngularVelocity(rightControllerPhysics);
        playerAvatar.RightController.CurrentController.physics.angularVelocity = Vector3.Lerp(rightControllerPhysics.lastAngularVelocity, rightControllerPhysics.currentAngularVelocity, Time.unscaledDeltaTime * vectorSmoothSpeed * SmoothingRateScale);

        leftControllerPhysics.lastVelocity = leftControllerPhysics.currentVelocity;
        leftControllerPhysics.currentVelocity = CalculateLinearVelocity(leftControllerPhysics);
        playerAvatar.LeftController.CurrentController.physics.velocity = Vector3.Lerp(leftControllerPhysics.lastVelocity, leftControllerPhysics.currentVelocity, Time.unscaledDeltaTime * vectorSmoothSpeed * SmoothingRateScale);

        leftControllerPhysics.lastAngularVelocity = leftControllerPhysics.currentAngularVelocity;
        leftControllerPhysics.currentAngularVelocity = CalculateAngularVelocity(leftControllerPhysics);
        playerAvatar.LeftController.CurrentController.physics.angularVelocity = Vector3.Lerp(leftControllerPhysics.lastAngularVelocity, leftControllerPhysics.currentAngularVelocity, Time.unscaledDeltaTime * vectorSmoothSpeed * SmoothingRateScale);
    }

    /// <summary>
    /// Angle comes out in degrees from ToAngleAxis, so the result is degrees per second around the
    /// axis, not radians. An angle past 180 is the same turn the short way round, so it is taken as
    /// a negative one.
    /// </summary>
    Vector3 CalculateAngularVelocity(ControllerPhysicsVariables physics)
    {
        // Current times the inverse of last gives the turn taken from the last frame to this one.
        Quaternion deltaRotation = physics.currentRotation * Quaternion.Inverse(physics.lastRotation);
        deltaRotation.ToAngleAxis(out physics.currentAngularVelocityAngle, out physics.currentAngularVelocityAxis);
        if (physics.currentAngularVelocityAngle > 180f)
        {
            physics.currentAngularVelocityAngle -= 360f;
        }
        // A 9 degree turn over 0.01 s gives 900 degrees per second about the axis.
        Vector3 angularVelocity = physics.currentAngularVelocityAxis * physics.currentAngularVelocityAngle / Time.unscaledDeltaTime;
        return angularVelocity;
    }

    /// <summary>
    /// Metres per second of real time, as the throw and punch thresholds read it.
    /// </summary>
    Vector3 CalculateLinearVelocity(ControllerPhysicsVariables physics)
    {
        // Unscaled time keeps the result tied to real hand speed whatever Time.timeScale is. For
        // example, 0.05 m moved in 0.0111 s gives about 4.5 m/s.
        return (physics.currentPosition - physics.lastPosition) / Time.unscaledDeltaTime;
    }

}
