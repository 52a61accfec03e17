/*
 * Freezes a Rigidbody during a scene pause and restores its kinematic flag and both velocities on
 * resume.
 */
using UnityEngine;

public class RigidbodyPauser : MonoBehaviour 
{
    public Rigidbody Rigidbody;
    public bool WasKinematic;
    public Vector3 LinearVelocity = Vector3.zero;
    public Vector3 AngularVelocity = Vector3.zero;

    public void OnScenePaused()
    {
        WasKinematic = Rigidbody.isKinematic;
        LinearVelocity = Rigidbody.velocity;
        AngularVelocity = Rigidbody.angularVelocity;
        // Saved before freezing. Pause and resume must alternate, because a second pause would
        // record the frozen state.
        Rigidbody.isKinematic = true;
    }

    public void OnSceneResumed()
    {
        Rigidbody.isKinematic = WasKinematic;
        Rigidbody.velocity = LinearVelocity;
        Rigidbody.angularVelocity = AngularVelocity;
    }
}
