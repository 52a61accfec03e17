/*
 * A VR headset the player can carry, snap into a holder, pop out again or put on their own face.
 * While loose, it hangs on a spring joint whose rendered model is stretched each frame; while
 * snapped, Update and LateUpdate copy the holder's SnapTarget pose onto it. After Activate, Update
 * watches the distance to the player's head; once close enough, it makes both hands drop their
 * items, parents itself to the head, tweens into place and disables itself. OnHeadsetRemoved is
 * the shared teardown: it shows the geometry, resets the player, re-enables the normal collider
 * and fades the screen out a second later.
 */
using UnityEngine;
using DG.Tweening;
using Assets.Scripts.Utilities;
using Utilities;
using System;

[ExecuteInEditMode]
public class VRHeadset : SimplePickup
{
	[Header("VR Pickup")]
	[SerializeField]
	private Transform _attachmentPoint;
	public Transform AttachmentPoint { get { return _attachmentPoint; } }

	[Header("Snap")]
	public Transform HeadsetStartPosition;
	/// <summary>
	/// Set true only by OnScreenFadeInEnd, and false by Awake and OnHeadsetRemoved; OnSnap does
	/// nothing while it is false.
	/// </summary>
	public bool IsReady { get; protected set; }

	/// <summary>
	/// Non-null while the headset sits in a holder; OnPickup and PopOut clear it.
	/// </summary>
	public VrHmdController Snap;
	private float springDelay = 0f;

	[Header("Spring Control")]
	public Transform SpringAnchor;
	public Transform SpringConnectedAnchor;
	public SpringJoint SpringJoint;
	public Transform SpringRendererTransform;
	/// <summary>
	/// Set true on drop and pop-out, false on pickup and snap.
	/// </summary>
	private bool attachSpringJoint;
	/// <summary>
	/// Rest length of the spring model; UpdateSpringModel divides the anchor-to-anchor distance by
	/// it to get the z scale.
	/// </summary>
	public float SpringLength = 1f;

	// teleport

	[Header("Teleportation")]
	private VRMaskedCameraBlit[] VRCameraBlits;
	private Vector3 teleportTargetPosition = Vector3.zero;
	private Quaternion teleportTargetRotation = Quaternion.identity;
	private float teleportAnimTime = 0f;
	private bool teleportAnim = false;
	public float TeleportAnimTotalTime = 1f;
	public Collider NormalCollider;

	// popout

	[Header("PopOut")]
	public Transform Direction;
	public float PopOutForce = 5f;

	[Header("Rendering")]
	public GameObject Geometry;

	[Header("Daytime")]
	public RealHackerDaytimeController DaytimeController;
	public Utilities.AnimationCurveEx Slowmo = new Utilities.AnimationCurveEx();

	/// <summary>
	/// Written with real time in OnSnap.
	/// </summary>
	protected float headsetOnStartTime;
	public float TimeInHeadsetUntilDaytimeChange = 180f;

	[Header("Hover")]
	public UnityEngine.Light Light;

	[Header("Screen")]
	public VRHeadsetScreen VRHeadsetScreen;

	[Header("MonitorScreenDistributorSwitcher")]
	public MonitorScreenDistributorSwitcher MonitorScreenDistributorSwitcher;

	[Header("LevelFlow")]
	public float TimeUntilLevelReload = 15f;
	public Utilities.AnimationCurveEx LevelFadeIn = new Utilities.AnimationCurveEx();
	public Utilities.AnimationCurveEx LevelFadeOut = new Utilities.AnimationCurveEx();
	protected float levelFinishedTime;
	protected bool levelFinished;
	public bool HasBeenPutOn;
	public bool HasFinishedAttachingTween;
	public float PutOnMargin = 0.3f;

	public Transform HelmTransformItself;

	public override void Awake()
	{
		base.Awake();

		// The component also runs in edit mode, so the blit lookup and the slowmo callback are set
		// up only in play mode; VRCameraBlits stays null in edit mode.
		if (Application.isPlaying)
		{
			VRCameraBlits = GameObject.FindObjectsOfType<VRMaskedCameraBlit>();
			Slowmo.OnAnimationStop = OnSlowmoEnd;
		}

		IsReady = false;
	}

	/// <summary>
	/// Until Activate sets this, Update ignores how close the headset is to the head.
	/// </summary>
	private bool activated = false;
	public void Activate()
	{
		VRHeadsetScreen.FadeIn();
		activated = true;

		MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("HeadsetActivated", transform.position);
	}
	public void Start()
	{
		LevelFadeIn.Play();
	}

