/*
 * Melee takedown weapon that turns one forward ray into one action per attack: a takedown on
 * glass, an enemy weapon or a living enemy, pressing a button, using an interactive object, or
 * else picking up a weapon in reach. AttackWithRayCast does the work and runs in two modes. With
 * trialCheck false it acts; with trialCheck true it only highlights or focuses the target. Either
 * way it stores the kind of target in objectInFront, which Update reads each frame to put the hand
 * in Hover when a pickup is in front and Idle otherwise. Only a landed attack stamps
 * lastAttackTime, which isWeaponReady compares against attackDelay.
 */
using System;
using UnityEngine;

public class TakedownWeapon : MeleeWeapon {

    [Header("TakedownWeapon")]
    public LayerMask takedownAttackMask;
    public LayerMask attackMask;
    public float pickupDistance = 1.5f;
    /// <summary>
    /// Result of the last ray resolution. It keeps its value between attacks until
    /// AttackWithRayCast or UltraAttack overwrites it, so Update keeps showing the hand pose for
    /// the last thing resolved.
    /// </summary>
    private ObjectInFrontOfPlayerType objectInFront = ObjectInFrontOfPlayerType.None;
    private bool justAttacked = false;
    /// <summary>
    /// Each of these pairs is passed to TimeControl.GetNewSimplifiedTimeShifter as its two
    /// arguments, x first and then y.
    /// </summary>
    public Vector2 failedAttackTimeShiftDurationAmount;
    public Vector2 pickupTimeShiftDurationAmount;
    public Vector2 failedPickupTimeShiftDurationAmount;
    public GameObject SFXKill;
    public PlayerHand PlayerHand;
    /// <summary>
    /// Set back to true at the start of every Update and cleared by PlayNeckcrackSound, so it tells
    /// whether that method has run since the last frame began.
    /// </summary>
    private bool onceperframe = true;

    override protected void Update() {
        // The base update runs first. The flag reset and the hand pose come after it.
        base.Update();
        onceperframe = true;
        // Once the player is dead or the level is won, the hand keeps whatever pose it last had.
        if (MonoBehaviourSingleton<PlayerActionsBase>.Instance.IsDead() || MonoBehaviourSingleton<PlayerActionsBase>.Instance.state == PlayerState.LevelWin) {
            return;
        }

        PlayerHand.State desiredHandState = PlayerHand.State.Idle;

        // Only a pickup in front changes the pose. Every other kind, including None and Null,
        // falls back to Idle.
        switch (objectInFront) {
            case ObjectInFrontOfPlayerType.Enemy:
            case ObjectInFrontOfPlayerType.Breakable:
            case ObjectInFrontOfPlayerType.Button:
            case ObjectInFrontOfPlayerType.InteractiveObject:
                desiredHandState = PlayerHand.State.Idle;
                break;
            case ObjectInFrontOfPlayerType.Pickup:
                desiredHandState = PlayerHand.State.Hover;
                break;
            default:
                desiredHandState = PlayerHand.State.Idle;
                break;
        }

        PlayerHand.HandState = desiredHandState;
    }

    public override bool isWeaponReady() {
        // Ready only when not thrown and when more than attackDelay seconds have passed since
        // lastAttackTime. For example, with attackDelay 0.3 and lastAttackTime 10.0, it becomes
        // ready at any Time.time after 10.3.
        if (state != WeaponState.Thrown && Time.time - attackDelay > lastAttackTime) {
            return true;
        } else {
            return false;
        }
    }

    public override void Attack(Ray ray, LayerMask mask) {
        if (isWeaponReady()) {
            // The base attack runs first, then the ray is resolved for real with trialCheck false.
            base.Attack(ray, mask);
            AttackWithRayCast(ray, false);
        }
    }

    /// <summary>
    /// Called only after a landed attack, not after pickups or misses. A miss or a pickup therefore
    /// leaves the weapon ready again at once.
    /// </summary>
    private void CountAttackAsValid() {
        lastAttackTime = Time.time;
    }

    private void UltraAttack(Ray ray) {
        if (MonoBehaviourSingleton<PlayerActionsBase>.Instance.ULTRA) {
            var index = 0;

            RaycastHit[] hits = Physics.RaycastAll(ray, 100f, attackMask.value);
            Array.Sort(hits,
            delegate(RaycastHit h1, RaycastHit h2) {
                return h1.distance.CompareTo(h2.distance);
            });
            for (index = 0;index < hits.Length; index++) {
                if (hits[index].collider.gameObject.layer == LayerMask.NameToLayer("Environment") ||
                    hits[index].collider.gameObject.layer == LayerMask.NameToLayer("Default")) {
                    break;
                }
            }
            // In ULTRA mode the target is marked Null, and AttackWithRayCast returns straight
            // after this call.
            objectInFront = ObjectInFrontOfPlayerType.Null;
        }
    }

