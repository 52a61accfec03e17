/*
 * Drives an enemy's body from the state of a separate mind object, which holds the SimpleAIEnemy
 * and the NavMeshAgent. At start the controller moves itself onto the child named Body. Each frame
 * it then feeds locomotion values to the Animator, attaches the enemy's weapon to the right hand,
 * and triggers shoot animations. It also reads the mind's state to switch hand IK, ragdoll and
 * layers on death or stun. LateUpdate keeps the body at the agent's position, turned toward its
 * focus or its direction of travel. A body without an Animator runs in capsule mode, which skips
 * animation and destroys the enemy on death.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.AI;
using DG.Tweening;

public class SimpleAIAnimationController : MonoBehaviour
{
    [ShowInDebug]
    public GameObject mind;
    [ShowInDebug]
    public GameObject rightHand;
    GameObject gun;
    GameObject handle;
    SimpleAIEnemy ai;
    Animator animator;
    NavMeshAgent agent;
    [ShowInDebug]
    public Transform virtualHand;
    float rootCurrentY;
    Tweener lookAtTweener;
    Tweener lookAtTweenerBack;
    float weaponOffsetLast = 0;
    Vector3 smoothAgentVelocity;
    SimpleAIBulletAbsorber bulletAbsorber;
	[ShowInDebug]
	private bool GunfightMode;
	[ShowInDebug]
	public Transform lookAt;
	[ShowInDebug]
	public float lookAtWeight = 0;
	bool movedToBody = false;
	/// <summary>
	/// Set when the body has no Animator; most Animator work below is skipped while it is set.
	/// </summary>
	bool capsuleMode = false;
	/// <summary>
	/// Stun state from the previous frame, so ragdoll and recovery react to changes instead of
	/// repeating every frame.
	/// </summary>
	bool wasStunned;
	/// <summary>
	/// Tracks only the debug T toggle, not ragdolls caused by death or stun.
	/// </summary>
	private bool ragdollEnabled;

	void Awake()
    {
	}
	void Start()
	{
		// On the object that holds the Body child, this adds a new controller to Body, passing
		// this one in. It marks that controller so its Start takes the second path, then removes
		// itself at once so no Update runs here.
		if (!movedToBody) {
			SimpleAIAnimationController newMe = base.transform.FindChild ("Body").gameObject.AddComponent<SimpleAIAnimationController> (this);
			newMe.movedToBody = true;
			DestroyImmediate (this);
			return;
		}
		// mind must be set before Start, because both the enemy logic and the NavMeshAgent are
		// read from it.
		ai = mind.GetComponent<SimpleAIEnemy> ();
		animator = GetComponent<Animator> ();
		if (animator == null) {
			capsuleMode = true;
		}
		agent = mind.GetComponent<NavMeshAgent> ();
	}

    // Update is called once per frame
    void Update()
    {
        // Order matters: FindWeaponParts must attach the gun before UpdateWeapon reads it.
        // ScrapInfoFromMind runs after both, so death or stun settles GunfightMode for this frame.
        UpdateAnimator();

        FindWeaponParts();
        UpdateWeapon();

        ScrapInfoFromMind();
        DebugStuff();
    }
    void OnAnimatorIK(int layerIndex)
	{
		// Hand IK weight 0.2 pulls the hand only partly toward virtualHand. The look-at call gives
		// the body 0.4 and the head 0.6 of the overall look weight.
		if(capsuleMode || ai.IsStunned() || ai.IsDead) return;
		if (handle != null && GunfightMode)
		{
			animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0.2f);
			animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0.2f);
			animator.SetIKPosition(AvatarIKGoal.RightHand, virtualHand.transform.position);
			animator.SetIKRotation(AvatarIKGoal.RightHand, virtualHand.transform.rotation);
		}
		if (lookAt != null) 
		{
			animator.SetLookAtPosition (lookAt.position);
			animator.SetLookAtWeight (lookAtWeight, 0.4f, 0.6f);
		}
	}
	public void LookAtThing(Transform position, float time)
	{
		lookAt = position;
		if (lookAtTweener != null) {
			lookAtTweener.Kill ();
		}
		if (lookAtTweenerBack != null) {
			lookAtTweenerBack.Kill ();
		}
		// Killing the old tweens keeps two sets from fighting over lookAtWeight. Example with time
		// 2: the weight eases to 0.6 from 0 to 1 s, holds until 2 s, then eases to 0 by 3 s.
		// lookAt itself is left set.
		lookAtTweener = DOTween.To (() => {
			return lookAtWeight;
		}, x => lookAtWeight = x, 0.6f, time / 2).SetEase (Ease.OutBack);

		lookAtTweenerBack = DOTween.To (() => {
			return lookAtWeight;
		}, x => lookAtWeight = x, 0.0f, time / 2).SetEase (Ease.OutBack ).SetDelay( time);
	}
    void UpdateWeapon()
    {
		if (gun == null) return;
		gun.GetComponent<SimpleAIWeapon>().ShootDirection = virtualHand.forward;
		// ShootHappened is cleared after triggering, so each shot plays once; in capsule mode the
		// flag is left set.
		if (gun.GetComponent<SimpleAIWeapon>().ShootHappened && !capsuleMode) {
			animator.SetTrigger ("Shoot");
			animator.SetLayerWeight (1, 1.0f);
			gun.GetComponent<SimpleAIWeapon> ().ShootHappened = false;

		}
    }

    private void UpdateAnimator()
    {
		if (capsuleMode) return;
        Vector3 forward = ai.GetComponent<NavMeshAgent>().velocity;
        forward.y = 0;
        forward.Normalize();

        Vector3 body = transform.forward;
        body.y = 0;
        body.Normalize();

        // Exponential smoothing: each frame keeps 90% of the old value and adds 10% of the current
        // direction. After 10 steady frames from zero it reaches about 65% of that direction.
        smoothAgentVelocity *= 0.9f;
        smoothAgentVelocity += forward * 0.1f;

        Debug.DrawRay(transform.position, body * 10.0f, Color.cyan);
        Debug.DrawRay(transform.position, smoothAgentVelocity * 10.0f, Color.yellow);
        // Vector3.Angle gives 0 to 180 degrees between travel and facing. The sign of the cross
        // product's y, taken with the smoothed velocity, marks the side, so the result runs from
        // -180 to 180.
        float angle = Vector3.Angle(forward, body) *(Mathf.Sign((Vector3.Cross(smoothAgentVelocity, body).y)));

        animator.SetFloat("AimMoveAngle", angle);
        animator.SetFloat("Speed", ai.GetComponent<NavMeshAgent>().velocity.magnitude);


    }

    private void FindWeaponParts()
    {
		// Civilians never get a gun, so gun stays null and UpdateWeapon returns early.
		if (ai.EnemyTypeSelector == SimpleAIEnemyTypeSelection.Civilian) {
			return;
		}
		if (gun == null)
		{
			// Runs once per gun: the weapon is reparented to the right hand with zero local
			// position, and in capsule mode it is turned 90 degrees on X.
			gun = ai.weapon.gameObject;
			gun.transform.parent = rightHand.transform;
			Vector3 vec = new Vector3(0.0f, 0.0f, 0.0f);
			Quaternion quat = new Quaternion();
	        gun.transform.localPosition = vec;
	        gun.transform.localRotation = quat;
			if (capsuleMode) {
				gun.transform.localRotation = Quaternion.Euler (90, 0, 0);
			}
		}
		if (handle == null && gun.transform.FindChild("Handle") != null)
		{
			handle = gun.transform.FindChild("Handle").gameObject;
		}

        
    }

    private void UpdateBodyRotation()
    {
        this.transform.position = agent.transform.position;
        Vector3 lookAheadTarget;
        if (ai.CanSeeCurrentActionFocus())
        {
            lookAheadTarget = ai.ActionFocus.position;
        }
        else
        {
            lookAheadTarget = this.transform.position + agent.velocity;
        }
        // Flattening the target to the body's own height lets LookAt turn the body only around the
        // vertical axis.
        lookAheadTarget.y = this.transform.position.y;
		this.transform.LookAt(lookAheadTarget);
    }

    void LateUpdate()
    {
        UpdateBodyRotation();
    }
	private void ScrapInfoFromMind()
	{
		// Gunfight mode, which enables the hand IK, is on only for an aware gunman.
		if (ai.BehaviourType == SimpleAIBehaviourType.Gunman && ai.AlertLevel == SimpleAIAlertLevel.Aware)
		{
			GunfightMode = true;
		}
		else
		{
			GunfightMode = false;
		}

		// This branch runs every frame while dead. AddBulletImpact clears its data after use, so
		// the ragdoll is pushed once, and the return skips the stun handling.
		if (ai.IsDead && !capsuleMode) {
			GetComponent<Biped>().EnableRagdoll();
			GunfightMode = false;
			GetComponent<Biped>().animator.enabled = false;
			AddBulletImpact ();
			return;
		}
		else if (ai.IsDead && capsuleMode)
		{
			// Capsule bodies have no ragdoll, so the parent object is destroyed instead.
			DestroyImmediate (transform.parent.gameObject);
		}
		// On the first stunned frame the body goes ragdoll, the agent stops, and the enemy's parts
		// move to the DeadEnemies layer.
		if (ai.IsStunned() && !wasStunned && !capsuleMode) {
			GetComponent<Biped> ().EnableRagdoll ();
			GunfightMode = false;
			GetComponent<Biped> ().animator.enabled = false;
			AddStunImpact ();
			agent.enabled = false;
			ChangeLayerToDead ();
		}
		else if (ai.GetStunProgress() < 0.7f && wasStunned && !capsuleMode 
			&& !GetComponent<Biped>().animator.enabled) {
			// Recovery needs the previous frame stunned, stun progress under 0.7 and the animator
			// still off, so it happens once per stun.
			GetComponent<Biped>().GetUp (1.0f);
			GetComponent<Biped> ().animator.enabled = true;
			agent.enabled = true;
			ChangeLayerToAlive ();
		}
		wasStunned = ai.IsStunned ();
	}
	private void AddBulletImpact()
	{
		var impactInfo = (GetComponent<SimpleAIBulletAbsorber> ().bulletImpactInfo);
		if(impactInfo == null) return;
		// Direction comes from the bullet's relative velocity and strength only from punching
		// power: power 0.5 gives an impulse of 1000.
		Vector3 kickPower = impactInfo.relativeVelocity.normalized* impactInfo.punchingPower*2000f;
		impactInfo.ragdollSource.target.GetComponent<Rigidbody>().AddForceAtPosition (kickPower, impactInfo.kickPoint, ForceMode.Impulse);
		Debug.Log("kickpower: "+kickPower.magnitude);
		GetComponent<SimpleAIBulletAbsorber> ().bulletImpactInfo = null;
	}
	private void AddStunImpact()
	{
		animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
		animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);
		var impactInfo = (GetComponent<SimpleAIBulletAbsorber> ().stunImpactInfo );
		if(impactInfo == null) return;
		// Unlike the bullet case, the velocity is not normalized, so speed counts too: speed 10
		// and power 1 give 40.
		Vector3 kickPower = impactInfo.relativeVelocity*impactInfo.punchingPower*4f;
		impactInfo.ragdollSource.target.GetComponent<Rigidbody>().AddForceAtPosition (kickPower, impactInfo.kickPoint, ForceMode.Impulse);
		GetComponent<SimpleAIBulletAbsorber> ().stunImpactInfo = null;

	}
	private void DebugStuff()
	{
		if (Input.GetKeyDown (KeyCode.T)) {
			if (ragdollEnabled) {
				GetComponent<Biped> ().DisableRagdoll ();
				GunfightMode = true;
				GetComponent<Biped> ().animator.enabled = true;
			}
			else
			{
				GetComponent<Biped> ().EnableRagdoll();
				GunfightMode = false;
				GetComponent<Biped> ().animator.enabled = false;
			}
			ragdollEnabled = !ragdollEnabled;
		}
	}
	private void ChangeLayerToDead()
	{
		// Only objects on the Enemies layer are moved, so parts on other layers keep theirs;
		// ChangeLayerToAlive maps DeadEnemies back to Enemies.
		var transforms = transform.parent.GetComponentsInChildren<Transform>();
		foreach (Transform tr in transforms) {
			if (tr.gameObject.layer == LayerMask.NameToLayer ("Enemies")) {
				tr.gameObject.layer = LayerMask.NameToLayer ("DeadEnemies");
			}
		}
	}
	private void ChangeLayerToAlive()
	{
		var transforms = transform.parent.GetComponentsInChildren<Transform>();
		foreach (Transform tr in transforms) {
			if (tr.gameObject.layer == LayerMask.NameToLayer ("DeadEnemies")) {
				tr.gameObject.layer = LayerMask.NameToLayer ("Enemies");
			}
		}
	}
}
