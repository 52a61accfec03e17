/*
 * Runs per-frame upkeep for both hand controllers. It advances each hand's interaction delay,
 * drops a held pickup reference that is no longer alive, and drives the overuse cooldown together
 * with its vertex ripple effect. OnPlayerRegister must run before Update, because it caches the
 * avatar's left and right controllers and zeroes their delay counters. The state lives on
 * VrHandController and is shared with the picking and dropping systems, which zero
 * interactionDelayCounter on each pick or drop. The class also provides hover feedback for the
 * picking system: an availability effect plus a vibration that starts and stops only when the
 * hovered object changes.
 */
using UnityEngine;
/// <summary>
/// Class that handles interactions with objects for any hand controller input.
/// Controller-specific code should stay in their respective controller classes.
/// </summary>
public class VrInteractionSystem : PlayerSystem<VrInteractionSystem>
{
    /// <summary>
    /// Seconds of unscaled time that the delay counter climbs toward after a pick or drop zeroes
    /// it; the counter is pinned to this value once reached.
    /// </summary>
    public const float InteractionDelayInterval = 0.2f;

    private VrHandController leftController;
    private VrHandController rightController;
    public override void OnPlayerRegister()
    {
        leftController = playerAvatar.LeftController;
        rightController = playerAvatar.RightController;
        leftController.interactionDelayCounter = 0;
        rightController.interactionDelayCounter = 0;
    }



    private void Update()
    {
        UpdateControllerInteraction(leftController);
        UpdateControllerInteraction(rightController);
        UpdateOveruseEffect(leftController);
        UpdateOveruseEffect(rightController);
        if (leftController.InteractionReady)
        {
            UpdateInteractionsFor(leftController);
        }

        if (rightController.InteractionReady)
        {
            UpdateInteractionsFor(rightController);
        }
    }

    private void UpdateControllerInteraction(VrHandController handController)
    {
        // Unscaled time keeps the delay the same length when the time scale changes. The counter
        // can overshoot 0.2 by one frame's delta, and the else branch pins it back to exactly 0.2
        // on the next frame.
        if (handController.interactionDelayCounter < InteractionDelayInterval)
        {
            handController.interactionDelayCounter += Time.unscaledDeltaTime;
        }
        else
        {
            handController.interactionDelayCounter = InteractionDelayInterval;
        }

        ///here we detect controller losh of collider being in playerpickup which leads to losing control over the hand
        //it's highly unwanted that object could be removed any other way than throwing it.
        if (handController.CurrentPickup != null && !handController.CurrentPickup.IsAlive)
        {
            handController.CurrentPickup = null;
            // Shows the hand again, which PickupItem hid when the item was taken.
            handController.CurrentController.SetHandVisibility(true);
        }
    }



    private void UpdateOveruseEffect(VrHandController handController)
    {
        // While overused, the cooldown accumulates in scaled time, the hand is deactivated unless
        // MindDeathWaveSystem.DoesntApplyOveruse is set, and the ripple is driven with radius 2.
        // Once cooldownCounter reaches cooldownInterval, ResetState restores the hand.
        if (handController.isOverused)
        {
            handController.cooldownCounter += Time.deltaTime;
            if (!MindDeathWaveSystem.DoesntApplyOveruse)
            {
                handController.isActive = false;
            }

            if (handController.overuseDisablesPunching)
            {
                handController.punchEnabled = false;
            }
            UpdateVertexRippleEffect(handController, 2);

            if (handController.cooldownCounter >= handController.cooldownInterval)
            {
                ResetState(handController);
            }
        }
        else
        {
            // Radius 0 lets the ripple settle back to a zero radius when the hand is not overused.
            UpdateVertexRippleEffect(handController, 0);
        }
    }

    /// <summary>
    /// Restores every flag that overuse changes, zeroes recievedBulletHits and the cooldown, and
    /// then resets each entry of the hand's actions array.
    /// </summary>
    public void ResetState(VrHandController handController)
    {
        handController.punchEnabled = true;
        handController.recievedBulletHits = 0;
        handController.cooldownCounter = 0f;
        handController.isActive = true;
        handController.isOverused = false;
        for (int j = 0; j < handController.actions.Length; j++)
        {
            handController.actions[j].Reset();
        }
    }

    #region utils methods

    public bool PickupInHand(VrHandController handController)
    {
        return handController.CurrentPickup != null;
    }


    /// <summary>
    /// Static entry used by VrPickingSystem; it reaches the hover vibration through the
    /// VrInteractionSystem singleton, so that instance must exist.
    /// </summary>
    public static void ShowInteractionAvaliableEffects(VrHandController handController, PickupProxy pickupProxy)
    {
        pickupProxy.AvailablePickupEffect();
        MonoBehaviourSingleton<VrInteractionSystem>.Instance.TryPlayingVibrationOnHover(handController, pickupProxy.GameObject);
    }
    #endregion

    #region UpdateMethods



    private void UpdateInteractionsFor(VrHandController handController)
    {
        if (PickupInHand(handController))
        {

        }
    }

    /// <summary>
    /// Finds or adds a FogOverrider on the current controller once and caches it on the hand. The
    /// override is on whenever the stored radius differs from the requested one. In that case the
    /// epicentre follows the controller, and power and radius are re-rolled from Perlin noise, with
    /// the radius scaled by the request. A request of 0 therefore stores 0, and the override turns
    /// off on the next frame.
    /// </summary>
    private void UpdateVertexRippleEffect(VrHandController handController, float radius)
    {
        if (handController.controllerFogOverrider == null)
        {
            handController.controllerFogOverrider = handController.CurrentController.GetComponent<FogOverrider>();
            if (handController.controllerFogOverrider == null)
            {
                handController.controllerFogOverrider = handController.CurrentController.gameObject.AddComponent<FogOverrider>();
            }
        }
        handController.controllerFogOverrider.overrideVertexRipple = handController.controllerFogOverrider.overrideVertexRippleRadiusValue != radius;
        if (handController.controllerFogOverrider.overrideVertexRipple)
        {
            handController.controllerFogOverrider.overrideVertexRippleEpicentrumValue = handController.CurrentController.transform.position;
            handController.controllerFogOverrider.overrideVertexRipplePowerValue = Mathf.PerlinNoise((float)Random.Range(-1, 1), (float)Random.Range(-1, 1)) * Random.Range(0f, 1f) * 3f;
            handController.controllerFogOverrider.overrideVertexRippleRadiusValue = Mathf.PerlinNoise((float)Random.Range(-1, 1), (float)Random.Range(-1, 1)) * radius;
        }
    }

    #endregion
    /// <summary>
    /// Only an empty hand reacts. Hovering a new object starts the vibration once, hovering the
    /// same object again does nothing so the call is not repeated each frame, and passing null
    /// after a hover stops it.
    /// </summary>
    public void TryPlayingVibrationOnHover(VrHandController handController, GameObject go)
    {
        if (handController.CurrentPickup == null)
        {
            if (go != null && go != handController.lastHoveredObject)
            {
                VrHapticSystem.SetVibration(handController.Controller, "ItemHover", 1f);
                handController.lastHoveredObject = go;
            }
            else if (handController.lastHoveredObject != null && go == null)
            {
                VrHapticSystem.SetVibration(handController.Controller, "ItemHover", 0f);
                handController.lastHoveredObject = null;
            }
        }
    }
}
