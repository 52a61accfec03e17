/*
 * Holds per-enemy spawn settings and copies them onto a freshly spawned EvneTiaController when
 * Apply is called, as EvneTiaFactory does. Each override flag decides whether its matching value
 * replaces the controller's own; values whose flag is off are left as the prefab set them. Apply
 * first resolves any random weapon selector to a concrete one and then gives the weapon, so the
 * chosen weapon, and for civilians the material, are settled in that order.
 */
using UnityEngine;

public class EvneTiaIniter : MonoBehaviour {
    /// <summary>
    /// During Apply a random selector is replaced by its pick on this component itself, so later
    /// Apply calls with the same initer reuse that first pick.
    /// </summary>
    public WeaponSelector Weapon = WeaponSelector.Pistol;
    public bool StartAware;
    public AIArchetypeSelector AIArchetype;
    
    public bool overridePredictiveChance;
    public bool overrideSightDistance;
    public bool overrideAttackSpeed;
    public bool overrideSeekSpeed;
    public bool overrideWanderSpeed;
    public bool overrideStunWalkSpeed;
    public bool overrideCanSeeAfterGlow;
    public bool alwaysAlert;
    public bool overrideWeaponSpeedMultiplier;
    public bool overrideSpread;
    public bool overrideMinimumDistanceToPlayer;
    public bool overrideMinimumMeleeDistanceToPlayer;
    public bool standStillWhileShooting;
    public bool dropsEmptyWeapon;
    public bool DontAllowWeaponPickup;
    public bool spawnWithEffect;
    public bool VisibleOnMove;
    public bool standStill;
    public bool MakeCivilianOnStun;
    public Pickup MeleeWeapon;

    public Material CustomMaterial;
    public bool forceSkipSpawnEffect;
    public bool SkipBodySpawnEffect;

    public bool OverrideIdlePose;
    public int IdlePose;

    public bool OverridePistolAimPose;
    public int PistolAimPose;
    
    public bool OverridePunchAnim;
    public int PunchAnim;
    public string ArmorPreset = string.Empty;


    /// <summary>
    /// Percentage from 0 to 100; Apply divides it by 100, so the default 75 becomes a chance of
    /// 0.75.
    /// </summary>
    public int predictiveChance = 75;

    public string SpawnedEnemyName = "Enemy";

    public float sightDistance = 1999f;

    public float attackSpeed;

    public float seekSpeed;

    public float wanderSpeed;

    public float stunWalkSpeed = 6f;

    public float canSeeAfterGlow = 10f;

    public float weaponSpeedMultiplier = 1f;

    public float spread = 1f;

    public float minimumDistanceToPlayer = 5f;

    public float minimumMeleeDistanceToPlayer = 3f;

    public void Apply(EvneTiaController controller) {
        controller.Body.GetComponent<EvneTiaBody>().VisibleOnMove = VisibleOnMove;
        controller.IsAware = StartAware;

        // Must run before GiveWeapon, which only handles concrete selectors.
        TryRandomizeWeapon(controller);

        controller.gameObject.name = SpawnedEnemyName;
        if (overrideWeaponSpeedMultiplier) controller.weaponSpeedMultiplier = weaponSpeedMultiplier;

        // Set before GiveWeapon, so for a Civilian weapon the civilian material set there replaces
        // this custom material.
        if (CustomMaterial != null) {
            controller.Body.GetComponent<BodyMeshCutter>().BaseMaterial = CustomMaterial;
        }

        GiveWeapon(controller);

        if (overrideSightDistance) controller.sightDistance = sightDistance;
        if (overrideStunWalkSpeed) controller.StunWalkSpeed = stunWalkSpeed;
        if (overrideMinimumDistanceToPlayer) controller.MinimumDistanceToPlayer = minimumDistanceToPlayer;
        if (overrideMinimumMeleeDistanceToPlayer) controller.MinimumMeleeDistanceToPlayer = minimumMeleeDistanceToPlayer;
        if (overrideCanSeeAfterGlow) controller.canSeeAfterGlowTime = canSeeAfterGlow;
        // This line sets standsStillWhileShooting only when the flag is on, while the last line of
        // Apply copies the flag, true or false, into standStillWhileShooting.
        if (standStillWhileShooting) controller.standsStillWhileShooting = true;
        if (DontAllowWeaponPickup) controller.canPickupWeapons = false;
        if (overrideSpread) controller.Spread = spread;
        if (alwaysAlert) controller.AlwaysAlert = true;
        if (dropsEmptyWeapon) controller.dropsEmptyWeapon = true;
        if (MakeCivilianOnStun) controller.MakeCivilianOnStun = true;
        // A null or empty preset name leaves the armor untouched.
        if (!string.IsNullOrEmpty(ArmorPreset)) controller.SetArmorPreset(ArmorPreset);


        // Pose and punch indices are written onto the controller's animator only when their
        // override flag is set.
        if (OverrideIdlePose) controller._animator.OverrideIdlePose = IdlePose;
        if (OverridePistolAimPose) controller._animator.OverridePistolAimPose = PistolAimPose;
        if (OverridePunchAnim) controller._animator.OverridePunchAnim = PunchAnim;

        controller.SetAIArchetype(AIArchetype);

        if (overridePredictiveChance) controller.predictiveAimingChance = predictiveChance / 100f;
        controller.standStillWhileShooting = standStillWhileShooting;
    }

