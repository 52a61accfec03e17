/*
 * Base for player singletons. OnGameInitialize stores the avatar and platform settings, calls the
 * OnPlayerRegister hook, and marks the system initialized only when an avatar was passed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSystem<T> : MonoBehaviourSingleton<T> where T : MonoBehaviourSingleton<T>
{
    protected bool isInitialized = false;
    protected VrPlayerAvatar playerAvatar;
    protected PlatformSettings currentDeviceSettings;

    public sealed override void OnGameInitialize(VrPlayerAvatar avatar, PlatformSettings currentPlatformSettings)
    {
        playerAvatar = avatar;
        currentDeviceSettings = currentPlatformSettings;
        // The hook runs before isInitialized is set, so an override still sees it as false.
        OnPlayerRegister();
        if (playerAvatar != null)
        {
            isInitialized = true;
        }
    }

    public virtual void OnPlayerRegister() { }

}
