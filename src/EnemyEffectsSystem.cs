/*
 * Plays a per-part shader reveal (spawn) or its reverse (despawn) on objects. An ObjectSpawnEffect
 * registers itself with the static EnemyEffectsSystem instance when it is enabled. Registration
 * decides whether to skip the effect, sets the starting material values through
 * PrepareSpawnEffect, and starts playing if autoPlay is set. Each frame the system moves every
 * playing effect's per-part counters by unscaled time times speed and writes "_ColorSwap". When
 * all parts have finished, it destroys the part components or stops the effect. The system's Awake
 * must run before any effect is enabled, since AddComponent uses the static instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ObjectSpawnEffect : MonoBehaviour {

	public PartSpawnEffect[] partEffects;

	public bool skipEffect;

    public bool autoPlay;

	public bool reversed;

	public ProgressStatus status = ProgressStatus.Stop;

	public float speed = 1f;

    public float delay = 0.25f;

	public EvneTiaIniter initer;

    void OnEnable()
    {
        // Runs on every enable, so an object that is disabled and enabled again registers again.
        EnemyEffectsSystem.AddComponent(this);
    }

    void Awake()
	{
		// Unity runs Awake before OnEnable on the same object, so children's parts are collected
		// before registration uses them.
		if(partEffects == null || partEffects.Length == 0)
			partEffects = GetComponentsInChildren<PartSpawnEffect>();
    }
}

public class PartSpawnEffect : MonoBehaviour {

    public Renderer objectRenderer;

    public float counter;

    public float timeOffset;

    public bool autoDestroy;

    /// <summary>
    /// Start runs after the owning effect has registered, so registration also falls back to this
    /// part's own renderer.
    /// </summary>
    void Start()
    {
        if (objectRenderer == null)
            objectRenderer = gameObject.GetComponent<Renderer>();
    }
}

public class EnemyEffectsSystem : GameSystem {

	/// <summary>
	/// Set in Awake; if several systems exist, the last one to wake receives all registrations.
	/// </summary>
	private static EnemyEffectsSystem instance;

    public bool allowOverrides = false;
    /// <summary>
    /// Without overrides, effects outside endless mode are skipped and shown fully at once.
    /// </summary>
    public bool onlyInEnless = true;
    public bool endlessMode = false;
    public bool forceAutoDestroy;

    /// <summary>
    /// Length of a part's animation in counter units after its delay, and the "_ColorSwap" value of
    /// a fully shown part.
    /// </summary>
    private const float spawnEffectMaxVal = 1.5f;

	public List<ObjectSpawnEffect> enemySpawnEffects = new List<ObjectSpawnEffect>();

    public override void OnGameInitialize(VrPlayerAvatar avatar, PlatformSettings currentPlatformSettings)
    {
        endlessMode = FindObjectOfType<EndlessVRFlowControl>() != null || SceneManager.GetActiveScene().name.Contains("Endless");
    }

    void Awake()
	{
		instance = this;

    }

	public static void AddComponent(ObjectSpawnEffect spawnEffect)
	{
        instance.enemySpawnEffects.Add(spawnEffect);

        // Without overrides, the endless-only rule decides skipping. With overrides, only an
        // initer that forces it decides, and the endless-only rule is not applied.
        if (!instance.allowOverrides)
        {
            if (instance.onlyInEnless && !instance.endlessMode)
            {
                spawnEffect.skipEffect = true;
                // A skipped effect has nothing to wait for, so its delay is cleared.
                spawnEffect.delay = 0;
            }
        }
        else
        {
            if (spawnEffect.initer != null && spawnEffect.initer.forceSkipSpawnEffect)
            {
                spawnEffect.skipEffect = spawnEffect.initer.SkipBodySpawnEffect;
                if (spawnEffect.skipEffect)
                    spawnEffect.delay = 0;
            }
        }

        // Must run after the skip decision, because PrepareSpawnEffect branches on skipEffect.
        PrepareSpawnEffect(spawnEffect);

        if(spawnEffect.autoPlay)
            spawnEffect.status = ProgressStatus.Play;
    }

	void Update()
	{
		// Walks backwards so removing destroyed effects does not skip entries; stopped effects
		// stay in the list untouched.
		for(int i = enemySpawnEffects.Count - 1;i >= 0; i--)
		{
			if (enemySpawnEffects [i] == null)
				enemySpawnEffects.RemoveAt (i);
            else if (!enemySpawnEffects[i].skipEffect)
            {

                if (enemySpawnEffects[i].status == ProgressStatus.Play)
                    UpdateEffect(enemySpawnEffects[i]);
            }
		}
	}

    /// <summary>
    /// Example, forward, with delay 0.25, timeOffset 0.5 and speed 1: writes start once the counter
    /// passes 0.75, with _ColorSwap = counter − 0.5 (only the offset is subtracted, not the delay),
    /// so about 0.25 up to 1.75. The part counts as done from 2.25. Reversed, the counter starts at
    /// 2.25, writes begin at 1.5 (_ColorSwap from 1.0 down to −0.5), and the part is done at 0.
    /// </summary>
    void UpdateEffect(ObjectSpawnEffect effect)
    {
        var tSpeed = Time.unscaledDeltaTime * effect.speed;
        var doneParts = 0;

        for (int i = 0; i < effect.partEffects.Length; i++)
        {
            // Counters of finished parts keep moving, so they still count as done on every later
            // frame.
            effect.partEffects[i].counter += !effect.reversed ? tSpeed : -tSpeed;

            var totalDelay = effect.delay + effect.partEffects[i].timeOffset;

            if (!effect.reversed)
            {
                if (effect.partEffects[i].counter >= totalDelay + spawnEffectMaxVal)
                {
                    // The whole effect ends once every part has reached its end.
                    doneParts++;
                }
                else if (effect.partEffects[i].counter > totalDelay)
                {
                    var cVal = effect.partEffects[i].counter - effect.partEffects[i].timeOffset;
                    effect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwap", cVal);
                }
            }
            else
            {
                if (effect.partEffects[i].counter <= 0)
                {
                    doneParts++;
                }
                else if (effect.partEffects[i].counter <= spawnEffectMaxVal)
                {
                    var cVal2 = effect.partEffects[i].counter - effect.partEffects[i].timeOffset;
                    effect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwap", cVal2);
                }
            }

        }
        // EndUpdate runs only on a frame where every part is done at the same time.
        if (doneParts == effect.partEffects.Length) EndUpdate(effect);
    }

    //called when an effect has ended
    void EndUpdate(ObjectSpawnEffect effect)
	{
		// Destroy removes only the PartSpawnEffect component, not its GameObject. The status
		// becomes Stop only when at least one part is kept.
		for(int i = 0; i < effect.partEffects.Length; i++)
		{
			if (effect.partEffects [i].autoDestroy || forceAutoDestroy) 
			{
				Destroy (effect.partEffects [i]);
			} 
			else 
			{
				effect.status = ProgressStatus.Stop;
			}
		}
	}

    public static void PrepareSpawnEffect(ObjectSpawnEffect spawnEffect)
    {
        // A skipped effect is shown fully at once: _Cutoff 0, swap flag on, and _ColorSwap at the
        // maximum.
        if (spawnEffect.skipEffect)
        {
            for (int i = 0; i < spawnEffect.partEffects.Length; i++)
            {

                spawnEffect.partEffects[i].enabled = true;
                if (spawnEffect.partEffects[i].objectRenderer == null) spawnEffect.partEffects[i].objectRenderer = spawnEffect.partEffects[i].GetComponent<Renderer>();
                spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_Cutoff", 0f);
                spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwapFlag", 1f);
                spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwap", spawnEffectMaxVal);
            }

        }
        else
        {
            for (int i = 0; i < spawnEffect.partEffects.Length; i++)
            {
                if (spawnEffect.partEffects[i].objectRenderer == null) spawnEffect.partEffects[i].objectRenderer = spawnEffect.partEffects[i].GetComponent<Renderer>();
                // An animated effect starts with _Cutoff 1. The direction then sets the starting
                // _ColorSwap and flag.
                spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_Cutoff", 1);

                if (spawnEffect.reversed)
                {
                    // Places the counter at the end of the forward range, so UpdateEffect counts
                    // it down to 0. The forward branch leaves the counter where it was.
                    spawnEffect.partEffects[i].counter = spawnEffect.delay + spawnEffect.partEffects[i].timeOffset + spawnEffectMaxVal;
                    spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwap", 0f);
                    spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwapFlag", 0f);
                }
                else
                {
                    spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwap", spawnEffectMaxVal);
                    spawnEffect.partEffects[i].objectRenderer.material.SetFloat("_ColorSwapFlag", 1f);
                }

                spawnEffect.partEffects[i].objectRenderer.enabled = true;
            }
        }
    }

    public static void PrepareDespawnEffect(ObjectSpawnEffect spawnEffect, float speed = -1)
    {
        // Toggles rather than sets the direction: called on a forward effect it runs backwards,
        // and called twice it runs forward again.
        spawnEffect.reversed = !spawnEffect.reversed;

        // The default of −1 keeps the current speed; 0 is accepted and freezes the counters.
        if (speed >= 0)
        {
            spawnEffect.speed = speed;
        }

        PrepareSpawnEffect(spawnEffect);

    }

    public static void PlayImmediate(ObjectSpawnEffect spawnEffect)
    {
        // Only sets the status; skipped effects still receive no updates in Update.
        if (instance != null)
            spawnEffect.status = ProgressStatus.Play;
    }
}