    /// <summary>
    /// Resolves the ray in fixed priority passes over one sorted hit list and stops at the first
    /// match. The order is: a strict attack within attackingPlaneRange; a strict pickup not yet
    /// used; a broad pickup or broad attack on each hit; a strict pickup already used; a broad
    /// pickup already used. So an enemy in attack range wins over a weapon lying in front of it,
    /// and a fresh weapon wins over a used one.
    /// </summary>
    private void AttackWithRayCast(Ray ray, bool trialCheck) {
        if (!trialCheck) {
            // Only a real attack solidifies rigidbodies within attackingPlaneRange. A trial check
            // leaves physics alone.
            SolidifyRigidbodies(attackingPlaneRange);
        }
        // When ULTRA is on, UltraAttack replaces every normal pass, including the time shifts and
        // the lastAttackTime stamp.
        UltraAttack(ray);
        if(MonoBehaviourSingleton<PlayerActionsBase>.Instance.ULTRA) {
            return;
        }
        var index = 0;
        // One cast that is long enough for both ranges. For example, pickupDistance 1.5 and
        // attackingPlaneRange 2 give a 2-unit ray, and each pass then filters hits by its own
        // distance. No mask is passed, so the default raycast layers apply here, unlike the
        // attackMask used for the ULTRA cast.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Max(pickupDistance, attackingPlaneRange));

        // Sorted nearest first, because RaycastAll returns hits in no set order, so each pass acts
        // on the closest qualifying hit.
        Array.Sort(hits,
            delegate (RaycastHit h1, RaycastHit h2) {
                return h1.distance.CompareTo(h2.distance);
            });
        for (index = 0; index < hits.Length; index++) {
            if (hits[index].distance < attackingPlaneRange) {
                // objectInFront is overwritten for every hit tried, so a pass that matches nothing
                // leaves it at None.
                objectInFront = AttackGameObject(hits[index].collider.gameObject, hits[index].point, gameObject, trialCheck);
                if (objectInFront != ObjectInFrontOfPlayerType.None) {
                    if (!trialCheck) {
                        // A landed attack starts the attack time shift and counts toward
                        // attackDelay. Trial checks do neither.
                        TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x,
                            attackTimeShiftDurationAmount.y);
                        CountAttackAsValid();
                    }
                    return;
                }
            }
        }


        // Strict pickups whose used flag is false, found through a GunPickup on the hit object or
        // one of its parents.
        for (index = 0; index < hits.Length; index++) {
            if (hits[index].distance < pickupDistance) {
                objectInFront = PickupGameObject(hits[index].collider.gameObject, false, trialCheck);
                if (objectInFront != ObjectInFrontOfPlayerType.None) {
                    return;
                }
            }
        }

