using System;
using UnityEngine;
using Utilities;

/// <summary>
/// Animation side of an enemy body, on the same object as its Animator. It drives the Animator's
/// parameters from the controller (movement, guard, weapon alertness as the gunfight layer's
/// weight, poses, stun), plays the action states (Punch, Hit, PickUp, Stun) and times them: the
/// damage windows the controller reads, the frame at which a grabbed weapon is taken, the return
/// to Locomotion. It also holds the weapon in its socket, feeds the aim and look targets, turns
/// the body on the spot when asked and hands the body to its ragdoll on death.
/// </summary>
public class EvneTiaAnimator : MonoBehaviour
{
	public enum LODLevel
	{
		Low,
		High
	}

	/// <summary>
	/// Where the head looks: a transform pushed to follow, or a point pushed to be looked at once its
	/// delay has passed; the look weight blends in while there is one and out after StopLooking.
	/// </summary>
	[Serializable]
	public class HeadLookAt
	{
		public EvneTiaTarget EvneTiaLookAtTarget;
		public float Weight;

		private Transform lookAtTransform;
		private Vector3 lookAtPoint;
		private bool lookingAtPoint;
		private Vector3 pendingPoint;
		private float pendingDelay = -1f;

		public void PushLookAtTarget(Transform target)
		{
			lookAtTransform = target;
			lookingAtPoint = false;
			pendingDelay = -1f;
		}

		public void PushLookAtTarget(Vector3 point, float delay)
		{
			pendingPoint = point;
			pendingDelay = delay;
		}

		public void StopLooking()
		{
			lookAtTransform = null;
			lookingAtPoint = false;
			pendingDelay = -1f;
		}

		/// <summary>
		/// Without anything to look at, the head is led 10 m ahead of the body.
		/// </summary>
		public void Update(Animator animator, Transform body, float blendSpeed)
		{
			if (pendingDelay >= 0f)
			{
				pendingDelay -= Time.deltaTime;
				if (pendingDelay < 0f)
				{
					lookAtPoint = pendingPoint;
					lookingAtPoint = true;
					lookAtTransform = null;
				}
			}
			bool looking = lookingAtPoint || lookAtTransform != null;
			EvneTiaLookAtTarget.TargetPosition = lookingAtPoint ? lookAtPoint
				: lookAtTransform != null ? lookAtTransform.position
				: EvneTiaLookAtTarget.Pivot.position + body.forward * 10f;
			Weight = Mathf.MoveTowards(Weight, looking ? 1f : 0f, blendSpeed * Time.deltaTime);
			animator.SetLookAtPosition(EvneTiaLookAtTarget.transform.position);
			animator.SetLookAtWeight(Weight);
		}
	}

	private const string LocomotionState = "Locomotion";
	private const string PunchState = "Punch";
	private const string HitState = "Hit";
	private const string PickUpState = "PickUp";
	private const string StunState = "Stun";

	private static bool hashesReady;
	private static int forwardHash, rightHash, speedHash, movementHash, guardHash, meleeHash, stunnedHash, shootHash;
	private static int stunAnimHash, punchAnimHash, meleeWeaponAnimHash, idlePoseHash, pistolAimPoseHash, weaponTypeHash;
	private static int playerHeightHash, turnLeftHash, turnRightHash;

	public Animator animator;
	/// <summary>
	/// The hand bone unless set on the prefab; fists and unsocketed weapons are held here.
	/// </summary>
	public Transform RightHand;
	public Vector3 weaponBasePosition;
	public Quaternion weaponBaseRotation = Quaternion.identity;
	public Action OnWeaponPickedEvent;
	public HeadLookAt LookAtIK = new HeadLookAt();
	/// <summary>
	/// Fades the gunfight layer out from ValueScale, e.g. when a stun knocks the gun away.
	/// </summary>
	public AnimationCurveEx GunfightLayerBlend = new AnimationCurveEx { Curve = AnimationCurve.Linear(0f, 1f, 0.3f, 0f) };

	/// <summary>
	/// A pose index of 0 or more replaces the random pick.
	/// </summary>
	public int OverrideIdlePose = -1;
	public int OverridePistolAimPose = -1;
	public int OverridePunchAnim = -1;

	public int IdlePoseCount = 3;
	public int PistolAimPoseCount = 2;
	public int PunchAnimCount = 3;
	public int StunAnimCount = 3;
	public int MeleeWeaponAnimCount = 2;

	/// <summary>
	/// Normalized times of the Punch and Hit states between which a blow can hurt.
	/// </summary>
	public Vector2 DamageWindow = new Vector2(0.35f, 0.65f);
	/// <summary>
	/// Normalized time of the PickUp state at which the hand closes on the weapon.
	/// </summary>
	public float GrabTime = 0.5f;
	public float TurnAngle = 45f;
	public float TurnSpeed = 180f;
	public float LookBlendSpeed = 4f;

