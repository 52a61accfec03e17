/*
 * Turns the object to face the player. It snaps on Start, then turns at most Speed degrees per
 * second in each Update. Any axis marked Hold keeps its starting Euler angle, which is written
 * back after every turn.
 */
using UnityEngine;

public class EasyLookAtPlayer : MonoBehaviour {

    public float Speed = 15f;

    public bool HoldXAxis;
    public bool HoldYAxis;
    public bool HoldZAxis;

    Vector3 OriginalRotation;

    Transform VirtualTransform;

    [SerializeField]
    Vector3 RotationIntermediate;

    void Start()
    {
        OriginalRotation = transform.eulerAngles;

        // This refers to the same object, so LookAt and Rotate below act on this object's own
        // transform before the held axes are restored from OriginalRotation.
        VirtualTransform = transform;

        if (PlayerControllerBase.Instance != null)
            VirtualTransform.LookAt(PlayerControllerBase.Instance.transform.position);

        RotationIntermediate = VirtualTransform.eulerAngles;

        if (HoldXAxis)
            RotationIntermediate.x = OriginalRotation.x;

        if (HoldYAxis)
            RotationIntermediate.y = OriginalRotation.y;

        if (HoldZAxis)
            RotationIntermediate.z = OriginalRotation.z;

        transform.eulerAngles = RotationIntermediate;
    }

    void Update()
    {
        if (PlayerControllerBase.Instance != null)
           RotateTransformTowards(VirtualTransform, PlayerControllerBase.Instance.transform.position, Speed);
        
        RotationIntermediate = VirtualTransform.eulerAngles;

        if (HoldXAxis)
            RotationIntermediate.x = OriginalRotation.x;

        if (HoldYAxis)
            RotationIntermediate.y = OriginalRotation.y;

        if (HoldZAxis)
            RotationIntermediate.z = OriginalRotation.z;

        transform.eulerAngles = RotationIntermediate;
    }

    void RotateTransformTowards(Transform T, Vector3 target, float RotationSpeed, bool ignoreVerticalRotation = false, bool lockXRotation = false)
    {
        Vector3 targetDirection = target - T.transform.position;

        Vector3 newDirection = targetDirection.normalized;

        Vector3 newRotEuler = Quaternion.LookRotation(newDirection, Vector3.up).eulerAngles;

        // The step uses scaled Time.deltaTime, so the turn slows or stops with the time scale.
        float step = RotationSpeed * Time.deltaTime;

        Vector3 rotateVector = Magic(T.rotation.eulerAngles, newRotEuler);

        // The Euler delta is clamped as a whole vector, so its length never exceeds step degrees
        // in one frame.
        if (rotateVector.magnitude > step)
        {
            rotateVector = rotateVector.normalized * step;
        }

        if (lockXRotation)
        {
            rotateVector.x = 0;
        }

        T.Rotate(rotateVector);
    }

    /// <summary>
    /// Returns the signed per-axis Euler difference wrapped into -180..180, the short way round.
    /// For example, going from y 350 to y 10 gives -340, which becomes 360 - 340 = 20.
    /// </summary>
    public Vector3 Magic(Vector3 from, Vector3 to)
    {
        if (to.x > 360)
        {
            to.x = to.x % 360;
        }
        if (to.y > 360)
        {
            to.y = to.y % 360;
        }
        if (to.z > 360)
        {
            to.z = to.z % 360;
        }

        Vector3 result = to - from;

        float xabs = (result.x > 0) ? result.x : -result.x;

        if (xabs > 180)
        {
            result.x = (result.x > 0) ? -(360 - xabs) : 360 - xabs;
        }

        float yabs = (result.y > 0) ? result.y : -result.y;

        if (yabs > 180)
        {
            result.y = (result.y > 0) ? -(360 - yabs) : 360 - yabs;
        }

        float zabs = (result.z > 0) ? result.z : -result.z;

        if (zabs > 180)
        {
            result.z = (result.z > 0) ? -(360 - zabs) : 360 - zabs;
        }

        return result;
    }
}
