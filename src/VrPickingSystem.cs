/*
 * Chooses, each frame, what an empty and ready hand can grab, and performs the grab when the
 * device's pick button is pressed. The search order is a loose pickup close to both head and hand,
 * then an enemy's weapon near the hand, then a SmartCast over low-lying pickups in the view
 * direction. A found pickup is wrapped in a PickupProxy and shown as available, and PickupItem
 * then parents it to the hand and either places it by its attachment point or eases it to the snap
 * point. FindClosestPickupFor clears the hand's excludeCollection and FindSmartPickupFor fills it,
 * which relies on the smart search running only after the close search within UpdatePickingFor.
 * ControllerPhysicsVariables holds last and current motion samples for a controller.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class VrPickingSystem : PlayerSystem<VrPickingSystem>
{
    private VrHandController leftController;
    private VrHandController rightController;
    /// <summary>
    /// Floor height plus minSmartPickHeight, recomputed on each smart search; it stays at
    /// minSmartPickHeight alone when the downward ray hits nothing.
    /// </summary>
    public float currentFloorAdjustedHeight;
    public LayerMask pickEnviroLayer;

    public float enviroCheckRadius = 0.008f;
    [Tooltip("Max height above the floor level in which we will use smart pick magnet")]
    public float minSmartPickHeight = 0.35f;
    /// <summary>
    /// Strict hand-to-target limit, in world units, for both the close pickup search and the enemy
    /// weapon search.
    /// </summary>
    public float closePickDistance = 0.3f;

    /// <summary>
    /// Cone half-angle in degrees around the head's forward for the smart pick; maxDistance is that
    /// pick's reach.
    /// </summary>
    public float angleTreshold = 25.0f;
    /// <summary>
    /// For the close searches, targets must also lie nearer than this to the head.
    /// </summary>
    public float headTresholdDistance = 1.0f;
    public float maxDistance = 1.5f;
    public float downSightAngle = 45f;
    public override void OnPlayerRegister()
    {
        leftController = playerAvatar.LeftController;
        rightController = playerAvatar.RightController;
    }

    /// <summary>
    /// Picking runs only for a hand that is empty and ready, so a hand holding an item is not
    /// offered another.
    /// </summary>
    private void Update()
    {
        if (!PickupInHand(leftController) && leftController.InteractionReady)
        {

            UpdatePickingFor(leftController);
        

        }

        if (!PickupInHand(rightController) && rightController.InteractionReady)
        {
            UpdatePickingFor(rightController);
 
        }
    }

    public bool PickupInHand(VrHandController handController)
    {
        return handController.CurrentPickup != null;
    }

    /// <summary>
    /// An enemy weapon found in the second step is handled entirely by CatchEnemyWeapon. That
    /// leaves pickup null, so the availability effect and pick input below are skipped for it.
    /// </summary>
    private void UpdatePickingFor(VrHandController handController)
    {
        Pickup closestPickup = FindClosestPickupFor(handController);
        PickupProxy pickup = null;
        if (closestPickup != null)
        {
            pickup = GetPickupFrom(closestPickup);
        }
        else
        {
            EvneTiaController closestEnemyWithWeapon = FindClosestEnemyWithWeaponFor(handController);
            if (closestEnemyWithWeapon != null)
            {
                CatchEnemyWeapon(closestEnemyWithWeapon, handController);
            }
            else
            {
                Pickup smartPickup = FindSmartPickupFor(handController);
                if (smartPickup != null)
                {
                    pickup = GetPickupFrom(smartPickup);
                }
            }

        }

        if (pickup != null && CanBePickedUp(pickup))
        {
            VrInteractionSystem.ShowInteractionAvaliableEffects(handController, pickup);

            // On Vive the pick button follows the control scheme: grip for ClassicHold and trigger
            // for TriggerPickup. Other devices always use grip.
            if (VrGame.VrSetup == VrDevice.HtcVive)
            {
                if (currentDeviceSettings.controleScheme == ControleScheme.ClassicHold)
                {
                    if (VrInputSystem.GetGripDown(handController.Controller))
                    {
                        PickupItem(handController, pickup);
                    }
                }
                else if (currentDeviceSettings.controleScheme == ControleScheme.TriggerPickup)
                {
                    if (VrInputSystem.GetTriggerDown(handController.Controller))
                    {
                        PickupItem(handController, pickup);
                    }
                }
            }
            else
            {
                if (VrInputSystem.GetGripDown(handController.Controller))
                {
                    PickupItem(handController, pickup);
                }
            }
        }
    }

    private bool CanBePickedUp(PickupProxy pickup)
    {
        return !pickup.IsPickedUp;
    }

    /// <summary>
    /// Overload that wraps a raw Pickup through the singleton's GetPickupFrom; an unsupported
    /// pickup type yields a null proxy.
    /// </summary>
    public static void PickupItem(VrHandController handController, Pickup pickup)
    {
        PickupProxy proxy = MonoBehaviourSingleton<VrPickingSystem>.Instance.GetPickupFrom(pickup);
        PickupItem(handController, proxy);
    }

    /// <summary>
    /// Does nothing if the hand already holds something or the headset is not worn. Zeroing
    /// interactionDelayCounter restarts the delay that VrInteractionSystem advances.
    /// </summary>
    public static void PickupItem(VrHandController handController, PickupProxy pickup)
    {
        if (handController.CurrentPickup == null && MonoBehaviourSingleton<OmniVRMainScene>.Instance.IsHeadSetOnPlayersHead)
        {
            handController.interactionDelayCounter = 0;
            handController.CurrentPickup = pickup;

            // Enemy weapons get Pickup(null) here first, then Pickup with the hand's controller
            // near the end, like every other item.
            if (handController.CurrentPickup.IsEnemyWeapon)
            {
                handController.CurrentPickup.Pickup(null);
            }

            // A kinematic body without interpolation follows the parented hand transform instead
            // of being moved by physics.
            if (pickup.Rigidbody != null)
            {
                handController.CurrentPickup.Rigidbody.isKinematic = true;
                handController.CurrentPickup.Rigidbody.interpolation = RigidbodyInterpolation.None;
            }

            VrHapticSystem.SetVibration(handController.Controller, "ItemHover", 0f);
            // Pistols, Uzis, shotguns and melee items go to PlaceWeaponInHand. Other items are
            // parented to objectSnap and then either aligned by their attachment point, eased to
            // the snap origin, or, for a VRHeadset, left where they are.
            if (handController.CurrentPickup.Gun is PistolGun || handController.CurrentPickup.Gun is UziGun || handController.CurrentPickup.Gun is ShotGun || handController.CurrentPickup.MeleePickupObject != null)
            {
                PlaceWeaponInHand(handController, (GunPickup)handController.CurrentPickup.GetPickup());
            }
            else
            {
                handController.CurrentPickup.GameObject.transform.SetParent(handController.CurrentController.objectSnap);
                if (handController.CurrentPickup.GunPickupObject != null && handController.CurrentPickup.GunPickupObject.AttachmentPoint != null)
                {
                    handController.CurrentPickup.GameObject.transform.rotation = handController.CurrentController.inHandAttachementSocket.rotation;
                    handController.CurrentPickup.GameObject.transform.rotation = handController.CurrentPickup.GunPickupObject.AttachmentPoint.rotation;
                    // Same attachment-point offset as PlaceWeaponInHand: the item moves by the gap
                    // between the socket and its attachment point.
                    Vector3 currentPos = handController.CurrentController.inHandAttachementSocket.position - handController.CurrentPickup.GunPickupObject.AttachmentPoint.transform.position + handController.CurrentPickup.GameObject.transform.position;
                    handController.CurrentPickup.GameObject.transform.position = currentPos;
                }
                else
                {
                    if (!(handController.CurrentPickup.GetPickup() is VRHeadset))
                    {
                        // The tween runs for 0.3 s in unscaled time and is stored on the hand, so
                        // DropItem can kill it if the item is released mid-move.
                        handController.snapSequence = DOTween.Sequence();
                        handController.snapSequence.Append(handController.CurrentPickup.GameObject.transform.DOLocalMove(Vector3.zero, 0.3f).SetUpdate(true).SetEase(Ease.OutExpo));
                    }
                    
                }
             
            }
            TimeControl.GetNewSimplifiedTimeShifter(0.2f, 0.5f);
            handController.CurrentPickup.Pickup(handController.CurrentController);
            handController.CurrentController.SetHandVisibility(false);
        }
    }

    /// <summary>
    /// Returns the nearest pickup that is active and not picked up, whose centre (position plus
    /// pickupCenter) is within headTresholdDistance of the head and within closePickDistance of the
    /// current controller, or null. It also empties the hand's exclusion set for the smart search
    /// that may follow.
    /// </summary>
    private Pickup FindClosestPickupFor(VrHandController handController)
    {
        List<Pickup> pickups = Pickup.CurrentlyActivePickups;
        float smallestDistance = Mathf.Infinity;
        Pickup closestPickup = null;
        handController.excludeCollection.Clear();
        Transform headTransform = VrTrackingSystem.Avatar.Head;
        for (int i = 0; i < pickups.Count; i++)
        {
            float distanceToCameraToPickup = Vector3.Distance(pickups[i].transform.position + pickups[i].pickupCenter, headTransform.position);

            if (distanceToCameraToPickup < headTresholdDistance && !pickups[i].IsPickedUp)
            {
                float distanceToPickup = Vector3.Distance(pickups[i].transform.position + pickups[i].pickupCenter, handController.CurrentController.transform.position);
                if (distanceToPickup < closePickDistance && pickups[i].isActiveAndEnabled)
                {
                    if (distanceToPickup < smallestDistance)
                    {
                        smallestDistance = distanceToPickup;
                        closestPickup = pickups[i];
                    }
                }
            }
        }

        return closestPickup;
    }

    /// <summary>
    /// Raycasts up to 10 units down from the head on pickEnviroLayer to find the floor, then
    /// excludes each pickup above the floor plus minSmartPickHeight, so only low-lying items are
    /// candidates. With the floor at y=0 and the default 0.35, a pickup at y=0.5 is excluded and
    /// one at y=0.2 stays.
    /// </summary>
    private Pickup FindSmartPickupFor(VrHandController handController)
    {
        List<Pickup> pickups = Pickup.CurrentlyActivePickups;
        Pickup t = null;
        Vector3 headForward = VrTrackingSystem.Avatar.Head.forward;
        currentFloorAdjustedHeight = minSmartPickHeight;
        RaycastHit floorHit;
        if (Physics.Raycast(VrTrackingSystem.Avatar.Head.position, Vector3.down, out floorHit, 10, pickEnviroLayer))
        {
            currentFloorAdjustedHeight = floorHit.point.y + minSmartPickHeight;
        }
        for (int i = 0; i < pickups.Count; i++)
        {
            if (pickups[i].transform.position.y > currentFloorAdjustedHeight)
            {
                handController.excludeCollection.Add(pickups[i]);
            }
        }
        // The cone uses the head's forward but is measured from the controller position, with no
        // offset and DistanceOverAngle priority.
        SmartPickUtils.SmartCast(out t, pickups, handController.excludeCollection, headForward, handController.CurrentController.transform.position, angleTreshold, maxDistance, Vector3.zero, CheckPriority.DistanceOverAngle);
        return t;

    }

    /// <summary>
    /// Parents the weapon to objectSnap and shifts it so that its AttachmentPoint lands on the
    /// socket. With the socket at (0,1,0), the point at (0,0.9,0) and the weapon at (0,0.8,0), the
    /// weapon moves to (0,0.9,0).
    /// </summary>
    private static void PlaceWeaponInHand(VrHandController handController, GunPickup weaponPickup)
    {
        weaponPickup.transform.SetParent(handController.CurrentController.objectSnap);
        weaponPickup.transform.rotation = handController.CurrentController.inHandAttachementSocket.rotation;
        weaponPickup.transform.rotation = weaponPickup.AttachmentPoint.rotation;
        Vector3 currentPos = handController.CurrentController.inHandAttachementSocket.position - weaponPickup.AttachmentPoint.transform.position + weaponPickup.transform.position;
        weaponPickup.transform.position = currentPos;
    }

    /// <summary>
    /// Wraps the pickup by runtime type, testing MeleePickup, GunPickup, SimplePickup and then
    /// VREnemyWeaponGrabProxy in that order. The first matching test picks the wrapper, and any
    /// other type returns null.
    /// </summary>
    private PickupProxy GetPickupFrom(Pickup pickup)
    {
        if (pickup is MeleePickup)
        {
            return new PickupProxy((MeleePickup)pickup);
        }
        else if (pickup is GunPickup)
        {
            return new PickupProxy((GunPickup)pickup);
        }
        else if (pickup is SimplePickup)
        {
            return new PickupProxy((SimplePickup)pickup);
        }
        else if (pickup is VREnemyWeaponGrabProxy)
        {
            return new PickupProxy((VREnemyWeaponGrabProxy)pickup);
        }

        return null;
    }

    /// <summary>
    /// Shows the grab effect on the enemy's weapon each frame it is the nearest one. On a grip
    /// press it disarms, stuns and refocuses the enemy, then picks up the weapon the enemy dropped.
    /// Nothing happens when the weapon has no pickupPrefab.
    /// </summary>
    public void CatchEnemyWeapon(EvneTiaController closestEnemyWithWeapon,VrHandController handController)
    {
        if (closestEnemyWithWeapon.weapon.pickupPrefab != null)
        {
            closestEnemyWithWeapon.weapon.GrabCollider.GetComponent<VREnemyWeaponGrabProxy>().AvailablePickupEffectFadeIn();
            if (VrInputSystem.GetGripDown(handController.Controller))
            {
                closestEnemyWithWeapon.RemoveWeapon(false);
                closestEnemyWithWeapon.Stun(Vector3.zero);
                closestEnemyWithWeapon.UpdateBodyFocus();
                closestEnemyWithWeapon.GetLastDroppedWeapon().GetComponent<GunPickup>().GrabbedFromAliveEnemy = true; //// setting up the correct behavior/achievements/stats of weapon
                PickupItem(handController, GetPickupFrom(closestEnemyWithWeapon.GetLastDroppedWeapon()));
            }
        }
        
    }

    /// <summary>
    /// Scans EvneTiaManager.CURRENT.controllers, keeping that list on the hand. It looks for the
    /// nearest active enemy whose weapon is within headTresholdDistance of the head and closer than
    /// closePickDistance to the controller, and returns null when there is no manager.
    /// </summary>
    private EvneTiaController FindClosestEnemyWithWeaponFor(VrHandController handController)
    {
        float smallestDistance = Mathf.Infinity;
        EvneTiaController closestEnemyWithWeapon = null;
        Transform headTransform = VrTrackingSystem.Avatar.Head;
        if (EvneTiaManager.CURRENT != null)
        {
            handController.aiList = EvneTiaManager.CURRENT.controllers;
            for (int i = 0; i < handController.aiList.Count; i++)
            {
                if (handController.aiList[i].weapon != null)
                {
                    float distanceToCameraToWeapon = Vector3.Distance(handController.aiList[i].weapon.transform.position, headTransform.position);
                    if (distanceToCameraToWeapon < headTresholdDistance)
                    {
                        float distanceToWeapon = Vector3.Distance(handController.aiList[i].weapon.transform.position, handController.CurrentController.transform.position);
                        if (handController.aiList[i].isActiveAndEnabled)
                        {
                            if (distanceToWeapon < smallestDistance && distanceToWeapon < closePickDistance)
                            {
                                smallestDistance = distanceToWeapon;
                                closestEnemyWithWeapon = handController.aiList[i];
                            }
                        }
                    }
                }
            }
        }

        return closestEnemyWithWeapon;
    }
}

/// <summary>
/// Data holder for a controller's previous and current position, velocity, rotation and angular
/// velocity.
/// </summary>
public class ControllerPhysicsVariables
{
    public Vector3 lastPosition;
    public Vector3 currentPosition;
    public Vector3 lastVelocity;
    public Vector3 currentVelocity;
    public Quaternion lastRotation;
    public Quaternion currentRotation;
    public float currentAngularVelocityAngle;
    public Vector3 currentAngularVelocityAxis;
    public Vector3 lastAngularVelocity;
    public Vector3 currentAngularVelocity;
}
