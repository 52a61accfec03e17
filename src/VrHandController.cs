/*
 * Represents one hand. Init records which hand it is and which headset type is in use, then
 * destroys the controller models for the other hand and the other platform; CurrentController
 * picks the remaining model by those same two values. Awake caches the attached
 * HandActionComponents by exact type for GetAction. Bullet hits build up toward overuse, and
 * overuse, the active flag and an interaction delay together decide InteractionReady. ResetState
 * and DetachPickup put the hand back into an empty, usable state.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System;

public class VrHandController : MonoBehaviour
{
    public bool triggerPressed;
    public bool triggerReleased;
    public bool gripPressed;
    public bool gripReleased;
    public Sequence snapSequence;
    public GameObject lastHoveredObject;
    private VrDevice deviceType;

    [Header("Oculus")]
    public TouchController OculusLeftTouch;
    public TouchController OculusRightTouch;
    public FogOverrider controllerFogOverrider;

    [Header("Vive")]
    public TouchController viveLeftController;
    public TouchController viveRightController;

    public PickupProxy CurrentPickup;
    public HandActionComponent[] actions;
    /// <summary>
    /// Keyed by concrete runtime type, so asking GetAction for a base type finds nothing, and two
    /// actions of the same type make Add throw in Awake.
    /// </summary>
    private Dictionary<Type, HandActionComponent> cachedActions = new Dictionary<Type, HandActionComponent>();

    [Header("Overuse")]
    public bool isOverused;
    public float cooldownCounter;
    public int maxBulletsDestroyed;
    public int recievedBulletHits;

    public bool fistReady;
    public float currentHandSpeed;
    public float hitTime;

    [Header("Other references")]
    [SerializeField]
    public Material HackerCrystal;
    [SerializeField]
    public float interactionDelayCounter;
    public bool isActive = true;
    /// <summary>
    /// All three must hold. For example, with a delay counter of 0.2 and an interval of 0.5 the
    /// hand is not ready even when active and not overused, while
    /// MindDeathWaveSystem.DoesntApplyOveruse lets an overused hand through.
    /// </summary>
    public bool InteractionReady { get { return isActive && (!isOverused || MindDeathWaveSystem.DoesntApplyOveruse) && interactionDelayCounter >= VrInteractionSystem.InteractionDelayInterval; } }
    public Controller Controller { get; private set; }

    public void ApplyHit()
    {
        // Each hit interrupts the death wave and then recomputes overuse. With maxBulletsDestroyed
        // at 3, the third hit sets isOverused; at 0, the first hit does.
        recievedBulletHits++;
        MindDeathWaveSystem.InteruptDeathWave();
        isOverused = recievedBulletHits >= maxBulletsDestroyed;
    }

    public TouchController CurrentController
    {
        get
        {
            // Any device other than OculusRift falls through to the Vive models.
            if (deviceType == VrDevice.OculusRift)
            {
                return (Controller == Controller.LeftController ? OculusLeftTouch : OculusRightTouch);
            }
            else
            {
                return (Controller == Controller.LeftController ? viveLeftController : viveRightController);
            }
        }
    }

    public void Awake()
    {
        // Components are gathered only when no array was assigned; an assigned array is used as it
        // is, even if empty.
        if (actions == null)
        {
            actions = GetComponents<HandActionComponent>();
        }
        for (int i = 0; i < actions.Length; i++)
        {
            cachedActions.Add(actions[i].GetType(), actions[i]);
        }
    }

    public TAction GetAction<TAction>() where TAction : HandActionComponent
    {
        HandActionComponent action = null;
        // The match is on the exact type requested, not on subclasses.
        if (cachedActions.TryGetValue(typeof(TAction), out action))
        {
            return action as TAction;
        }
        return null;
    }

    public void SetActionsActive(bool active)
    {
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].isActive = active;
        }
    }

    [Header("Picking")]
    public HashSet<Component> excludeCollection = new HashSet<Component>();
    public List<EvneTiaController> aiList = new List<EvneTiaController>();

    [Header("Throwing")]
    public float minLinearVelocity = 3f;
    public float minAngularVelocity = 6f;

    public void Init(Controller controller, VrDevice deviceType)
    {
        this.Controller = controller;
        this.deviceType = deviceType;
        transform.ResetLocalTransform();
        SetupControllers(deviceType);
    }

    private void SetupControllers(VrDevice deviceType)
    {
        // The opposite-hand model of the active platform is destroyed without a null check, so it
        // must be assigned. The other platform's models are removed only if present.
        if (deviceType == VrDevice.HtcVive)
        {
            if (Controller == Controller.LeftController)
            {
                Destroy(viveRightController.gameObject);
            }
            else
            {
                Destroy(viveLeftController.gameObject);
            }
            if (OculusLeftTouch != null)
            {
                Destroy(OculusLeftTouch.gameObject);
            }
            if (OculusRightTouch != null)
            {
                Destroy(OculusRightTouch.gameObject);
            }
        }
        // A separate check rather than an else, so a device of neither type destroys nothing and
        // keeps all four models.
        if (deviceType == VrDevice.OculusRift)
        {
            if (Controller == Controller.LeftController)
            {
                Destroy(OculusRightTouch.gameObject);
            }
            else
            {
                Destroy(OculusLeftTouch.gameObject);
            }
            if (viveLeftController != null)
            {
                Destroy(viveLeftController.gameObject);
            }
            if (viveRightController != null)
            {
                Destroy(viveRightController.gameObject);
            }
        }
    }

    public void DetachPickup()
    {
        // A held headset stays attached; any other pickup is released.
        if (CurrentPickup != null && !(CurrentPickup.PickupObject is VRHeadset))
        {
            // Reparented first, then made non-kinematic so physics takes over from the hand, and
            // the hand model is shown again.
            CurrentPickup.GameObject.transform.SetParent(Folders.Pickups);
            var rb = CurrentPickup.Rigidbody;
            rb.isKinematic = false;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            CurrentController.SetHandVisibility(true);
            CurrentPickup = null;
        }
    }

    private void SwitchHandColor(Color newColor, float t)
    {
        // Each call moves the emission and main colors of every child renderer a fraction t of the
        // way toward newColor, so repeated calls approach it step by step.
        var renderers = CurrentController.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderers.Length; i++)
        {
            Color localColor = renderers[i].material.GetColor("_EmissionColor");
            localColor = Color.Lerp(localColor, newColor, t);
            renderers[i].material.SetColor("_EmissionColor", localColor);
            localColor = renderers[i].material.GetColor("_Color");
            localColor = Color.Lerp(localColor, newColor, t);
            renderers[i].material.SetColor("_Color", localColor);
        }
    }

    [Header("Punching")]
    public bool punchEnabled = true;
    public Vector3 prevPos = Vector3.zero;

    public bool overuseDisablesPunching = true;
    public float cooldownInterval = 3f;

    /// <summary>
    /// Clears overuse, hits and cooldown and resets every action, but leaves
    /// interactionDelayCounter and CurrentPickup as they are.
    /// </summary>
    public void ResetState()
    {
        punchEnabled = true;
        recievedBulletHits = 0;
        cooldownCounter = 0;
        isActive = true;
        isOverused = false;
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].Reset();
        }
    }

    public void SetActiveRedState(bool activateRed)
    {
        CurrentController.MaterialSwitcher.MaterialSwitch(activateRed);
    }
}
