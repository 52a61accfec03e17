/*
 * Drives a VR hand ability that charges on an enemy while the player holds grip and trigger, and
 * makes that enemy explode once the hold lasts deathWaveInterval unscaled seconds. Update runs
 * every frame. It forces a slowed time scale while any hand is active and keeps the middle sound
 * at the head while fading it in. It then runs either the one-handed path, where each hand picks
 * and charges its own target, or the two-handed path, where both hands must be clenched, close
 * together and aimed at the same enemy. Per-hand target, band renderer and fog state live on each
 * MindDeathWaveComponent, while the sound sources, distance timer and time-scale flag are shared.
 * OnPlayerRegister must run before an enabled Update, because both per-hand paths dereference the
 * two controller components.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class MindDeathWaveSystem : PlayerSystem<MindDeathWaveSystem>
{
	/// <summary>
	/// Master switch read by Update; it is forced off every frame while VRModifiers reports
	/// MindWaveOff.
	/// </summary>
	public bool isEnabled;

	/// <summary>
	/// Update runs exactly one of the OneHanded or DualHanded paths each frame; any other value
	/// runs neither, though time scale and dead-enemy fading still update.
	/// </summary>
	public OperationHandling handlingMode = OperationHandling.DualHanded;

	[Tooltip("Time scale value that will be set when at lest one hand uses MDW")]
	public float activationTimeShift = 0.45f;

	[Tooltip("Interval in seconds that you have to hold to kill the enemy by MDW")]
	public float deathWaveInterval = 1.25f;

	public CheckPriority enemyPickPriorityType;

	public bool doesntApplyOveruse = true;

	/// <summary>
	/// Seconds, accumulated in distanceCheckCounter, that the hands may stay farther apart than
	/// maxHandsDistance before both hands are reset in dual mode.
	/// </summary>
	public float distanceCheckTimeTreshold = 1f;

	private float distanceCheckCounter;

	/// <summary>
	/// Passed with pickingHeightOffset and enemyPickPriorityType to
	/// SmartPickUtils.GetHandTargetEnemy in UpdatePickSelection.
	/// </summary>
	public float pickingAngleTreshold = 25f;

	public Vector3 pickingHeightOffset = new Vector3(0f, 1.2f, 0f);

	[Header("Single mode")]
	public int maxSingleModeDeathWaveUses = 1;

	[Header("Dual mode")]
	public bool isReady = true;

	/// <summary>
	/// Compared only with the first controller's deathWaveUses, the sole counter that
	/// UpdateDeathWaveOn increments in dual mode.
	/// </summary>
	public int maxDualModeDeathWaveUses = 1;

	/// <summary>
	/// Metres between the two controller transforms, checked by CheckHandsDistanace.
	/// </summary>
	public float maxHandsDistance = 0.5f;

	/// <summary>
	/// Tracks whether this system currently forces the time scale, so -1 is written back only once
	/// when activity ends.
	/// </summary>
	private bool deathWaveShift;

	private int deathWaveUses;

	/// <summary>
	/// True while a dual-mode charge is running; the release check in Update and InteruptDeathWave
	/// act only while it is set.
	/// </summary>
	public bool dualDeathWaveActivated;

	/// <summary>
	/// Result of UpdateGripsClench for the current frame. While false, Update resets both hands and
	/// clears the picking flags.
	/// </summary>
	public bool handsClenched;

	float dualModeDeathWaveCounter;

	MindDeathWaveComponent dualModePickerController;

	/// <summary>
	/// Whichever hand picks first in dual mode sets its flag and blocks the other from driving the
	/// highlight; both flags clear only when the hands unclench.
	/// </summary>
	bool firstControllerPicking, secondControllerPicking;

	[Header("Graphics")]
	public bool highlight;

	/// <summary>
	/// Gates the dual-mode band in RenderDeathWaveBandBetween; the one-handed band depends only on
	/// the component's own renderDeathWaveBand.
	/// </summary>
	public bool renderDeathBand;

	public MindDeathWaveComponent FirstController => deathWaveControllerFirst;

	public MindDeathWaveComponent SecondController => deathWaveControllerSecond;

	public static void SetActive(bool isActive)
	{
		// Static entry points write to the singleton instance, not to whichever object they are
		// called on.
		MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.isEnabled = isActive;
	}

	public static void SetDeathWaveInterval(float interval)
	{
		MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.deathWaveInterval = interval;
	}

    public override void OnPlayerRegister()
    {
        base.OnPlayerRegister();
        // The first controller is always the left hand and the second the right hand.
        MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.deathWaveControllerFirst = playerAvatar.LeftController.GetComponent<MindDeathWaveComponent>();
        MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.deathWaveControllerSecond = playerAvatar.RightController.GetComponent<MindDeathWaveComponent>();
    }

    public static bool DoesntApplyOveruse => MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.doesntApplyOveruse;

	public bool AnyDeathWaveActive
	{
		get
		{
			// Returns false only when both components are unassigned; otherwise the first hand's
			// flag is read before the second's.
			if (deathWaveControllerFirst == null && deathWaveControllerSecond == null)
			{
				return false;
			}
			if (deathWaveControllerFirst.deathWaveActivated)
			{
				return true;
			}
			if (deathWaveControllerSecond.deathWaveActivated)
			{
				return true;
			}
			return false;
		}
	}

	private MindDeathWaveComponent deathWaveControllerFirst;

	private MindDeathWaveComponent deathWaveControllerSecond;


	[Header("Sounds")]
	public float middleSoundIncreaseTime = 2f, middleSoundFadeTime = 0.25f;
	public float middleSoundMaxVolume = 1f;

	/// <summary>
	/// The middle source plays during a dual-mode charge and is faded out on kill, release or
	/// interruption; the end source is only stored and then cleared by resets.
	/// </summary>
	AudioSource middleMdwSource, endMdwSource;
	/// <summary>
	/// Bodies of killed or abandoned targets whose highlight effect still has to fade out;
	/// UpdateDeadEnemies drains it.
	/// </summary>
	readonly List<EvneTiaBody> destroyedBodies = new List<EvneTiaBody>();

	// fade out and stop
	TweenCallback FadeCompleteCallback => () =>
	{
		// kill source
		if (middleMdwSource != null)
		{
			middleMdwSource.Stop();
			middleMdwSource = null;
		}
	};

	#region -

	private void UpdateDualModeDeathWave(MindDeathWaveComponent firstController, MindDeathWaveComponent secondController, List<EvneTiaController> aiList)
	{
		// A hand picks only while it has no target, so once each hand has a target it keeps it
		// until a reset.
		if (firstController.currEnemyTarget == null)
		{
			UpdatePickSelection(firstController, aiList);
		}
		if (firstController.currEnemyTarget && secondControllerPicking == false)
		{
			UpdatePickHightlight(firstController, aiList);
			firstControllerPicking = true;
		}
		if (secondController.currEnemyTarget == null)
		{
			UpdatePickSelection(secondController, aiList);
		}
		if (secondController.currEnemyTarget && firstControllerPicking == false)
		{
			UpdatePickHightlight(secondController, aiList);
			secondControllerPicking = true;
		}
		// The charge starts only when both hands hold the same enemy, compared by Unity instance
		// ID.
		if (firstController.currEnemyTarget != null && secondController.currEnemyTarget != null && firstController.currEnemyTarget.GetInstanceID() == secondController.currEnemyTarget.GetInstanceID())
		{
			isReady = false;
			DualModeDeathWaveOnTarget(firstController, secondController);
		}
	}

	private bool UpdateGripsClench(MindDeathWaveComponent firstController, MindDeathWaveComponent secondController)
	{
		// A value under 0.8 counts as released. These flags are stored on each hand and later read
		// by Update's release check.
		firstController.gripReleased 	= VrInputSystem.GetGrip(firstController.handController.Controller)		< 0.8f;
		firstController.triggerReleased = VrInputSystem.GetTrigger(firstController.handController.Controller)	< 0.8f;

		secondController.gripReleased 	= VrInputSystem.GetGrip(secondController.handController.Controller)		< 0.8f;
		secondController.triggerReleased= VrInputSystem.GetTrigger(secondController.handController.Controller)	< 0.8f;

		// True only when all four inputs, grip and trigger on both hands, are at 0.8 or above.
		return
			firstController	.gripReleased == false &&
			firstController	.triggerReleased == false &&
			secondController.gripReleased == false &&
			secondController.triggerReleased == false;
	}

	/// <summary>
	/// Grip and trigger must both be held for a single-hand wave. Any other frame
	/// resets this hand.
	/// </summary>
	private void UpdateSingleModeDeathWave(MindDeathWaveComponent deathWaveController, List<EvneTiaController> aiList)
	{
		// A hand holding a pickup takes no part; its state is left as it was.
		if (deathWaveController.handController.CurrentPickup == null)
		{
			// Target picking while the grip is held is skipped in dual-handed mode.
			if (handlingMode != OperationHandling.DualHanded)
			{
				if (VrInputSystem.GetGrip(deathWaveController.handController.Controller) >= 0.8f)
				{
					UpdatePickSelection(deathWaveController, aiList);
					UpdatePickHightlight(deathWaveController, aiList);
				}
			}
			// Selection runs before this check, so currEnemyTarget is the enemy picked this frame.
			// Losing the target or letting go of either input resets the hand through
			// ResetDeathWave.
			if (VrInputSystem.GetGrip(deathWaveController.handController.Controller) >= 0.8f && VrInputSystem.GetTrigger(deathWaveController.handController.Controller) >= 0.8f && deathWaveController.currEnemyTarget != null)
			{
				UpdateDeathWaveOnTarget(deathWaveController);
			}
			else
			{
				ResetDeathWave(deathWaveController);
			}
			// Clears the ripple on both the current and previous fog overriders and drops the
			// references once both inputs are flagged released.
			if (deathWaveController.triggerReleased && deathWaveController.gripReleased)
			{
				if (deathWaveController.currEnemyFogOverrider != null)
				{
					ApplyVertexRippleEffect(deathWaveController.currEnemyFogOverrider, isActive: false, Vector3.zero, 0f, 0f);
					deathWaveController.currEnemyFogOverrider = null;
				}
				if (deathWaveController.lastEnemyFogOverrider != null)
				{
					ApplyVertexRippleEffect(deathWaveController.lastEnemyFogOverrider, isActive: false, Vector3.zero, 0f, 0f);
					deathWaveController.lastEnemyFogOverrider = null;
				}
			}
		}
	}

    private void ApplyVertexRippleEffect(FogOverrider overrider, bool isActive, Vector3 epicenterPosition, float power, float radius)
    {
        // ForceUpdate is called after the setter with the VertexRipple flag, so the change is
        // pushed at once.
        overrider.SetVertexRippleEffect(isActive, epicenterPosition, power, radius);
        overrider.ForceUpdate(FogOverriderEffectData.VertexRipple);
    }


	public EvneTiaController UpdatePickSelection(MindDeathWaveComponent deathWaveController, List<EvneTiaController> aiList)
	{
		// Moves the previous target into lastEnemyTarget before overwriting it.
		// UpdateDeathWaveOnTarget compares the two to tell whether the hand stayed on the same
		// enemy. A null result clears the current target.
		EvneTiaController handTargetEnemy = SmartPickUtils.GetHandTargetEnemy(deathWaveController.handController, pickingAngleTreshold, pickingHeightOffset, enemyPickPriorityType);
		deathWaveController.lastEnemyTarget = deathWaveController.currEnemyTarget;
		deathWaveController.currEnemyTarget = handTargetEnemy;
		return deathWaveController.currEnemyTarget;
	}

	/// <summary>
	/// Fades the highlight in on the hand's target and out on every other enemy. Each AI is
	/// expected to have a EvneTiaBody child.
	/// </summary>
	public void UpdatePickHightlight(MindDeathWaveComponent deathWaveController, List<EvneTiaController> aiList)
	{
		if (!highlight)
		{
			return;
		}
		for (int i = 0; i < aiList.Count; i++)
		{
			// With no current target, every AI takes the fade-out branch.
			if (deathWaveController.currEnemyTarget != null && deathWaveController.currEnemyTarget.GetInstanceID() == aiList[i].GetInstanceID())
			{
				aiList[i].GetComponentInChildren<EvneTiaBody>().AvailableHotswitchEffectFadeIn();
			}
			else
			{
				aiList[i].GetComponentInChildren<EvneTiaBody>().AvailableHotswitchEffectFadeOut();
			}
		}
	}

	private void UpdateDeadEnemies()
	{
		// Walks backwards so removing entry i does not skip the next one.
		for (int i = destroyedBodies.Count - 1; i >= 0; i--)
		{
			if (destroyedBodies[i] != null && destroyedBodies[i].IsHotswitchOn)
			{
				// The component is re-enabled before fading, since bodies are disabled once their
				// fade finishes. A body is disabled and removed only after a fade-out call leaves
				// IsHotswitchOn false.
				destroyedBodies[i].enabled = true;
				destroyedBodies[i].AvailableHotswitchEffectFadeOut();
				if (!destroyedBodies[i].IsHotswitchOn)
				{
					destroyedBodies[i].enabled = false;
					destroyedBodies.Remove(destroyedBodies[i]);
				}
			}
		}
	}

	#endregion

	public static void InteruptDeathWave()
	{
		if (MonoBehaviourSingleton<MindDeathWaveSystem>.Instance != null)
		{
			// Does nothing unless a dual-mode charge is active, or if no instance exists.
			if(MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.dualDeathWaveActivated)
			{
				if (MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.middleMdwSource != null)
				{
					// The fade callback stops the faded source when the fade completes, and clears
					// the instance's reference if it still holds that source.
					AudioSource fadingSource = MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.middleMdwSource;
					// The source is captured locally so the callback stops that exact source. It
					// clears the shared field only if no newer source has replaced it.
					fadingSource.DOFade(0f, MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.middleSoundFadeTime).OnComplete(() =>
                    {
                        fadingSource.Stop();
                        if (MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.middleMdwSource == fadingSource) MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.middleMdwSource = null;
                    });
				}
				
				if(MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.FirstController !=  null) {
					MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.ResetDeathWave(MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.FirstController);
					MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.DisableDeathWaveBand(MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.FirstController);
				}
				if (MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.SecondController !=  null) {
					MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.ResetDeathWave(MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.SecondController);
					MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.DisableDeathWaveBand(MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.SecondController);
				}
				// Both hands are reset and their bands disabled before the flags are cleared. As a
				// result, AnyDeathWaveActive reads false on the next Update, and the time scale is
				// released there.
				MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.endMdwSource = null;
				MonoBehaviourSingleton<MindDeathWaveSystem>.Instance.dualDeathWaveActivated = false;
			}
		}
	}

	/// <summary>
	/// Returns one hand to idle: counter, active flag, band, current and last targets, and fog
	/// references. It also zeroes the shared distance timer, so resetting either hand restarts the
	/// hands-apart countdown.
	/// </summary>
	void ResetDeathWave(MindDeathWaveComponent deathWaveController)
	{
		deathWaveController.deathWaveCounter = 0f;
		deathWaveController.deathWaveActivated = false;
		deathWaveController.deathWaveRenderer.enabled = false;

		deathWaveController.currEnemyTarget = null;
		if(deathWaveController.currEnemyFogOverrider != null)
        {
			ApplyVertexRippleEffect(deathWaveController.currEnemyFogOverrider, false, Vector3.zero, 0, 0);
		}
		deathWaveController.currEnemyFogOverrider = null;

		deathWaveController.lastEnemyTarget = null;
		deathWaveController.lastEnemyFogOverrider = null;
		distanceCheckCounter = 0f;

		if (middleMdwSource != null)
		{
			// Fades without stopping and drops the reference at once, so Update no longer moves or
			// raises the volume of this source.
			middleMdwSource.DOFade(0f, middleSoundFadeTime);
			middleMdwSource = null;
		}
	}

	public void UpdateDeathWaveOnTarget(MindDeathWaveComponent deathWaveController)
	{
		// Marking the inputs as not released keeps the ripple-clearing branch in
		// UpdateSingleModeDeathWave from firing while the charge runs.
		deathWaveController.deathWaveActivated = true;
		deathWaveController.gripReleased = false;
		deathWaveController.triggerReleased = false;

		if (deathWaveController.renderDeathWaveBand && deathWaveController.deathWaveRenderer != null)
		{
			if (deathWaveController.deathWaveRenderer.enabled == false)
			{
				deathWaveController.deathWaveRenderer.enabled = true;
			}

			deathWaveController.deathWaveRenderer.numPositions = 0;
			deathWaveController.deathwaveCurve.P0 = deathWaveController.transform.position;
			// Band ends 1.5 m above the target's pivot, the same point used as the ripple
			// epicentre.
			deathWaveController.deathwaveCurve.P1 = deathWaveController.currEnemyTarget.transform.position + new Vector3(0f, 1.5f, 0f);
			// The first control point lies a quarter of the way from hand to target. The second
			// lies past the target by three quarters of the span. For hand (0,0,0) and end
			// (0,0,4), the control points are (0,0,1) and (0,0,7) before jitter. Each control then
			// gets a 0.2 sine wobble on y and up to ±0.4 random offset on x, so the band shimmers
			// every frame.
			Vector3 control = deathWaveController.deathwaveCurve.P0 + (deathWaveController.deathwaveCurve.P1 - deathWaveController.deathwaveCurve.P0) * 0.25f;
			control.y += Mathf.Sin(Time.realtimeSinceStartup * 10f) * 0.2f;
			control.x += UnityEngine.Random.Range(-0.4f, 0.4f);
			Vector3 control2 = deathWaveController.deathwaveCurve.P1 + (deathWaveController.deathwaveCurve.P1 - deathWaveController.deathwaveCurve.P0) * 0.75f;
			control2.y += Mathf.Sin(Time.realtimeSinceStartup * 10f) * 0.2f;
			control2.x += UnityEngine.Random.Range(-0.4f, 0.4f);
			deathWaveController.deathwaveCurve.Controls = new Vector3[2]
			{
				control,
				control2
			};
			// Samples 20 points along the curve, matching the renderer's position count set just
			// below.
			Vector3[] points = deathWaveController.deathwaveCurve.GetPoints(20, Distribution.Even, 50);
			deathWaveController.deathWaveRenderer.numPositions = 20;
			deathWaveController.deathWaveRenderer.SetPositions(points);
			deathWaveController.deathWaveRenderer.startWidth = 0.05f;
			deathWaveController.deathWaveRenderer.endWidth = 0.05f;
			deathWaveController.deathWaveRenderer.startColor = Color.green;
			deathWaveController.deathWaveRenderer.endColor = Color.green;
		}

		// Reuses a FogOverrider found on the target or its children; if none exists, one is added
		// to the target's own object and marked active.
		deathWaveController.currEnemyFogOverrider = deathWaveController.currEnemyTarget.GetComponentInChildren<FogOverrider>();
		if (deathWaveController.currEnemyFogOverrider == null)
		{
			deathWaveController.currEnemyFogOverrider = deathWaveController.currEnemyTarget.gameObject.AddComponent<FogOverrider>();
			deathWaveController.currEnemyFogOverrider.isOverriderActive = true;
		}
		deathWaveController.currEnemyFogOverrider.enabled = true;
		if (deathWaveController.lastEnemyTarget != null && deathWaveController.lastEnemyTarget.GetInstanceID() == deathWaveController.currEnemyTarget.GetInstanceID())
		{
			// Time accrues only on frames where the previous and current pick are the same enemy,
			// so the first frame on a new target adds nothing.
			deathWaveController.deathWaveCounter += Time.unscaledDeltaTime;
			VrHapticSystem.SetVibration(deathWaveController.handController.Controller, 0.5f, 0.5f);
			if (deathWaveController.currEnemyFogOverrider != null)
            {
				ApplyVertexRippleEffect(deathWaveController.currEnemyFogOverrider, isActive: true, deathWaveController.currEnemyTarget.transform.position + new Vector3(0f, 1.5f, 0f), 2.7f, 8f);
			}

			if (deathWaveController.deathWaveCounter >= deathWaveInterval)
			{
				// On a kill, the hand's use count rises and the ripple is cleared. The body is
				// queued for highlight fade-out before Explode, and the hand drops its target,
				// band and active flag.
				deathWaveController.deathWaveUses++;
				deathWaveController.deathWaveCounter = 0f;
				TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.5f);
				ApplyVertexRippleEffect(deathWaveController.currEnemyFogOverrider, false, Vector3.zero, 0f, 0f);
				EvneTiaBody currEnemyBody = deathWaveController.currEnemyTarget.GetComponentInChildren<EvneTiaBody>();
				destroyedBodies.Add(currEnemyBody);
				deathWaveController.currEnemyTarget.GetComponentInChildren<EvneTiaBody>().Explode(false);
				deathWaveController.currEnemyTarget = null;
				deathWaveController.deathWaveRenderer.enabled = false;
				deathWaveController.deathWaveActivated = false;
			}
		}
		else if (deathWaveController.lastEnemyFogOverrider == null && deathWaveController.lastEnemyTarget != null)
		{
			EvneTiaBody lastEnemyBody = deathWaveController.lastEnemyTarget.GetComponentInChildren<EvneTiaBody>();
			destroyedBodies.Add(lastEnemyBody);
			deathWaveController.lastEnemyFogOverrider = deathWaveController.lastEnemyTarget.GetComponentInChildren<FogOverrider>();
			deathWaveController.lastEnemyFogOverrider.enabled = false;
			deathWaveController.lastEnemyFogOverrider = null;
		}
	}

	/// <summary>
	/// Dual-mode band: it starts at the controller model anchor rather than the component transform
	/// and is not recoloured. It always follows the hand's own currEnemyTarget, and when
	/// renderDeathBand is off it disables the band instead.
	/// </summary>
	void RenderDeathWaveBandBetween(MindDeathWaveComponent deathWaveController, EvneTiaController target)
	{
		if (renderDeathBand == true)
		{
			if (deathWaveController.renderDeathWaveBand && deathWaveController.deathWaveRenderer != null)
			{
				if (deathWaveController.deathWaveRenderer.enabled == false)
				{
					deathWaveController.deathWaveRenderer.enabled = true;
				}
				deathWaveController.deathWaveRenderer.numPositions = 0;
				deathWaveController.deathwaveCurve.P0 = deathWaveController.handController.CurrentController.modelsAnchor.position;
				deathWaveController.deathwaveCurve.P1 = deathWaveController.currEnemyTarget.transform.position + new Vector3(0f, 1.5f, 0f);
				Vector3 control = deathWaveController.deathwaveCurve.P0 + (deathWaveController.deathwaveCurve.P1 - deathWaveController.deathwaveCurve.P0) * 0.25f;
				control.y += Mathf.Sin(Time.realtimeSinceStartup * 10f) * 0.2f;
				control.x += UnityEngine.Random.Range(-0.4f, 0.4f);
				Vector3 control2 = deathWaveController.deathwaveCurve.P1 + (deathWaveController.deathwaveCurve.P1 - deathWaveController.deathwaveCurve.P0) * 0.75f;
				control2.y += Mathf.Sin(Time.realtimeSinceStartup * 10f) * 0.2f;
				control2.x += UnityEngine.Random.Range(-0.4f, 0.4f);
				deathWaveController.deathwaveCurve.Controls = new Vector3[2]
				{
					control,
					control2
				};
				Vector3[] points = deathWaveController.deathwaveCurve.GetPoints(20, Distribution.Even, 50);
				deathWaveController.deathWaveRenderer.numPositions = 20;
				deathWaveController.deathWaveRenderer.SetPositions(points);
				deathWaveController.deathWaveRenderer.startWidth = 0.05f;
				deathWaveController.deathWaveRenderer.endWidth = 0.05f;
			}
			deathWaveController.currEnemyFogOverrider = deathWaveController.currEnemyTarget.GetComponentInChildren<FogOverrider>();
			if (deathWaveController.currEnemyFogOverrider == null)
			{
				deathWaveController.currEnemyFogOverrider = deathWaveController.currEnemyTarget.gameObject.AddComponent<FogOverrider>();
				deathWaveController.currEnemyFogOverrider.isOverriderActive = true;
			}
			deathWaveController.currEnemyFogOverrider.enabled = true;
			if (deathWaveController.currEnemyFogOverrider != null)
			{
				ApplyVertexRippleEffect(deathWaveController.currEnemyFogOverrider, isActive: true, deathWaveController.currEnemyTarget.transform.position + new Vector3(0f, 1.5f, 0f), 2.7f, 8f);
			}
		}
		else
		{
			DisableDeathWaveBand(deathWaveController);
		}
	}

	void DisableDeathWaveBand(MindDeathWaveComponent deathWaveController)
	{
		// Only a visible band triggers the time shifter and ripple clear, so repeated calls on a
		// hidden band cost nothing.
		if (deathWaveController.deathWaveRenderer.enabled == true)
		{
			if (deathWaveController.currEnemyFogOverrider != null)
			{
				TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.5f);
				ApplyVertexRippleEffect(deathWaveController.currEnemyFogOverrider, isActive: false, Vector3.zero, 0f, 0f);
			}
			deathWaveController.deathWaveRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Returns true while a charge is still building. It returns false on the frame the target dies
	/// and on any frame without a target; DualModeDeathWaveOnTarget uses that result to show or
	/// hide the bands.
	/// </summary>
	private bool UpdateDeathWaveOn(MindDeathWaveComponent deathWaveController)
	{
		if (deathWaveController.currEnemyTarget != null)
		{
			// The middle sound starts once per charge; Update then keeps it at the head and raises
			// its volume.
			if (middleMdwSource == null)
			{
				middleMdwSource = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("MindWaveMiddle", VrTrackingSystem.Avatar.Head.position, 0f, null, 128, false, true, true, true);
			}


			// Only the controller passed in, the first hand in dual mode, accrues time and uses.
			deathWaveController.deathWaveCounter += Time.unscaledDeltaTime;
			VrHapticSystem.SetVibration(deathWaveController.handController.Controller, 0.5f, 0.5f);
			if (deathWaveController.deathWaveCounter >= deathWaveInterval)
			{
				deathWaveController.deathWaveUses++;
				deathWaveController.deathWaveCounter = 0f;
				TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.5f);
				EvneTiaBody currEnemyBody = deathWaveController.currEnemyTarget.GetComponentInChildren<EvneTiaBody>();
				destroyedBodies.Add(currEnemyBody);
				deathWaveController.currEnemyTarget.GetComponentInChildren<EvneTiaBody>().Explode(false);

				middleMdwSource.DOFade(0f, middleSoundFadeTime).OnComplete(FadeCompleteCallback);
				// The end sound is placed at the first hand's target, which in dual mode is the
				// enemy just exploded, before the target is cleared below.
				endMdwSource = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("MindWaveEnd", deathWaveControllerFirst.currEnemyTarget.transform.position, 1f, null, 128, false, false, true, true);

				deathWaveController.currEnemyTarget = null;
				deathWaveController.deathWaveActivated = false;
				
				return false;
			}
		}
		else
		{
			if (deathWaveController.lastEnemyFogOverrider == null && deathWaveController.lastEnemyTarget != null)
			{
				EvneTiaBody lastEnemyBody = deathWaveController.lastEnemyTarget.GetComponentInChildren<EvneTiaBody>();
				destroyedBodies.Add(lastEnemyBody);
				deathWaveController.lastEnemyFogOverrider = deathWaveController.lastEnemyTarget.GetComponentInChildren<FogOverrider>();
				deathWaveController.lastEnemyFogOverrider.enabled = false;
				deathWaveController.lastEnemyFogOverrider = null;
			}
			return false;
		}
		return true;
	}

	private void DualModeDeathWaveOnTarget(MindDeathWaveComponent firstController, MindDeathWaveComponent secondController)
	{
		if (CheckHandsDistanace(firstController, secondController))
		{
			if (UpdateDeathWaveOn(firstController))
			{
				dualDeathWaveActivated = true;
				firstController.deathWaveActivated = true;
				secondController.deathWaveActivated = true;
				RenderDeathWaveBandBetween(firstController, firstController.currEnemyTarget);
				RenderDeathWaveBandBetween(secondController, firstController.currEnemyTarget);
			}
			else
			{
				DisableDeathWaveBand(firstController);
				DisableDeathWaveBand(secondController);
			}
			// After a kill the first hand's target is null, so both hands are marked overused and
			// cleared. Dual mode therefore stops after one kill until something else clears
			// isOverused.
			if (firstController.currEnemyTarget == null || secondController.currEnemyTarget == null)
			{
				firstController.handController.isOverused = true;
				secondController.handController.isOverused = true;
				firstController.deathWaveActivated = false;
				secondController.deathWaveActivated = false;
				secondController.currEnemyTarget = null;
				firstController.currEnemyTarget = null;
			}
		}
		else
		{
			// The hands-apart timer uses scaled time, unlike the charge counter, and the bands
			// stay hidden while it runs. With the 1 s threshold and a 0.45 time scale, about 2.2
			// real seconds pass before the reset.
			distanceCheckCounter += Time.deltaTime;
			DisableDeathWaveBand(firstController);
			DisableDeathWaveBand(secondController);
			if (distanceCheckCounter >= distanceCheckTimeTreshold)
			{
				DisableDeathWaveBand(firstController);
				DisableDeathWaveBand(secondController);
				ResetDeathWave(firstController);
				ResetDeathWave(secondController);
				distanceCheckCounter = 0f;
			}
		}
	}

	public bool CheckHandsDistanace(MindDeathWaveComponent firstController, MindDeathWaveComponent secondController)
	{
		float dist = Vector3.Distance(firstController.handController.CurrentController.transform.position, secondController.handController.CurrentController.transform.position);
		// Exactly maxHandsDistance still counts as close enough.
		if (dist > maxHandsDistance)
		{
			return false;
		}
		return true;
	}

	public void Update()
	{
		if (VRModifiers.Instance.MindWaveOff) isEnabled = false;
		if (isEnabled)
		{
			if (AnyDeathWaveActive)
			{
				// Rewritten every active frame, so other writers to forcedTimeScale are overridden
				// while any hand is charging.
				TimeControl.forcedTimeScale = activationTimeShift;
				deathWaveShift = true;
			}
			else if (deathWaveShift)
			{
				TimeControl.forcedTimeScale = -1f;
				deathWaveShift = false;
			}

			if (middleMdwSource != null)
			{
				middleMdwSource.transform.position = VrTrackingSystem.Avatar.Head.position;

				if(middleMdwSource.volume < 1f)
                {
					// Simplifies to middleSoundMaxVolume * smoothDeltaTime *
					// middleSoundIncreaseTime. At 0.02 s per frame with the defaults, each frame
					// adds 0.04, reaching full volume in about 0.5 s.
					middleMdwSource.volume += middleSoundMaxVolume / (100f / (Time.smoothDeltaTime * 100f)) * middleSoundIncreaseTime;
				}
			}

			// Without a current manager an empty list is used, so picking and highlighting find
			// nothing to update.
			List<EvneTiaController> aiControllers = (EvneTiaManager.CURRENT != null) ? EvneTiaManager.CURRENT.controllers : new List<EvneTiaController>();
			if (handlingMode == OperationHandling.OneHanded)
			{
				if (!deathWaveControllerFirst.handController.isOverused)
				{
					UpdateSingleModeDeathWave(deathWaveControllerFirst, aiControllers);
				}

				// The overuse check runs after the hand's update, so the kill that reaches the
				// limit completes before the hand is locked.
				if (deathWaveControllerFirst.deathWaveUses >= maxSingleModeDeathWaveUses)
				{
					deathWaveControllerFirst.handController.isOverused = true;
				}

				if (!deathWaveControllerSecond.handController.isOverused)
				{
					UpdateSingleModeDeathWave(deathWaveControllerSecond, aiControllers);
				}

				if (deathWaveControllerSecond.deathWaveUses >= maxSingleModeDeathWaveUses)
				{
					deathWaveControllerSecond.handController.isOverused = true;
				}
			}
			else if (handlingMode == OperationHandling.DualHanded)
			{
				// Dual mode needs both hands free of pickups and neither overused. isReady is
				// raised here each frame before the clench test.
				if (!deathWaveControllerFirst.handController.isOverused && !deathWaveControllerSecond.handController.isOverused && deathWaveControllerFirst.handController.CurrentPickup == null && deathWaveControllerSecond.handController.CurrentPickup == null)
				{
					isReady = true;
					handsClenched = UpdateGripsClench(deathWaveControllerFirst, deathWaveControllerSecond);
					if (isReady && handsClenched)
					{
						UpdateDualModeDeathWave(deathWaveControllerFirst, deathWaveControllerSecond, aiControllers);
					}
				}
				if (deathWaveControllerFirst.deathWaveUses >= maxDualModeDeathWaveUses)
				{
					isReady = false;
					deathWaveControllerFirst.handController.isOverused = true;
					deathWaveControllerSecond.handController.isOverused = true;
				}

				// handsClenched keeps its last value when the block above is skipped. After a hand
				// becomes overused or grabs a pickup, the resets here depend on the clench state
				// from the last checked frame.
				if (handsClenched == false)
				{
					firstControllerPicking = false;
					secondControllerPicking = false;
					ResetDeathWave(deathWaveControllerFirst);
					ResetDeathWave(deathWaveControllerSecond);
				}

				// By operator precedence, the input-release test applies only while a dual charge
				// is active. A pickup in either hand ends everything regardless of that flag.
				if (dualDeathWaveActivated && (deathWaveControllerFirst.gripReleased || deathWaveControllerFirst.triggerReleased || deathWaveControllerSecond.gripReleased || deathWaveControllerSecond.triggerReleased) ||
					(deathWaveControllerFirst.handController.CurrentPickup != null || deathWaveControllerSecond.handController.CurrentPickup != null))
				{
					if (middleMdwSource != null)
					{
						// The resets below clear the field, so the faded source is stopped by reference.
						AudioSource fadingSource = middleMdwSource;
						fadingSource.DOFade(0f, middleSoundFadeTime).OnComplete(() => fadingSource.Stop());
					}

					dualDeathWaveActivated = false;
					ResetDeathWave(deathWaveControllerFirst);
					ResetDeathWave(deathWaveControllerSecond);
					DisableDeathWaveBand(deathWaveControllerFirst);
					DisableDeathWaveBand(deathWaveControllerSecond);
					endMdwSource = null;
				}
			}
		}
		else if (deathWaveShift)
		{
			TimeControl.forcedTimeScale = -1f;
			deathWaveShift = false;
		}
		// Runs even when the system is disabled, so queued bodies keep fading after the ability is
		// switched off.
		UpdateDeadEnemies();
	}
}