    /// <summary>
    /// Maps the resolved selector to one of the controller's weapon prefabs. Every branch passes
    /// SkipBodySpawnEffect through, and a selector that matches no branch gives no weapon.
    /// </summary>
    private void GiveWeapon(EvneTiaController controller) {
        if (Weapon == WeaponSelector.Civilian) {
            controller.PickupWeapon(controller.CivilianWeaponPrefab, null, SkipBodySpawnEffect);
            controller.Body.GetComponent<BodyMeshCutter>().BaseMaterial = controller.CivilianMaterial;
        } else
        if (Weapon == WeaponSelector.Pistol) {
            controller.PickupWeapon(controller.PistolWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.Shotgun) {
            controller.PickupWeapon(controller.ShotGunWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.MachineGun) {
            controller.PickupWeapon(controller.MachineGunWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.Melee) {
            controller.PickupWeapon(controller.MeleeWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.MeleeWeapon) {
            // Only the MeleeWeapon selector passes a specific Pickup and the extra true argument;
            // the other branches pass null.
            controller.PickupWeapon(controller.MeleeWWeaponPrefab, MeleeWeapon, SkipBodySpawnEffect, true);
        } else
        if (Weapon == WeaponSelector.Katana) {
            controller.PickupWeapon(controller.KatanaWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.Uzi) {
            controller.PickupWeapon(controller.UziWeaponPrefab, null, SkipBodySpawnEffect);
        }
    }

    /// <summary>
    /// Each random selector draws one entry uniformly. Random.Range with int arguments excludes the
    /// upper bound, so indexes run from 0 to length minus one. No list contains a random selector,
    /// so at most one of these blocks changes Weapon per call.
    /// </summary>
    private void TryRandomizeWeapon(EvneTiaController controller) {
        if (Weapon == WeaponSelector.RandomAny) {
            var random = new[] { WeaponSelector.Civilian, WeaponSelector.Shotgun, WeaponSelector.Pistol, WeaponSelector.Uzi, WeaponSelector.Melee };
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }

        if (Weapon == WeaponSelector.RandomAnyAttacker) {
            var random = new[] { WeaponSelector.Shotgun, WeaponSelector.Pistol, WeaponSelector.Uzi, WeaponSelector.Melee };
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }

        if (Weapon == WeaponSelector.MeleePistol) {
            var random = new[] { WeaponSelector.Melee, WeaponSelector.Pistol };
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }

        if (Weapon == WeaponSelector.RandomAnyAttackerButMoreMelee) {
            // Melee fills three of five entries, so it is chosen with probability 0.6, against 0.2
            // each for Shotgun and Pistol.
            var random = new[] { WeaponSelector.Shotgun, WeaponSelector.Pistol, WeaponSelector.Melee, WeaponSelector.Melee, WeaponSelector.Melee};
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }

        if (Weapon == WeaponSelector.RandomGun) {
            var random = new[] { WeaponSelector.Shotgun, WeaponSelector.Uzi, WeaponSelector.Pistol };
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }
    }
}
