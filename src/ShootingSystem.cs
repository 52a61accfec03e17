/*
 * Each frame, polls both hands. When a hand holds a gun pickup and is ready to interact, it feeds
 * the analog trigger value to the gun, fires an attack with a haptic pulse on the press frame, and
 * reports the release frame.
 */
using UnityEngine;

public class ShootingSystem : PlayerSystem<ShootingSystem>
{

    private VrHandController leftController;
    private VrHandController rightController;

    /// <summary>
    /// Caches both hands from the avatar; Update dereferences them, so this has to run before the
    /// first Update.
    /// </summary>
    public override void OnPlayerRegister()
    {
        leftController = playerAvatar.LeftController;
        rightController = playerAvatar.RightController;
    }

    /// <summary>
    /// False for a null proxy, a proxy without a Gun, or one not flagged as a gun pickup.
    /// </summary>
    public bool PickupCanShot(PickupProxy pickupProxy)
    {
        return pickupProxy != null && pickupProxy.Gun != null && pickupProxy.IsGunPickup;
    }

    void Update()
    {
        UpdateShootingFor(leftController);
        UpdateShootingFor(rightController);
    }

    private void UpdateShootingFor(VrHandController handController)
    {
        if (PickupCanShot(handController.CurrentPickup) && handController.InteractionReady)
        {
            float trigger = VrInputSystem.GetTrigger(handController.Controller);
            handController.CurrentPickup.Gun.UseTrigger(trigger);

            if (VrInputSystem.GetTriggerDown(handController.Controller))
            {

                handController.CurrentPickup.Attack();
                VrHapticSystem.SetVibration(handController.Controller, "Gunshot", 1f);
            }
            else if (VrInputSystem.GetTriggerUp(handController.Controller))
            {
                handController.CurrentPickup.TriggerRealased();
            }

        }
    }
}