	public void OnSlowmoEnd()
	{
		if (MonoBehaviourSingleton<OmniVRSubScene>.Instance != null)
		{
			MonoBehaviourSingleton<OmniVRSubScene>.Instance.PauseScene();
		}
	}

	protected void OnScreenFadeInEnd()
	{
		IsReady = true;
	}

	/// <summary>
	/// Always unloads the level, but reloads it only if OnLevelFinished has not run, so a finished
	/// level stays unloaded.
	/// </summary>
	protected void OnScreenFadeOutEnd()
	{
		MonoBehaviourSingleton<OmniVRMainScene>.Instance.Unloadlevel();

		if (!levelFinished)
		{
			MonoBehaviourSingleton<OmniVRMainScene>.Instance.LoadLevel();
		}
	}

	public override void OnPickup()
	{
		base.OnPickup();

		// If the geometry is inactive, picking the headset up first runs the full OnHeadsetRemoved
		// teardown, which reactivates it.
		if (!Geometry.activeSelf)
		{
			OnHeadsetRemoved();
		}

		if (MonoBehaviourSingleton<OmniVRSubScene>.Instance != null)
		{
			MonoBehaviourSingleton<OmniVRSubScene>.Instance.PauseScene();
		}

		// Clearing Snap stops Update and LateUpdate from pinning the headset to the holder's pose.
		if (Snap != null)
		{
			Snap = null;
		}

		attachSpringJoint = false;
	}

	public override void OnDrop()
	{
		base.OnDrop();
		attachSpringJoint = true;
	}

	public void Update()
	{
		if (Application.isPlaying)
		{
			// Fires once: the headset must be within PutOnMargin of the head (0.3 by default, so
			// 0.25 away qualifies), activated, and not already put on.
			if (Vector3.Distance(HelmTransformItself.position, VrTrackingSystem.Avatar.Head.position) < PutOnMargin &&
				!HasBeenPutOn && activated)
			{
				HasBeenPutOn = true;

				// Both hands release what they hold before the headset is parented to the head.
				VrPickupDroppingSystem.DropItem(VrTrackingSystem.Avatar.LeftController, 0, 0);
				VrPickupDroppingSystem.DropItem(VrTrackingSystem.Avatar.RightController, 0, 0);

				// Disabling the component stops its Update and LateUpdate; physics and collision
				// are turned off so only the one-second tweens move it, and
				// HasFinishedAttachingTween becomes true when the rotation tween completes.
				this.enabled = false;
				transform.SetParent(VrTrackingSystem.Avatar.Head.transform);
				GetComponent<Rigidbody>().isKinematic = true;
				GetComponent<Collider>().enabled = false;
				transform.DOLocalMove(new Vector3(-0.015f, -0.2f, -0.01f), 1f).SetEase(Ease.OutExpo);
				transform.DOLocalRotate(new Vector3(0f, 270f, 0f), 1f).SetEase(Ease.OutExpo).OnComplete(delegate () { HasFinishedAttachingTween = true; });

				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("HeadsetPutOnFace", this.transform.position);
				MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutBGFader();
			}

			// This is also reached on the frame the headset is put on, which skips the snap and
			// spring handling below.
			if (HasBeenPutOn)
				return;

			if (Snap != null)
			{
				transform.position = Snap.SnapTarget.position;
				transform.rotation = Snap.SnapTarget.rotation;
			}
			else
			{
				UpdateSpringModel();
			}

			if (SpringJoint != null)
			{
				// Eases maxDistance toward 0.75 by a twentieth of the gap each frame: from 1.75 it
				// goes to 1.70, then to 1.6525. The anchor is reset to half a unit up every frame.
				SpringJoint.maxDistance += (0.75f - SpringJoint.maxDistance) / 20f;
				SpringJoint.anchor = new Vector3(0, 0.5f, 0);
			}
		}
	}

	/// <summary>
	/// Places the spring model at SpringAnchor and turns it to face SpringConnectedAnchor. Its z
	/// scale is set to the gap divided by SpringLength, so a 2-unit gap with SpringLength 1 gives a
	/// z scale of 2. It does nothing if any of the three transforms is missing.
	/// </summary>
	protected void UpdateSpringModel()
	{
		if (SpringRendererTransform != null && SpringAnchor != null && SpringConnectedAnchor != null)
		{
			SpringRendererTransform.position = SpringAnchor.position;

			float length = Vector3.Distance(SpringConnectedAnchor.position, SpringAnchor.position);
			SpringRendererTransform.LookAt(SpringConnectedAnchor.position);
			Vector3 springScale = SpringRendererTransform.localScale;
			springScale.z = length / SpringLength;
			SpringRendererTransform.localScale = springScale;
		}
	}