	private EvneTiaController controller;
	private EvneTiaBody body;
	private WeaponSocket[] sockets;
	private WeaponSocket currentSocket;
	private WeaponSocket releasedSocket;
	private int gunfightLayer;
	private bool guard;
	private bool inMelee;
	private bool grabbing;
	private bool grabbed;
	private bool dead;
	private float remainingTurn;
	private LODLevel currentLOD = LODLevel.High;

	public float GunFightLayerWeight { get; private set; }

	public bool Guard
	{
		get { return guard; }
		set
		{
			guard = value;
			animator.SetBool(guardHash, value);
		}
	}

	public bool MeleeDamage
	{
		get { return IsInDamageWindow(PunchState); }
	}

	public bool MeleeWeaponDamage
	{
		get { return IsInDamageWindow(HitState); }
	}

	/// <summary>
	/// Low lets the Animator skip posing the body while it is not seen.
	/// </summary>
	public LODLevel CurrentLOD
	{
		get { return currentLOD; }
		set
		{
			currentLOD = value;
			animator.cullingMode = value == LODLevel.Low ? AnimatorCullingMode.CullUpdateTransforms : AnimatorCullingMode.AlwaysAnimate;
		}
	}

	/// <summary>
	/// Hashes the parameter names once for every enemy. AIEnvironment calls it at level start so
	/// the first spawn does not pay for it; Awake calls it if nobody has.
	/// </summary>
	public static void Init()
	{
		forwardHash = Animator.StringToHash("Forward");
		rightHash = Animator.StringToHash("Right");
		speedHash = Animator.StringToHash("Speed");
		movementHash = Animator.StringToHash("Movement");
		guardHash = Animator.StringToHash("Guard");
		meleeHash = Animator.StringToHash("Melee");
		stunnedHash = Animator.StringToHash("Stunned");
		shootHash = Animator.StringToHash("Shoot");
		stunAnimHash = Animator.StringToHash("StunAnim");
		punchAnimHash = Animator.StringToHash("PunchAnim");
		meleeWeaponAnimHash = Animator.StringToHash("MeleeWeaponAnim");
		idlePoseHash = Animator.StringToHash("IdlePose");
		pistolAimPoseHash = Animator.StringToHash("PistolAimPose");
		weaponTypeHash = Animator.StringToHash("WeaponType");
		playerHeightHash = Animator.StringToHash("PlayerHeight");
		turnLeftHash = Animator.StringToHash("TurnLeft");
		turnRightHash = Animator.StringToHash("TurnRight");
		hashesReady = true;
	}

	private void Awake()
	{
		if (!hashesReady)
		{
			Init();
		}
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		controller = GetComponentInParent<EvneTiaController>();
		body = GetComponent<EvneTiaBody>();
		if (RightHand == null)
		{
			RightHand = animator.GetBoneTransform(HumanBodyBones.RightHand);
		}
		sockets = GetComponentsInChildren<WeaponSocket>(true);
		gunfightLayer = animator.GetLayerIndex("Gunfight");
		foreach (EvneTiaAnimationsScript script in animator.GetBehaviours<EvneTiaAnimationsScript>())
		{
			script.Controller = controller;
		}

		controller.OnPickupWeapon += OnPickupWeapon;
		controller.OnDropWeapon += OnDropWeapon;
		controller.OnStun += OnStun;
		controller.OnStunEnd += OnStunEnd;
		controller.OnGrab += OnGrab;
		controller.OnGrabEnd += OnGrabEnd;
		controller.OnKill += OnKill;

		AimTarget aim = controller.AimTargetComponent;
		aim.Animator = this;
		aim.Body = controller.transform;
		aim.Speed = controller.AimSpeed;

		if (LookAtIK.EvneTiaLookAtTarget == null)
		{
			LookAtIK.EvneTiaLookAtTarget = new GameObject("LookAtTarget").AddComponent<EvneTiaTarget>();
			LookAtIK.EvneTiaLookAtTarget.transform.SetParent(transform);
		}
		LookAtIK.EvneTiaLookAtTarget.pivot = controller._eyes;
		LookAtIK.EvneTiaLookAtTarget.Body = controller.transform;
		LookAtIK.EvneTiaLookAtTarget.Speed = controller.LookSpeed;
	}

	private void Start()
	{
		animator.SetInteger(idlePoseHash, OverrideIdlePose >= 0 ? OverrideIdlePose : UnityEngine.Random.Range(0, IdlePoseCount));
		animator.SetInteger(pistolAimPoseHash, OverridePistolAimPose >= 0 ? OverridePistolAimPose : UnityEngine.Random.Range(0, PistolAimPoseCount));
		SetNextPunchAnim();
		SetNextStunAnim();
		SetNextMeleeWeaponAnimation();
		animator.Play(LocomotionState);
	}

