/*
 * Turns fast hand movement into melee hits for one VR hand controller. Each frame, Update records
 * the hand position and decides whether the fist is ready: on a Vive, the trigger or a held item
 * counts; elsewhere, the grip. Unless a melee weapon is held or the hit cooldown is running, it
 * sphere-casts between the controller's shockwave points whenever the hand moves faster than the
 * minimum speed. Each body part found is stunned, or shattered with a time shift when the speed
 * beats the kill threshold. Then the held item may shatter, the controller vibrates and a
 * half-second cooldown starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(VrHandController))]
public class VRPunch : MonoBehaviour
{
	private int punchLayersMask;

	[SerializeField]
	[Header("Punching")]
	private float _requiredSpeedForKill = 10;
	[SerializeField]
	private float _minSpeed = 2;
	[SerializeField]
	private float _radius = 0.1f;
	public float currentHandSpeed;
	public bool fistReady;

	private VrHandController _controller;

	void OnEnable()
	{
		// The mask covers only the enemies, dead enemies and pickups layers.
		punchLayersMask = 1 << LayerMask.NameToLayer("Enemies") | 1 << LayerMask.NameToLayer("DeadEnemies") | 1 << LayerMask.NameToLayer("Pickups");
		_controller = GetComponent<VrHandController>();

	}

	private Vector3 prevPos = Vector3.zero;
	private float hitTime = 0;

	private void Update()
	{
		// positionDiff is previous minus current, so -positionDiff points along the hand's motion
		// and is used as the shatter direction.
		Vector3 positionDiff = prevPos - _controller.CurrentController.transform.position;
		prevPos = _controller.CurrentController.transform.position;

		if (VrGame.VrSetup == VrDevice.HtcVive)
			fistReady = VrInputSystem.GetTrigger(_controller.Controller) >= 0.95f || _controller.CurrentPickup != null;
		else
			fistReady = VrInputSystem.GetGrip(_controller.Controller) >= 0.95f;

		Vector3 handVelocity = _controller.CurrentController.physics.velocity;

		// While a melee pickup is held, no punch is tested; prevPos and fistReady are still
		// updated above, but the hit timer does not count down.
		if (_controller.CurrentPickup != null && _controller.CurrentPickup.MeleePickupObject != null)
			return;


		// hit timer
		if (hitTime > 0)
		{
			// The cooldown uses unscaled time, so time-scale changes from the time shifts do not
			// stretch it.
			hitTime -= Time.unscaledDeltaTime;
			return;
		}

		currentHandSpeed = handVelocity.magnitude;

		if (fistReady && currentHandSpeed > _minSpeed)
		{
			var toHit = SampleObjectsInRange(_controller.CurrentController.shockwaveStart.position, _controller.CurrentController.shockwaveEnd.position, _radius, handVelocity.magnitude);
			// The death-wave interrupt and achievements fire once per hitting frame, using only
			// the first body part's body.
			if (toHit.Length > 0)
			{
				MindDeathWaveSystem.InteruptDeathWave();
				AchievementsSystem.UnlockTriggerAchievement(AchievementId.TooCoolToLook, toHit[0].GetBody());
				AchievementsSystem.IncrementAchievementProgress(AchievementId.Savage, 1, toHit[0].GetBody().GetInstanceID());
			}

			for (int i = 0; i < toHit.Length; i++) 
			{
				Vector3 dir = toHit[i].transform.position - _controller.CurrentController.transform.position;

				// Speed is checked once per body part, so a kill-speed punch that hits three parts
				// requests three time shifters.
				if (currentHandSpeed > _requiredSpeedForKill)
				{
					if(VRModifiers.Instance.FasterTimescale)
						TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.6f * VRModifiers.Instance.TimeShiftModifier);
					else
						TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.6f);

					toHit[i].MeleeeAttackReaction(ShardsChunk.DamageMode.Shatter, -positionDiff.normalized);
				}
				else
				{
					toHit[i].MeleeeAttackReaction(ShardsChunk.DamageMode.Stun, handVelocity.normalized);
				}

				if (_controller.CurrentPickup != null)
				{
					if (VRModifiers.Instance.DestroyableWeapons || !_controller.CurrentPickup.Unshatterable)
					{
						_controller.CurrentPickup.Shatter(false);
					}
				}

				VrHapticSystem.SetVibration(_controller.Controller, "Punch", 1.0f);
				// Set inside the loop, so an empty toHit leaves the cooldown alone; any hit starts
				// a 0.5 s cooldown.
				hitTime = 0.5f;
			}
		}
	}

	/// <summary>
	/// Sphere-casts from start to end on the punch layers and returns every body part hit. Among
	/// other hits, only the ThrowableItem of the last one in the hit array is kept, which is null
	/// if that collider has none. That item is shattered only if it is a pyramid, the held item is
	/// not the headset and magnitude exceeds the kill speed.
	/// </summary>
	private EvneTiaBodyPart[] SampleObjectsInRange(Vector3 start, Vector3 end, float radius, float magnitude)
	{
		float maxDistance = Vector3.Distance(start, end);
		Ray r = new Ray(start, end - start);

		RaycastHit[] hits = Physics.SphereCastAll(r, radius, maxDistance, punchLayersMask);

		ThrowableItem throwableItem = null;
		List<EvneTiaBodyPart> objects = new List<EvneTiaBodyPart>();
		for (int i = 0; i < hits.Length; i++)
		{
			var bodyPart = hits[i].collider.GetComponent<EvneTiaBodyPart>();

			if (bodyPart)
				objects.Add(bodyPart);
			else
				throwableItem = hits[i].collider.GetComponent<ThrowableItem>();
		}

		Pickup meleePickup = null;
		if (_controller.CurrentPickup != null)
			meleePickup = _controller.CurrentPickup.GetPickup();

		var pickupIsHeadset = meleePickup != null && meleePickup.GetComponent<VRHeadset>() != null;

		if (throwableItem != null && throwableItem.IsPyramid && !pickupIsHeadset && magnitude > _requiredSpeedForKill)
		{
			throwableItem.Shatter(true);
		}

		return objects.ToArray();
	}
}