	public void OnSnap(VrHmdController snap)
	{
		// A holder that has a TeleportTarget also stores that pose, starts the blit animation and
		// disables the normal collider.
		if (IsReady)
		{
			if (snap.TeleportTarget != null)
			{
				teleportTargetPosition = snap.TeleportTarget.position;
				teleportTargetRotation = snap.TeleportTarget.rotation;

				StartTeleportAnim();
				UseSmallCollider();
			}

			Snap = snap;
			// Kinematic with no interpolation, so physics neither moves nor smooths the copied
			// SnapTarget pose.
			Rigidbody.isKinematic = true;
			Rigidbody.interpolation = RigidbodyInterpolation.None;
			transform.position = Snap.SnapTarget.position;
			transform.rotation = Snap.SnapTarget.rotation;

			if (SpringJoint != null)
			{
				// The joint is destroyed rather than disabled, so the later SpringJoint null
				// checks skip it once the destruction takes effect.
				Destroy(SpringJoint);
			}
			attachSpringJoint = false;

			headsetOnStartTime = Time.realtimeSinceStartup;
		}
	}

	public override void LateUpdate()
	{
		// The light is on while the headset is hovered or held. Scale is forced to 1.1 every
		// frame, before the base update runs.
		Light.enabled = hoverDesiredState || IsPickedUp;
		transform.localScale = Vector3.one * 1.1f;

		base.LateUpdate();

		// The snap pose is written again after base.LateUpdate, so it is the last pose set this
		// frame.
		if (Snap != null)
		{
			transform.position = Snap.SnapTarget.position;
			transform.rotation = Snap.SnapTarget.rotation;
		}
	}

	private void StartTeleportAnim()
	{
		// The time is reset before the weight is pushed, so every blit starts from weight 0, which
		// is a plain copy.
		teleportAnimTime = 0f;
		UpdateCameraBlitWeight();
		teleportAnim = true;
	}

	private void StopTeleportAnim()
	{
		teleportAnimTime = 0f;
		UpdateCameraBlitWeight();
		teleportAnim = false;
	}

	private void UpdateCameraBlitWeight()
	{
		// Weight is teleportAnimTime / TeleportAnimTotalTime. VRCameraBlits is filled only by
		// Awake in play mode.
		for (int i = 0; i < VRCameraBlits.Length; i++)
		{
			VRCameraBlits[i].Weight = teleportAnimTime / TeleportAnimTotalTime;
		}
	}

	/// <summary>
	/// Ejects the headset: runs the teardown, turns physics back on and sets the velocity to
	/// PopOutForce along the unit vector toward Direction (5 units per second by default, with spin
	/// cleared). The hands and the avatar are made visible again.
	/// </summary>
	public void PopOut()
	{
		OnHeadsetRemoved();

		Snap = null;

		Vector3 direction = Direction.position - transform.position;
		direction.Normalize();

		Rigidbody.isKinematic = false;
		Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		Rigidbody.velocity = direction * PopOutForce;
		Rigidbody.angularVelocity = Vector3.zero;

		attachSpringJoint = true;

		VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
		VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
		VrTrackingSystem.Avatar.SetVisibile(true);
		
		MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("HeadsetPopOut", transform.position);
	}

	protected void OnHeadsetRemoved()
	{
		Geometry.SetActive(true);
		SpringRendererTransform.gameObject.SetActive(true);
		VrTrackingSystem.Avatar.LeftController.DetachPickup();
		VrTrackingSystem.Avatar.RightController.DetachPickup();

		VrTrackingSystem.ResetPlayerPosition();

		UseNormalCollider();

		// The spring's slack becomes the current distance from its connected anchor to the head,
		// and Update then eases it back toward 0.75.
		if (SpringJoint != null)
			SpringJoint.maxDistance = Vector3.Distance(SpringConnectedAnchor.position, VrTrackingSystem.Avatar.Head.position);

		// The screen fade-out is queued to run one second later instead of running now.
		MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(delegate ()
		{
			VRHeadsetScreen.FadeOut();
		}, 1f, true);

		// Further snaps are ignored until OnScreenFadeInEnd sets IsReady again.
		IsReady = false;
	}

	protected void UseNormalCollider()
	{
		NormalCollider.enabled = true;
	}

	protected void UseSmallCollider()
	{
		NormalCollider.enabled = false;
	}

	public void OnLevelFinished()
	{
		// With this flag set, OnScreenFadeOutEnd unloads the level without reloading it.
		levelFinished = true;
		levelFinishedTime = Time.realtimeSinceStartup;
		DaytimeController.FewHoursPassed();
		MonitorScreenDistributorSwitcher.SwitchDistributor("SuperHot", 0.0f, true);
	}
}