	private void Update()
	{
		if (dead || controller == null)
		{
			return;
		}

		// A weapon's attack is shown once: fists, and guns while in melee, punch; melee weapons
		// swing; guns fire on the gunfight layer.
		EvneTiaWeapon weapon = controller.weapon;
		if (weapon != null && weapon.ShootHappened)
		{
			weapon.ShootHappened = false;
			if (weapon is MeleeWeaponEvneTiaWeapon)
			{
				animator.Play(HitState);
			}
			else if (inMelee || weapon is MeleeEvneTiaWeapon)
			{
				animator.Play(PunchState);
			}
			else
			{
				animator.SetTrigger(shootHash);
			}
		}

		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		if (grabbing && !grabbed && state.IsName(PickUpState) && state.normalizedTime >= GrabTime)
		{
			grabbed = true;
			OnWeaponPickedEvent();
		}
		if ((state.IsName(PunchState) || state.IsName(HitState) || state.IsName(PickUpState)) && state.normalizedTime >= 1f)
		{
			animator.Play(LocomotionState);
		}

		GunfightLayerBlend.Update();
		GunFightLayerWeight = GunfightLayerBlend.State == AnimationCurveExState.Playing ? GunfightLayerBlend.Value
			: weapon is GunEvneTiaWeapon ? weapon.Alertness : 0f;
		animator.SetLayerWeight(gunfightLayer, GunFightLayerWeight);
		if (currentSocket != null && !currentSocket.dropWeaponIKWeightBlend)
		{
			currentSocket.IKWeight = GunFightLayerWeight;
		}

		controller.AimTargetComponent.TargetPosition = controller.aimTarget.position;
		LookAtIK.Update(animator, controller.transform, LookBlendSpeed);
		UpdateTurn();
	}

	/// <summary>
	/// The held weapon sits at its base pose in the hand or socket, and every shown socket aims its
	/// IK at the animated aim point.
	/// </summary>
	private void LateUpdate()
	{
		if (dead || controller == null)
		{
			return;
		}
		if (controller.weapon != null)
		{
			controller.weapon.transform.localPosition = weaponBasePosition;
			controller.weapon.transform.localRotation = weaponBaseRotation;
		}
		for (int i = 0; i < sockets.Length; i++)
		{
			if (sockets[i].gameObject.activeSelf)
			{
				sockets[i].AimIK.GetIKSolver().SetIKPosition(controller.animationAimTarget.position);
				sockets[i].UpdateIK();
			}
		}
	}

	/// <summary>
	/// A turn request (TurnLeft/TurnRight, or the same Animator flag set directly) turns the body
	/// by TurnAngle at TurnSpeed, e.g. 45 degrees in a quarter of a second, then clears the flag.
	/// Left lowers the body's yaw.
	/// </summary>
	private void UpdateTurn()
	{
		if (remainingTurn == 0f)
		{
			if (animator.GetBool(turnLeftHash))
			{
				remainingTurn = -TurnAngle;
			}
			else if (animator.GetBool(turnRightHash))
			{
				remainingTurn = TurnAngle;
			}
		}
		if (remainingTurn != 0f)
		{
			float step = Mathf.Clamp(remainingTurn, -TurnSpeed * Time.deltaTime, TurnSpeed * Time.deltaTime);
			controller.BodyRotation += step;
			remainingTurn -= step;
			if (remainingTurn == 0f)
			{
				animator.SetBool(turnLeftHash, false);
				animator.SetBool(turnRightHash, false);
			}
		}
	}

	private bool IsInDamageWindow(string stateName)
	{
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		return state.IsName(stateName) && state.normalizedTime >= DamageWindow.x && state.normalizedTime <= DamageWindow.y;
	}

	/// <summary>
	/// Guns go to the socket of their kind, melee weapons to the controller's melee socket, fists
	/// and anything else to the right hand. The socket left by the previous weapon is remembered
	/// for the drop that may follow.
	/// </summary>
	private void OnPickupWeapon(EvneTiaWeapon weapon)
	{
		WeaponType type = WeaponSocket.CheckWeaponType(weapon);
		WeaponSocket socket = null;
		for (int i = 0; i < sockets.Length; i++)
		{
			if (socket == null && type != WeaponType.None && sockets[i].WeaponType == type)
			{
				socket = sockets[i];
			}
		}
		if (currentSocket != null && currentSocket != socket)
		{
			releasedSocket = currentSocket;
		}
		currentSocket = socket;
		if (socket != null)
		{
			socket.AttachWeapon(weapon, ((GunEvneTiaWeapon)weapon).leftHandGrip);
		}
		else
		{
			weapon.transform.SetParent(weapon is MeleeWeaponEvneTiaWeapon ? controller._meleeWeaponSocket : RightHand);
		}
		weaponBasePosition = Vector3.zero;
		weaponBaseRotation = Quaternion.identity;
		animator.SetInteger(weaponTypeHash, (int)type);
	}