        // On each hit the broad pickup test runs before the broad attack test, so a pickup
        // collider within pickupDistance takes priority over an enemy body on the same hit.
        for (index = 0; index < hits.Length; index++) {
            if (hits[index].distance < pickupDistance) {
                objectInFront = PickupGameObjectBroad(hits[index].collider.gameObject, false, trialCheck);
                if (objectInFront != ObjectInFrontOfPlayerType.None) {
                    return;
                }
            }
            if (hits[index].distance < attackingPlaneRange) {
                objectInFront = AttackGameObjectBroad(hits[index].collider.gameObject, hits[index].point, gameObject, trialCheck);
                if (objectInFront != ObjectInFrontOfPlayerType.None) {
                    if (!trialCheck) {
                        TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x,
                            attackTimeShiftDurationAmount.y);
                        CountAttackAsValid();
                    }
                    return;
                }
            }
        }

        // Last come pickups already marked used, tested strictly first and then broadly.
        for (index = 0; index < hits.Length; index++) {
            if (hits[index].distance < pickupDistance) {
                objectInFront = PickupGameObject(hits[index].collider.gameObject, true, trialCheck);
                if (objectInFront != ObjectInFrontOfPlayerType.None) {
                    return;
                }
            }
        }
        for (index = 0; index < hits.Length; index++) {
            if (hits[index].distance < pickupDistance) {
                objectInFront = PickupGameObjectBroad(hits[index].collider.gameObject, true, trialCheck);
                if (objectInFront != ObjectInFrontOfPlayerType.None) {
                    return;
                }
            }
        }


        // Nothing matched. The target is cleared, and a real attack starts the failed-attack time
        // shift without stamping lastAttackTime.
        objectInFront = ObjectInFrontOfPlayerType.None;
        if (!trialCheck) {
            TimeControl.GetNewSimplifiedTimeShifter(failedAttackTimeShiftDurationAmount.x, failedAttackTimeShiftDurationAmount.y);
        }
    }

    /// <summary>
    /// skipThrowAnimation suppresses only the hand throw animation. silent is passed to the base pickup.
    /// </summary>
    public virtual void Pickup(GunPickup pickup, bool silent = false, bool skipThrowAnimation = false) {
        base.Pickup(pickup, silent);
        if (!skipThrowAnimation) {
            PlayerHand.Throw();
        }
    }

    /// <summary>
    /// Strict pickup test. A hit on a GunPickupCollider is left to PickupGameObjectBroad; otherwise
    /// the GunPickup is looked up on the object, then on its parents. The test matches when used
    /// equals pickupUsed and the just-thrown rule passes. Gameplay modifiers can still veto the
    /// match and report None.
    /// </summary>
    private ObjectInFrontOfPlayerType PickupGameObject(GameObject g, bool pickupUsed, bool trialCheck, bool pickupJustThrown = false) {
        GunPickup p = g.GetComponent<GunPickup>();
        if (g.GetComponent<GunPickupCollider>() != null) {
            return ObjectInFrontOfPlayerType.None;
        }
        if (p == null) {
            p = g.GetComponentInParent<GunPickup>();
        }
        if (p != null) {
            // With pickupJustThrown true, the second clause always holds. With false, the value
            // used by every caller here, only pickups not just thrown by the player pass.
            if (p.used == pickupUsed && (p.JustThrownByPlayer() == pickupJustThrown || pickupJustThrown)) {
                if (MonoBehaviourSingleton<GameplayModifiers>.Instance.NoWeaponPickup) {
                    return ObjectInFrontOfPlayerType.None;
                }
                // The modifiers veto one after another, and any single one rejects the pickup. For
                // example, KatanaOnly rejects a gun even when OnlyGunPickup would allow it.
                if (MonoBehaviourSingleton<GameplayModifiers>.Instance.NoGunPickup && p.IsGun) {
                    return ObjectInFrontOfPlayerType.None;
                }
                if (MonoBehaviourSingleton<GameplayModifiers>.Instance.KatanaOnly && !p.IsKatana) {
                    return ObjectInFrontOfPlayerType.None;
                }
                if (MonoBehaviourSingleton<GameplayModifiers>.Instance.OnlyGunPickup && !p.IsGun) {
                    return ObjectInFrontOfPlayerType.None;
                }
                // A real check takes the weapon. A trial check only fades in the pickup highlight.
                if (!trialCheck) {
                    PickupGun(p);
                } else {
                    p.AvailablePickupEffectFadeIn();
                }
                return ObjectInFrontOfPlayerType.Pickup;
            }
        }
        return ObjectInFrontOfPlayerType.None;
    }

    /// <summary>
    /// Broad pickup test for hits on a GunPickupCollider. It reaches the GunPickup through
    /// pickupScript and applies the same used, just-thrown and modifier rules as PickupGameObject.
    /// </summary>
    private ObjectInFrontOfPlayerType PickupGameObjectBroad(GameObject g, bool pickupUsed, bool trialCheck, bool pickupJustThrown = false) {
        if (g.GetComponent<GunPickupCollider>() && g.GetComponent<GunPickupCollider>().pickupScript.used == pickupUsed
            && (g.GetComponent<GunPickupCollider>().pickupScript.JustThrownByPlayer() == pickupJustThrown || pickupJustThrown)) {
            GunPickup p = g.GetComponent<GunPickupCollider>().pickupScript;
            if(MonoBehaviourSingleton<GameplayModifiers>.Instance.NoWeaponPickup) {
                return ObjectInFrontOfPlayerType.None;
            }
            if (MonoBehaviourSingleton<GameplayModifiers>.Instance.NoGunPickup && p.IsGun) {
                return ObjectInFrontOfPlayerType.None;
            }
            if (MonoBehaviourSingleton<GameplayModifiers>.Instance.OnlyGunPickup && !p.IsGun) {
                return ObjectInFrontOfPlayerType.None;
            }
            if (MonoBehaviourSingleton<GameplayModifiers>.Instance.KatanaOnly && !p.IsKatana) {
                return ObjectInFrontOfPlayerType.None;
            }

            if (!trialCheck) {
                PickupGun(g.GetComponent<GunPickupCollider>().pickupScript);
            } else {
                g.GetComponent<GunPickupCollider>().pickupScript.AvailablePickupEffectFadeIn();
            }
            return ObjectInFrontOfPlayerType.Pickup;
        }
        return ObjectInFrontOfPlayerType.None;
    }

    /// <summary>
    /// Shatters a pickup that the modifiers forbid instead of taking it. Otherwise the pickup's own
    /// Pickup decides: success starts the pickup time shift and re-seats this weapon, and failure
    /// starts the failed-pickup shift.
    /// </summary>
    private void PickupGun(GunPickup p) {

        if (MonoBehaviourSingleton<GameplayModifiers>.Instance.NoWeaponPickup) {
            p.Shatter(false);
            return;
        }
        if (MonoBehaviourSingleton<GameplayModifiers>.Instance.NoGunPickup && p.IsGun) {
            p.Shatter(false);
            return;
        }
        if (MonoBehaviourSingleton<GameplayModifiers>.Instance.OnlyGunPickup && !p.IsGun) {
            p.Shatter(false);
            return;
        }
        if (MonoBehaviourSingleton<GameplayModifiers>.Instance.KatanaOnly && !p.IsKatana) {
            p.Shatter(false);
            return;
        }

        // isActiveAndEnabled is checked first, so Pickup is never called on an inactive or
        // disabled pickup, which takes the failed path instead.
        if (p.isActiveAndEnabled && p.Pickup()) {
            TimeControl.GetNewSimplifiedTimeShifter(pickupTimeShiftDurationAmount.x,
                pickupTimeShiftDurationAmount.y);
            CorrectTakedownWeaponPositionAfterPickup();
        } else {
            TimeControl.GetNewSimplifiedTimeShifter(failedPickupTimeShiftDurationAmount.x,
                failedPickupTimeShiftDurationAmount.y);
        }
    }

    private void CorrectTakedownWeaponPositionAfterPickup() {
        //Main camera needs to be the parent for the gun.
        transform.SetParent(transform.parent.parent);

        // The weapon is placed at desiredHandPosition in the new parent's space, with no rotation.
        transform.localPosition = desiredHandPosition;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Broad enemy test for a hit that carries an EvneTiaBody itself rather than a body part. The
    /// enemy needs a controller that is not dead, and takedowns must be allowed.
    /// </summary>
    private ObjectInFrontOfPlayerType AttackGameObjectBroad(GameObject g, Vector3 point, GameObject planeGameObject, bool trialCheck) {
        if (g.GetComponent<EvneTiaBody>() && g.GetComponent<EvneTiaBody>().controller != null &&
            !g.GetComponent<EvneTiaBody>().controller.IsDead && !MonoBehaviourSingleton<GameplayModifiers>.Instance.NoTakedowns)
        {
            if (!trialCheck)
            {
                AnalProbe.ActionListBuilder.Append("h");
                MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(5f);
                // Needs a EvneTiaBodyPart among the body's children. Otherwise
                // GetComponentInChildren returns null.
                g.GetComponentInChildren<EvneTiaBodyPart>().TakeDownAttackReaction(GetPushDirection());
                PickupGunFromBodyPart(g.GetComponentInChildren<EvneTiaBodyPart>());
                PlayNeckcrackSound();
                PlayerHand.Punch();
            }
            else
            {
                // A trial check on an enemy only shows that enemy's highlight.
                g.GetComponent<EvneTiaBody>().AvailablePickupEffectFadeIn();
            }
            return ObjectInFrontOfPlayerType.Enemy;
        }
        return ObjectInFrontOfPlayerType.None;
    }

    private ObjectInFrontOfPlayerType AnihiKurwaLate(GameObject g, Vector3 point, bool trialCheck, bool doTeleport = true) {
        if (g.GetComponent<BreakGlass>() != null) {
            g.GetComponent<BreakGlass>().Break();
            g.GetComponent<BreakGlass>().InitRadialScattering(point, GetPushDirection().normalized * 20);
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(0.1f);
        }
        if (g.GetComponent<EvneTiaBodyPart>()) {
            EvneTiaBodyPart part = g.GetComponent<EvneTiaBodyPart>();
            if (!part.GetBody().controller.IsDead) {
                MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(1f);
                part.GetBody().Explode(true);
                TimeControl.GetNewSimplifiedTimeShifter(0.5f, 1f);
            }
        }
        Bullet b = g.GetComponent<Bullet>();
        if (b != null) {
            b.SliceInHalf(Vector3.up);
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(0.5f);
            TimeControl.GetNewSimplifiedTimeShifter(0.1f, 0.4f);
        }

        GunPickup gp = g.GetComponent<GunPickup>();
        if (gp == null && g.transform.parent != null) {
            gp = g.transform.parent.GetComponent<GunPickup>();
        }
        if (gp != null) {
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(0.5f);
            gp.Shatter(false);
            TimeControl.GetNewSimplifiedTimeShifter(0.1f, 0.4f);
        }
        return ObjectInFrontOfPlayerType.None;
    }

    /// <summary>
    /// Strict attack test, tried in this order: glass, an enemy weapon, a living enemy body part
    /// (or custom head), a button, then an enabled, unused interactive object. NoTakedowns blocks
    /// only the first three cases, so buttons and interactive objects still respond.
    /// </summary>
    private ObjectInFrontOfPlayerType AttackGameObject(GameObject g, Vector3 point, GameObject planeGameObject, bool trialCheck) {
        if (g.GetComponent<BreakGlass>() && !MonoBehaviourSingleton<GameplayModifiers>.Instance.NoTakedowns) {
            if (!trialCheck) {
                g.GetComponent<BreakGlass>().Break();
                g.GetComponent<BreakGlass>().InitRadialScattering(point, GetPushDirection().normalized * 20);
                MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(5f);
                PlayerHand.Punch();
            }
            return ObjectInFrontOfPlayerType.Breakable;
        } else if (g.GetComponent<EvneTiaWeapon>() && !MonoBehaviourSingleton<GameplayModifiers>.Instance.NoTakedowns) {
            if (!trialCheck) {
                MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(5f);
                g.GetComponent<EvneTiaWeapon>().TakeDownReaction(GetPushDirection());
            }
            // The enemy weapon reacts, but None is returned, so AttackWithRayCast carries on to
            // farther hits and later passes as if nothing was hit.
            return ObjectInFrontOfPlayerType.None;
        } else {
            EvneTiaBodyPart part = g.GetComponent<EvneTiaBodyPart>();
            if (part == null) {
                // Fallback for custom head colliders that carry no EvneTiaBodyPart.
                part = CustomEnemyHead.GetBodyPartFromCustomHeadCollider(g);
            }

            // The controller is null-checked before IsDead, so a body without a controller is
            // skipped.
            if (part != null && (part.GetBody().controller != null && !part.GetBody().controller.IsDead) &&
                !MonoBehaviourSingleton<GameplayModifiers>.Instance.NoTakedowns) {
                if (!trialCheck) {
                    MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(5f);
                    AnalProbe.ActionListBuilder.Append("h");
                    part.TakeDownAttackReaction(GetPushDirection());
                    PickupGunFromBodyPart(part);
                    PlayNeckcrackSound();

                    PlayerHand.Punch();
                } else {
                    part.GetBody().AvailablePickupEffectFadeIn();
                }
                return ObjectInFrontOfPlayerType.Enemy;
            } else if (g.GetComponent<garbageButton>()) {
                if (!trialCheck) {
                    g.GetComponent<garbageButton>().activateButton();
                }
                return ObjectInFrontOfPlayerType.Button;
            } else if (g.GetComponent<InteractiveObject>() != null && g.GetComponent<InteractiveObject>().enabled && !g.GetComponent<InteractiveObject>().Used) {
                if (trialCheck) {
                    g.GetComponent<InteractiveObject>().SetFocus(true);
                } else {
                    g.GetComponent<InteractiveObject>().Activate();
                }
                return ObjectInFrontOfPlayerType.InteractiveObject;
            } else {
                return ObjectInFrontOfPlayerType.None;
            }
        }
    }

    void PickupGunFromBodyPart(EvneTiaBodyPart p) {
    }

    /// <summary>
    /// Finds the Player-tagged object on every call and tilts its forward a little upward. For
    /// example, forward (0,0,1) with up (0,1,0) gives (0,0.2,1), which normalizes to about
    /// (0,0.196,0.981).
    /// </summary>
    override public Vector3 GetPushDirection() {
        GameObject player = GameObject.FindWithTag("Player");
        return (player.transform.forward + player.transform.up * 0.2f)
            .normalized;
    }

    void PlayNeckcrackSound() {
        if (onceperframe) {
            onceperframe = false;
        }
    }

    /// <summary>
    /// Throwing this weapon only plays the hand grab.
    /// </summary>
    public override void Throw() {
        PlayerHand.Grab();
    }
}
