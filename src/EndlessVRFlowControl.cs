/*
 * Runs an endless wave mode. Update infers kills from drops in the enemy controller count, shows a
 * running total, and advances waves, raising the spawner's cap and hardening its templates once.
 * At a wave change with enough kills and no pyramid present, a teleport pyramid appears. Its
 * OnDestroy callback shatters held weapons, moves the avatar to the preselected point, kills all
 * enemies and applies that point's ActiveSpawningPoints.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Utilities.CameraEffects;
using System.Collections.Generic;

public class EndlessVRFlowControl : LevelTimeline
{
    /// <summary>
    /// This field is static, so it outlives this component. It stops updating while the player is
    /// dead, which keeps the total reached before death.
    /// </summary>
    public static int lastKillCount;

    public GunPickup teleportPyramidPrefab;

    private int nextPoint;
    private int currentPoint;
    private Transform nextTeleportPoint;
    public List<Transform> teleportToPoints;
    public int startingWaveOffset;
    public int totalKilled;
    private int enemiesLastFrame;
    private int enemiesKilledThisWave;
    private int enemiesKilledForPyramid; // Read comment below.
    private EvneTiaSpawner spawner;
    /// <summary>
    /// Holds the kills needed to leave the current wave. It grows by stepWave each wave, so with
    /// stepWave 3 the waves need 3, 6 and 9 kills.
    /// </summary>
    private int waveDifficultyRequirement;
    private int nextPyramidRequirement; // For now it's the same as difficultyRequirement, I don't know if I should allow people to kill triple that amount on shitty waves for a next shortcut.
    private VrHandController leftHandController;
    private VrHandController rightHandController;
    private GunPickup currentTeleportPyramid;

    public int currentWave = 1;
    public int stepWave = 3;
    public int maximumEnemies = 5;
    public int bigGunsWave = 3;

    private void Awake()
    {
        spawner = FindObjectOfType<EvneTiaSpawner>();
        spawner.enabled = false;
    }

    private void Start()
    {
        waveDifficultyRequirement = stepWave;
        nextPyramidRequirement = stepWave;
        GetNextPoint();
    }

    private void GetVrHandControllers()
    {
        leftHandController = VrTrackingSystem.Avatar.RightController;
        rightHandController = VrTrackingSystem.Avatar.LeftController;
    }

    private void Update()
    {
        // A rise in the count from spawning adds no kills, and enemiesLastFrame is refreshed at
        // the end either way.
        var currentEnemyCount = EvneTiaManager.CURRENT.controllers.Count;
        if (currentEnemyCount < enemiesLastFrame)
        {
            var killAmount = enemiesLastFrame - currentEnemyCount; // Kill amount last frame

            enemiesKilledThisWave += killAmount;
            enemiesKilledForPyramid += killAmount;

            for (int i = 0; i < killAmount; i++)
            {
                totalKilled++;
                MindController.Instance.MainSequence()
                    .AddWord(totalKilled.ToString(), 0.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetScale(0.5f);
            }

            if (!PlayerActionsBase.Instance.IsDead())
            {
                lastKillCount = totalKilled;
            }

            // Advance to next wave
            if (enemiesKilledThisWave >= waveDifficultyRequirement)
            {
                enemiesKilledThisWave = 0;
                currentWave++;
                waveDifficultyRequirement += stepWave;
                // The cap is the wave number plus the offset until the wave reaches
                // maximumEnemies. With offset 0 and maximum 5, waves 2 to 4 allow 2 to 4 enemies,
                // and wave 5 onward allows 5.
                spawner.MaxEnemiesOnScene = currentWave + startingWaveOffset;
                if (currentWave >= maximumEnemies)
                {
                    spawner.MaxEnemiesOnScene = maximumEnemies;
                }

                // currentWave only increments, so this runs at most once.
                if (currentWave == bigGunsWave)
                {
                    spawner.MakeAllTemplatesHarderEndless();
                }

                // Spawn a pyramid
                if (currentTeleportPyramid == null && enemiesKilledForPyramid >= nextPyramidRequirement)
                {
                    ActivateNewPyramid();
                    GetNextPoint();
                }
            }
        }
        enemiesLastFrame = EvneTiaManager.CURRENT.controllers.Count;
    }

    private void GetNextPoint()
    {
        // The int overload of Random.Range excludes its maximum, giving 0 to Count-2. A roll equal
        // to currentPoint is bumped by one, which is the only way to reach the last index. With
        // four points and currentPoint 2, a roll of 2 becomes 3.
        nextPoint = UnityEngine.Random.Range(0, teleportToPoints.Count - 1);
        if (nextPoint == currentPoint)
        {
            nextPoint++;
        }
        nextTeleportPoint = teleportToPoints[nextPoint].transform;
    }

    private void ActivateNewPyramid()
    {
        currentTeleportPyramid = Instantiate(teleportPyramidPrefab);
        currentTeleportPyramid.transform.SetParent(transform);
        currentTeleportPyramid.transform.localScale = Vector3.zero;
        currentTeleportPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(true);
        currentTeleportPyramid.transform.position = VrTrackingSystem.Avatar.transform.position + Vector3.up * 1.2f
                                                    + VrTrackingSystem.Avatar.transform.forward * 0.75f;

        var grabText = MindController.Instance.Sequence()
            .AddWord("T>GRAB", 0.5f).SetDurationMultiplier(999f).SetScale(0.6f)
            .SetPointAndNormal(currentTeleportPyramid.transform.position + Vector3.up * 0.1f, Vector3.zero);

        currentTeleportPyramid.OnDestroy = () =>
        {
            if (grabText != null)
            {
                grabText.CancelDisplayingWord();
            }
            TeleportToNextPoint();
        };
    }

    private void TeleportToNextPoint()
    {
        // The teleport still reads currentTeleportPyramid, and currentPoint takes the new point so
        // the next GetNextPoint steers away from it.
        TeleportVREndless(nextTeleportPoint.transform);
        currentPoint = nextPoint;
        enemiesKilledForPyramid = 0;
        // The next pyramid now needs as many kills as the current wave requirement; teleporting
        // during a wave needing 9 means 9 more kills.
        nextPyramidRequirement = waveDifficultyRequirement;
        EvneTiaManager.CURRENT.KillAllEnemiesEndless();
        // Every teleport target needs an ActiveSpawningPoints component, or the next line throws a
        // NullReferenceException.
        var ActiveSpawningPoints = nextTeleportPoint.GetComponent<ActiveSpawningPoints>();
        ActiveSpawningPoints.ActivatePointsOnList();
    }

    private void TeleportVREndless(Transform targetPoint, bool withSound = true)
    {
        // Shader values
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = currentTeleportPyramid.transform.position;

        // Explosion effect
        CameraEffectsManager.Instance["ExitZwischenplatz"].TimeScale = 5f;
        CameraEffectsManager.Instance["ExitZwischenplatz"].Play(Utilities.CameraEffects.PlayMode.Reversed);
        CameraEffectsManager.Instance["ExitZwischenplatz"].TimeScale = 5f;

        if (leftHandController == null || rightHandController == null)
        {
            GetVrHandControllers();
        }
        ShatterWeapon(leftHandController);
        ShatterWeapon(rightHandController);

        // The avatar lands 0.25 m ahead of the target point and then takes its facing, with both
        // hand states reset in between.
        Vector3 targetAvatarPosition = targetPoint.transform.position + 0.25f * targetPoint.transform.forward;
        VrTrackingSystem.Avatar.transform.position = targetAvatarPosition;
        if (leftHandController != null)
        {
            leftHandController.ResetState();
        }
        if (rightHandController != null)
        {
            rightHandController.ResetState();
        }
        VrTrackingSystem.Avatar.transform.forward = targetPoint.forward;

        // Pyramid flies away
        currentTeleportPyramid.transform.SetParent(null);
        currentTeleportPyramid.transform.DOScale(0f, 0.7f).SetEase(Ease.InBounce).SetUpdate(true);

        // Shader values - reset explosion
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = currentTeleportPyramid.transform.position;
        CameraEffectsManager.Instance["ExitZwischenplatz"].TimeScale = 1f;
        CameraEffectsManager.Instance["ExitZwischenplatz"].Reset();
        CameraEffectsManager.Instance["ExitZwischenplatz"].Play();
        CameraEffectsManager.Instance["ExitZwischenplatz"].TimeScale = 1f;

        if (withSound)
        {
            AudioManager.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzExit"],
                null, 0.5f, AudioManager.Instance.mixerInterfaceSFX, 128, true, false, true, true).gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 1.5f;
        }
    }

    private void ShatterWeapon(VrHandController handController)
    {
        if (handController != null && handController.CurrentPickup != null)
        {
            var throwable = handController.CurrentPickup.GameObject.GetComponent<ThrowableItem>();
            if (throwable != null && throwable.IsPyramid) // prevent shattering the pyramids, it might break scripts that use pyramid as the next-level thing.
            {
                return;
            }

            handController.CurrentPickup.Shatter(true);
        }
    }
}