	private void OnDropWeapon(Pickup droppedWeapon)
	{
		WeaponSocket socket = releasedSocket != null ? releasedSocket : currentSocket;
		if (socket == currentSocket)
		{
			currentSocket = null;
		}
		releasedSocket = null;
		if (socket != null)
		{
			socket.OnDropWeapon(droppedWeapon);
		}
	}

	private void OnStun()
	{
		animator.SetBool(stunnedHash, true);
		animator.Play(StunState);
	}

	private void OnStunEnd()
	{
		animator.SetBool(stunnedHash, false);
		animator.Play(LocomotionState);
	}

	private void OnGrab(Transform target)
	{
		if (!grabbing)
		{
			grabbing = true;
			grabbed = false;
			animator.Play(PickUpState);
		}
	}

	private void OnGrabEnd(Transform target)
	{
		grabbing = false;
	}

	private void OnKill()
	{
		Kill(0f);
	}

	public void UpdateMovement(Vector2 direction, float speed, int movementType)
	{
		animator.SetFloat(rightHash, direction.x);
		animator.SetFloat(forwardHash, direction.y);
		animator.SetFloat(speedHash, speed);
		animator.SetInteger(movementHash, movementType);
	}

	/// <summary>
	/// Stops animating and lets the limbs fall as a ragdoll, after delay seconds; weapon IK and
	/// looking end at once. Later calls do nothing.
	/// </summary>
	public void Kill(float delay)
	{
		if (dead)
		{
			return;
		}
		dead = true;
		LookAtIK.StopLooking();
		for (int i = 0; i < sockets.Length; i++)
		{
			sockets[i].OnKill();
		}
		if (delay > 0f)
		{
			Invoke("EnableRagdoll", delay);
		}
		else
		{
			EnableRagdoll();
		}
	}

	/// <summary>
	/// Kill at once, with every limb keeping the given velocity, as when falling off a ledge.
	/// </summary>
	public void KillDirectional(Vector3 velocity)
	{
		if (dead)
		{
			return;
		}
		Kill(0f);
		for (int i = 0; i < body.LimbRigidbodies.Count; i++)
		{
			body.LimbRigidbodies[i].velocity = velocity;
		}
	}

	private void EnableRagdoll()
	{
		animator.enabled = false;
		for (int i = 0; i < body.LimbRigidbodies.Count; i++)
		{
			body.LimbRigidbodies[i].isKinematic = false;
		}
	}

	/// <summary>
	/// Puts the animated aim point on position at once, as when a shot must not wait for the arm.
	/// </summary>
	public void ForceAimTarget(Vector3 position)
	{
		controller.AimTargetComponent.TargetPosition = position;
		controller.AimTargetComponent.transform.position = position;
	}

	public Transform GetMuzzleTransform()
	{
		GunEvneTiaWeapon gun = controller.weapon as GunEvneTiaWeapon;
		return gun != null ? gun.bulletSpawnPoint : RightHand;
	}

	public void SetNextStunAnim()
	{
		animator.SetInteger(stunAnimHash, UnityEngine.Random.Range(0, StunAnimCount));
	}

	public void SetNextPunchAnim()
	{
		animator.SetInteger(punchAnimHash, OverridePunchAnim >= 0 ? OverridePunchAnim : UnityEngine.Random.Range(0, PunchAnimCount));
	}

	public void SetNextMeleeWeaponAnimation()
	{
		animator.SetInteger(meleeWeaponAnimHash, UnityEngine.Random.Range(0, MeleeWeaponAnimCount));
	}

	/// <summary>
	/// Height of the player's head above the enemy's feet, so a punch can go high or low.
	/// </summary>
	public void CheckPlayerHeight()
	{
		animator.SetFloat(playerHeightHash, EvneTiaController.Player.position.y - controller.transform.position.y);
	}

	public void StopShooting()
	{
		animator.ResetTrigger(shootHash);
	}

	public void TurnLeft()
	{
		animator.SetBool(turnLeftHash, true);
	}

	public void TurnRight()
	{
		animator.SetBool(turnRightHash, true);
	}

	/// <summary>
	/// While in melee a gun's attack is a blow with it instead of a shot.
	/// </summary>
	public void EnterMelee()
	{
		inMelee = true;
		animator.SetBool(meleeHash, true);
	}

	public void ExitMelee()
	{
		inMelee = false;
		animator.SetBool(meleeHash, false);
	}
}
