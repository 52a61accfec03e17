/// <summary>
/// The player's body in the level. It carries the player's collider and, once attached to the
/// camera rig, follows the headset.
/// </summary>
public class PlayerVR : MonoBehaviourSingleton<PlayerVR>
{
    public bool HasShotAtLeastOnce;

    /// <summary>
    /// Puts the body on the headset of the current avatar.
    /// </summary>
    public void AttachToCameraRig()
    {
        transform.SetParent(VrTrackingSystem.Avatar.Head);
        transform.ResetLocalTransform();
    }
}
