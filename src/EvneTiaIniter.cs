using UnityEngine;

/// <summary>
/// Spawn settings copied onto a new enemy; each override flag decides whether its paired value
/// below replaces the controller's own default.
/// </summary>
public class EvneTiaIniter : MonoBehaviour {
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
    /// Percent from 0 to 100; Apply divides by 100, so 75 becomes 0.75.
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

    public void Apply(EvneTiaController p) {
        p.Body.GetComponent<EvneTiaBody>().VisibleOnMove = VisibleOnMove;
        p.IsAware = StartAware;

        // A random choice must resolve before GiveWeapon, which has no branch for the random
        // selectors. It also writes the result back into Weapon, so an Initer shared by several
        // factories keeps the first roll for every later spawn.
        TryRandomizeWeapon(p);

        p.gameObject.name = SpawnedEnemyName;
        if (overrideWeaponSpeedMultiplier) p.weaponSpeedMultiplier = weaponSpeedMultiplier;

        // Set before GiveWeapon so that a Civilian weapon can still replace this material with
        // CivilianMaterial.
        if (CustomMaterial != null) {
            p.Body.GetComponent<BodyMeshCutter>().BaseMaterial = CustomMaterial;
        }

        GiveWeapon(p);

        if (overrideSightDistance) p.sightDistance = sightDistance;
        if (overrideStunWalkSpeed) p.StunWalkSpeed = stunWalkSpeed;
        if (overrideMinimumDistanceToPlayer) p.MinimumDistanceToPlayer = minimumDistanceToPlayer;
        if (overrideMinimumMeleeDistanceToPlayer) p.MinimumMeleeDistanceToPlayer = minimumMeleeDistanceToPlayer;
        if (overrideCanSeeAfterGlow) p.canSeeAfterGlowTime = canSeeAfterGlow;
        if (standStillWhileShooting) p.standsStillWhileShooting = true;
        if (DontAllowWeaponPickup) p.canPickupWeapons = false;
        if (overrideSpread) p.Spread = spread;
        if (alwaysAlert) p.AlwaysAlert = true;
        if (dropsEmptyWeapon) p.dropsEmptyWeapon = true;
        if (MakeCivilianOnStun) p.MakeCivilianOnStun = true;
        if (!string.IsNullOrEmpty(ArmorPreset)) p.SetArmorPreset(ArmorPreset);


        if (OverrideIdlePose) p._animator.OverrideIdlePose = IdlePose;
        if (OverridePistolAimPose) p._animator.OverridePistolAimPose = PistolAimPose;
        if (OverridePunchAnim) p._animator.OverridePunchAnim = PunchAnim;

        p.SetAIArchetype(AIArchetype);

        // For example, predictiveChance 40 gives an aiming chance of 0.4.
        if (overridePredictiveChance) p.predictiveAimingChance = predictiveChance / 100f;
        // Always copied, not only when true, unlike standsStillWhileShooting above, which is only
        // ever set to true.
        p.standStillWhileShooting = standStillWhileShooting;
    }

    private void GiveWeapon(EvneTiaController p) {
        if (Weapon == WeaponSelector.Civilian) {
            p.PickupWeapon(p.CivilianWeaponPrefab, null, SkipBodySpawnEffect);
            p.Body.GetComponent<BodyMeshCutter>().BaseMaterial = p.CivilianMaterial;
        } else
        if (Weapon == WeaponSelector.Pistol) {
            p.PickupWeapon(p.PistolWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.Shotgun) {
            p.PickupWeapon(p.ShotGunWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.MachineGun) {
            p.PickupWeapon(p.MachineGunWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.Melee) {
            p.PickupWeapon(p.MeleeWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.MeleeWeapon) {
            // Only this branch passes the configured MeleeWeapon pickup and the extra true
            // argument.
            p.PickupWeapon(p.MeleeWWeaponPrefab, MeleeWeapon, SkipBodySpawnEffect, true);
        } else
        if (Weapon == WeaponSelector.Katana) {
            p.PickupWeapon(p.KatanaWeaponPrefab, null, SkipBodySpawnEffect);
        } else
        if (Weapon == WeaponSelector.Uzi) {
            p.PickupWeapon(p.UziWeaponPrefab, null, SkipBodySpawnEffect);
        }
    }

    private void TryRandomizeWeapon(EvneTiaController p) {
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
            // Melee is listed three times, so it is picked with chance 3/5 and Shotgun and Pistol
            // 1/5 each.
            var random = new[] { WeaponSelector.Shotgun, WeaponSelector.Pistol, WeaponSelector.Melee, WeaponSelector.Melee, WeaponSelector.Melee};
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }

        if (Weapon == WeaponSelector.RandomGun) {
            var random = new[] { WeaponSelector.Shotgun, WeaponSelector.Uzi, WeaponSelector.Pistol };
            Weapon = random[UnityEngine.Random.Range(0, random.Length)];
        }
    }
}
