/*
 * Turns hits on one enemy body part into outcomes on its EvneTiaBody. Bolt triggers, bullets,
 * melee-layer objects and thrown guns arrive through Unity physics callbacks, while takedowns,
 * explosions, melee, katana and jump attacks come in as public calls from other code.
 * OnCollisionEnter only stores a collision, and the next FixedUpdate passes it to HandleCollision,
 * so only the first collision since the last physics step is handled there. A bolt hit sets a
 * flag, and a later environment collision consumes it to pin the part in place with a FixedJoint.
 * Most paths end in Kill or Stun on the body, a mesh removal through BodyPartMeshCutter, and a
 * short ConstantForce push.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;

/// <summary>
/// Reacts to each kind of hit on one enemy body part by stunning, killing, shattering or cutting
/// the owning EvneTiaBody. All physics reactions here pair a ConstantForce with a timed Destroy so
/// the push lasts a fixed time.
/// </summary>
public class EvneTiaBodyPart : MonoBehaviour
{
	public GameObject KatanaSnap;
	public BodyPartMeshCutter BodyPartMeshCutter;
	/// <summary>
	/// Marks the head part: it makes the random roll for environment impacts while dying always
	/// pass, reports bullet kills as headshots and sends katana hits down the head-cut path.
	/// </summary>
	public bool isHead;
	/// <summary>
	/// Owning body, found in Awake; every reaction method dereferences it.
	/// </summary>
	private EvneTiaBody _body;
	private GameObject enemyGroundImpactParticlesPrefab;

	public bool ForceValid;
	public MaterialSwitchEffect MaterialSwitchEffect;
	[HideInInspector]
	public CustomEnemyHead CustomHead;

	/// <summary>
	/// Cached in Awake and used only by JumpedOnAttackReaction for its impulse.
	/// </summary>
	private Rigidbody partRigidbody;

	/// <summary>
	/// Set by a bolt hit; the next environment collision handled by HandleCollision clears it and
	/// pins the part where it landed.
	/// </summary>
	bool hitByBolt;

	/// <summary>
	/// First collision received since the last FixedUpdate; null means nothing is pending.
	/// </summary>
	private Collision collisionToBeHandled;

	/// <summary>
	/// When false, bullet, melee-layer, explosion and shatter-mode hits still kill and push the
	/// part but leave its mesh whole, so no debris forces are applied.
	/// </summary>
	public bool RemoveBodyPartOnBulletCollision = true;

	[HideInInspector]
	public bool AttachGlassBreaker = true;

	private void Awake()
	{
		partRigidbody = GetComponent<Rigidbody>();
		// Looks on this object first, then up the parent chain, so the component works both on the
		// body's root and on child bones.
		this._body = this.gameObject.GetComponent<EvneTiaBody>();
		if (this._body == null)
			_body = this.gameObject.GetComponentInParent<EvneTiaBody>();
	}

	/// <summary>
	/// Only objects carrying a Bolt react here. The bolt attaches itself to this part, the part is
	/// pushed along the bolt's flight and the body is killed, and hitByBolt waits for the next
	/// environment contact.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		Bolt bolt = other.gameObject.GetComponent<Bolt>();
		if (bolt != null)
		{
			// Only the bolt's direction counts. Any bolt speed gives the same push of 5000.
			Vector3 forceValue = bolt.GetVelocity().normalized * 5000f;
			bolt.AttachKatanaToBodyPart(this.gameObject);
			// An existing ConstantForce is reused, so repeated hits overwrite the force rather
			// than stacking components.
			ConstantForce constantForce = this.gameObject.GetComponent<ConstantForce>();
			if (constantForce == null)
			{
				constantForce = this.gameObject.AddComponent<ConstantForce>();
			}
			constantForce.force = forceValue;
			Destroy(constantForce, 1f);
			hitByBolt = true;
			_body.Kill(GetComponent<Collider>(), null);
			_body.ResetVelocities();
		}
	}

	private void FixedUpdate()
	{
		// Handles the stored collision in the physics step, then clears the slot so the next
		// OnCollisionEnter can fill it.
		if(collisionToBeHandled != null)
		{
			HandleCollision(collisionToBeHandled);
			collisionToBeHandled = null;
		}
	}

	private void OnCollisionEnter(Collision col)
	{
		// Later collisions before the next FixedUpdate are dropped for HandleCollision, though the
		// dying-body check below still sees each of them.
		if(collisionToBeHandled == null)
		{
			collisionToBeHandled = col;
		}

		// While dying, striking the environment removes the part. The head, and any other part on a
		// 20% roll, shatters with the crystal sound; torso and shins never shatter and come off
		// whole, as every part does when the roll fails.
		if (_body.beingKilled)
		{
			if (col.gameObject.layer == LayerMask.NameToLayer("Environment"))
			{
				if (UnityEngine.Random.value > 0.8f || isHead)
				{
					if (BodyPartMeshCutter.PartId != BodyMeshCutter.BodyPart.Torso &&
						BodyPartMeshCutter.PartId != BodyMeshCutter.BodyPart.LeftShin &&
						BodyPartMeshCutter.PartId != BodyMeshCutter.BodyPart.RightShin)
					{
						BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, false, 0f);
						AudioManager.Instance.PlaySound(AudioManager.AudioClipsGameObjects["Sounds/crystal_crush"], this.transform.position);
					}
					else
					{
						BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.None, true, false, 0f);
					}
				}
				else
				{
					BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.None, true, false, 0f);
				}
			}
		}
	}

	private void OnCollisionStay(Collision col)
	{

	}

	/// <summary>
	/// Sorts a collision by what struck the part: environment (pins a bolted part), a Bullet, an
	/// object on the MeleeWeapon layer, or a thrown GunPickup. In headshot-only mode every non-head
	/// part ignores all of them.
	/// </summary>
	public void HandleCollision(Collision col)
	{
		if (VRModifiers.Instance.HeadshotOnly && BodyPartMeshCutter.PartId != BodyMeshCutter.BodyPart.Head)
		{
			return;
		}

		// Death state before this hit. The impact particles further down appear only when the hit
		// lands on a body that was still alive.
		bool wasDead = this._body.controller.IsDead;
		if (col.collider == null)
		{
			return;
		}
		if (col.gameObject.layer == LayerMask.NameToLayer("Environment"))
		{
			// Environment contacts matter only after a bolt hit. Clearing the flag pins the part
			// once.
			if (!hitByBolt) return;
			hitByBolt = false;
			FixedJoint fixedJoint = this.gameObject.AddComponent<FixedJoint>();
			fixedJoint.autoConfigureConnectedAnchor = true;

			// If AddComponent yields null, connectedBody stays null and Unity anchors the joint to
			// the world, so the part is pinned either way.
			Rigidbody rb = col.gameObject.AddComponent<Rigidbody>();
			if (rb != null)
			{
				// Kinematic, so the environment object holds still and carries the part.
				rb.isKinematic = true;
			}
			fixedJoint.connectedBody = rb;
		}
		else
		{
			Bullet bullet = col.gameObject.GetComponent<Bullet>();
			if (bullet != null)
			{
				Vector3 velocity = bullet.GetPreservedVelocity();
				// Example: any shot gives the part a push of 650 along its direction, and debris
				// below get a hundredth of that, 6.5.
				Vector3 forceValue = velocity.normalized * 650f;
				// On an armored part the shot breaks this part's armor and stuns the body instead
				// of killing it.
				if (this.BodyPartMeshCutter.IsArmored)
				{
					this.BodyPartMeshCutter.Parent.BreakArmor(this.BodyPartMeshCutter.PartId);
					if (!this._body.controller.IsStunned())
					{
						this._body.Stun(col.gameObject.GetComponent<Rigidbody>().velocity.normalized);
					}
					// The particles face back along the bullet's reversed forward and follow the
					// part through CopyTransform.
					Quaternion quaternion = Quaternion.FromToRotation(Vector3.up, (bullet).transform.forward * -1f);
					GameObject hitParticle = StaticParticles.InstantiateParticles(bullet.enemyImpactParticlesPrefab, col.contacts[0].point, quaternion, transform);
					CopyTransform copyTransform = hitParticle.AddComponent<CopyTransform>();
					copyTransform.Parent = this.gameObject;
				}
				else
				{
					if (RemoveBodyPartOnBulletCollision)
					{
						// The third argument is true only for non-civilians.
						List<GameObject> debrisTransforms = this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, !this._body.controller.IsCivilian(), 0f);
						for (int i = 0; i < debrisTransforms.Count; i++)
						{
							GameObject debrisTransform = debrisTransforms[i];
							ConstantForce constantForceD = debrisTransform.GetComponent<ConstantForce>();
							if (constantForceD == null)
							{
								constantForceD = debrisTransform.AddComponent<ConstantForce>();
							}
							constantForceD.force = forceValue / 100;
							Destroy(constantForceD, 1f);
						}
					}
					ConstantForce constantForce = this.gameObject.GetComponent<ConstantForce>();
					if (constantForce == null)
					{
						constantForce = this.gameObject.AddComponent<ConstantForce>();
					}
					constantForce.force = forceValue;
					Destroy(constantForce, 1f);
					this._body.Kill(GetComponent<Collider>(), bullet);
					this._body.ResetVelocities();
					// Only head kills by bullet are reported to commentary as headshots.
					if(isHead)
					{
						CommentaryManager.RegisterAction(CommentedAction.headshot);
					}
				}
				// Skipped for civilians and for bodies already dead before this hit, so shooting a
				// corpse adds no impact particles.
				if (bullet.enemyImpactParticlesPrefab != null && !wasDead && !this._body.controller.IsCivilian())
				{
					Quaternion quaternion2 = Quaternion.FromToRotation(Vector3.up, (bullet).transform.forward * -1f);
					GameObject hitParticle2 = StaticParticles.InstantiateParticles(bullet.enemyImpactParticlesPrefab, col.contacts[0].point, quaternion2, transform);
					CopyTransform copyTransform2 = hitParticle2.AddComponent<CopyTransform>();
					copyTransform2.Parent = this.gameObject;
					// The particles follow the part for a quarter second and then stay where they
					// are.
					Destroy(copyTransform2, 0.25f);
				}
				// Every bullet that reaches this branch is destroyed, whether the part was armored
				// or not.
				bullet.DestroyBullet();
			}
			else
			{
				if (col.gameObject.layer == LayerMask.NameToLayer("MeleeWeapon"))
				{
					Rigidbody rb = col.gameObject.GetComponent<Rigidbody>();
					// Needs a Rigidbody moving faster than 0.5 and a living body; slower contacts
					// do nothing. Example: the part gets 1000 along the weapon's motion and debris
					// get 10.
					if (rb != null && rb.velocity.magnitude > 0.5f && !this._body.controller.IsDead){
						Vector3 forceValue = rb.velocity.normalized * 1000f;
						if (RemoveBodyPartOnBulletCollision)
						{
							List<GameObject> debrisTransforms = this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, !this._body.controller.IsCivilian(), 0f);
							for (int i = 0; i < debrisTransforms.Count; i++)
							{
								GameObject debrisTransform = debrisTransforms[i];

								ConstantForce constantForce = debrisTransform.GetComponent<ConstantForce>();
								if (constantForce == null)
								{
									constantForce = debrisTransform.AddComponent<ConstantForce>();
								}
								constantForce.force = forceValue / 100;
								Destroy(constantForce, 1f);
							}
						}
						ConstantForce constantForce2 = this.gameObject.GetComponent<ConstantForce>();
						if (constantForce2 == null)
						{
							constantForce2 = this.gameObject.AddComponent<ConstantForce>();
						}
						constantForce2.force = forceValue;
						Destroy(constantForce2, 1f);
						// bullet is null here because this branch is only reached when no
						// Bullet was found.
						this._body.Kill(GetComponent<Collider>(), bullet);
						this._body.ResetVelocities();
					}
				}

				GunPickup thrownGun = col.gameObject.GetComponent<GunPickup>();
				// A thrown gun counts only while it moves faster than 0.1 against a living body,
				// has stunsOnEnemyCollision set, and CanShatterWithEvneTiaBody accepts this body's
				// instance ID.
				if (thrownGun != null && thrownGun.GetComponent<Rigidbody>() != null && thrownGun.GetComponent<Rigidbody>().velocity.magnitude > 0.1f && !this._body.controller.IsDead && thrownGun.stunsOnEnemyCollision && thrownGun.CanShatterWithEvneTiaBody(_body.transform.GetInstanceID()))
				{
					thrownGun.SetJustThrownByPlayer(false);
					if (!this._body.controller.IsDead)
					{
						// Civilians and killer guns always go on. Other bodies already stunned
						// this frame lose no further stun hitpoint to this throw.
						if (_body.controller.IsCivilian() ||
							!_body.stunnedThisFrame ||
							thrownGun.isKiller)
						{
							// The hitpoint count is reduced on every pass, even for a killer gun,
							// because it is evaluated first. A result below zero kills, while zero
							// or more only stuns.
							if (_body.controller.ReduceAndGetStunHitpointCount() < 0 || thrownGun.isKiller)
							{
								_body.Kill(GetComponent<Collider>(), null);
								// An impulse of 100 along the relative collision velocity knocks
								// this part away.
								GetComponent<Rigidbody>().AddForceAtPosition(
									col.relativeVelocity.normalized * 100,
									transform.position,
									ForceMode.Impulse
								);
							}
							else if (!_body.stunnedThisFrame)
							{
								StaticParticles.InstantiateParticles(_body.stunImpactParticles, transform.position, transform.rotation);
								_body.Stun(thrownGun.oldVelocity);
							}
						}
					}
					// The gun shatters whether or not the body was hurt.
					if (thrownGun.shattersOnEnemyHit)
					{
						thrownGun.Shatter(false);
					}
					return;
				}
			}
		}
	}

	/// <summary>
	/// Kills once the stun hitpoint result is zero or below on an unarmored part, for example 1
	/// reduced to 0. Otherwise it only stuns. This threshold is &lt;= 0, while the thrown-gun path
	/// uses &lt; 0.
	/// </summary>
	public void TakeDownAttackReaction(Vector3 pushDirection)
	{
		if (_body.controller.ReduceAndGetStunHitpointCount() <= 0 && !this.BodyPartMeshCutter.IsArmored)
		{
			if (TutorialManager.CURRENT != null)
			{
				TutorialManager.CURRENT.SetPlayerKnowledge("takedown", value: true);
			}
			_body.Kill();
			Debug.DrawRay(_body.head.transform.position, pushDirection.normalized * 1f, Color.magenta, 10);
			GameObject objectToMove = this.gameObject;
			// The head has a 50% chance to shatter off, shins and forearms 25%, and every other
			// part none, since Range below never falls under 0. For shins and forearms, the push
			// goes to the first rigidbody of the thigh or upper arm rather than the struck
			// segment.
			float chanceToDetach = 0;
			switch(BodyPartMeshCutter.PartId)
			{
				case BodyMeshCutter.BodyPart.Head:
					chanceToDetach = 0.5f;
					break;
				case BodyMeshCutter.BodyPart.LeftShin:
					objectToMove = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.LeftThigh).RigidBodies[0].gameObject;
					chanceToDetach = 0.25f;
					break;
				case BodyMeshCutter.BodyPart.RightShin:
					objectToMove = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.RightThigh).RigidBodies[0].gameObject;
					chanceToDetach = 0.25f;
					break;
				case BodyMeshCutter.BodyPart.LeftForearm:
					objectToMove = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.LeftUpperArm).RigidBodies[0].gameObject;
					chanceToDetach = 0.25f;
					break;
				case BodyMeshCutter.BodyPart.RightForearm:
					objectToMove = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.RightUpperArm).RigidBodies[0].gameObject;
					chanceToDetach = 0.25f;
					break;
			}

			if (UnityEngine.Random.Range(0f, 1f) < chanceToDetach)
			{
				this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true);
			}

			ConstantForce constantForce = objectToMove.GetComponent<ConstantForce>();
			if (constantForce == null)
			{
				constantForce = objectToMove.AddComponent<ConstantForce>();
			}
			// Mostly along the push direction with small random sideways and vertical jitter,
			// 2500 for a tenth of a second.
			Vector3 finalDirection = new Vector3(UnityEngine.Random.Range(-0.15f, 0.15f), UnityEngine.Random.Range(-0.25f, 0.25f), 1);
			finalDirection.Normalize();
			// LookRotation turns the local jitter vector, whose z is forward, into world space
			// around the push direction.
			constantForce.force = Quaternion.LookRotation(pushDirection) * finalDirection * 2500;
			Destroy(constantForce, 0.1f);
			
			// Uses the parent cutter's particle prefab, parented to this part and following it.
			GameObject hitParticle = StaticParticles.InstantiateParticles(
				this.BodyPartMeshCutter.Parent.Particles,
				transform.position,
				transform.rotation,
				transform
			);
			CopyTransform copyTransform = hitParticle.AddComponent<CopyTransform>();
			copyTransform.Parent = this.gameObject;
		}
		else
		{
			// The tutorial records the takedown whether the body is killed or only stunned.
			if (TutorialManager.CURRENT != null)
			{
				TutorialManager.CURRENT.SetPlayerKnowledge("takedown", value: true);
			}
			// Particles appear only if the body was not already stunned this frame, but Stun is
			// still called every time.
			if(!_body.stunnedThisFrame)
			{
				StaticParticles.InstantiateParticles(_body.stunImpactParticles, transform.position, transform.rotation);
			}
			_body.Stun(pushDirection);
		}
	}

	/// <summary>
	/// Only the blast's direction matters: the part gets 50 and the debris 0.5, each for one
	/// second. The body is killed regardless of armor.
	/// </summary>
	public void ExploadReaction(Vector3 forceValue)
	{
		forceValue = forceValue.normalized * 50;
		
		if(RemoveBodyPartOnBulletCollision)
		{
			List<GameObject> debrisTransforms = this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, !this._body.controller.IsCivilian(), 0f);
			for (int i = 0; i < debrisTransforms.Count; i++)
			{
				GameObject debrisTransform = debrisTransforms[i];

				ConstantForce constantForce = debrisTransform.GetComponent<ConstantForce>();
				if (constantForce == null)
				{
					constantForce = debrisTransform.AddComponent<ConstantForce>();
				}
				constantForce.force = forceValue / 100;
				Destroy(constantForce, 1f);
			}
		}
		ConstantForce constantForce2 = this.gameObject.GetComponent<ConstantForce>();
		if (constantForce2 == null)
		{
			constantForce2 = this.gameObject.AddComponent<ConstantForce>();
		}
		constantForce2.force = forceValue;
		Destroy(constantForce2, 1f);
		this._body.Kill();
		this._body.ResetVelocities();
	}


	/// <summary>
	/// Dispatches by damage mode. Civilians are never merely stunned, because a Stun request
	/// becomes Kill for them. Under Kill or Shatter, armored parts lose only their armor and are
	/// stunned if they are not already.
	/// </summary>
	public void MeleeeAttackReaction(ShardsChunk.DamageMode damageMode, Vector3 pushDirection)
	{
		if (VRModifiers.Instance.HeadshotOnly && BodyPartMeshCutter.PartId != BodyMeshCutter.BodyPart.Head)
		{
			return;
		}

		if (this._body.controller.IsCivilian() && damageMode == ShardsChunk.DamageMode.Stun)
		{
			damageMode = ShardsChunk.DamageMode.Kill;
		}
		switch (damageMode)
		{
			case ShardsChunk.DamageMode.Kill:
				if (this.BodyPartMeshCutter.IsArmored)
				{
					this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.BreakArmor);
					if (!this._body.controller.IsStunned())
					{
						this._body.Stun(pushDirection);
						StaticParticles.InstantiateParticles(_body.stunImpactParticles, transform.position, transform.rotation);
					}
				}
				else
				{
					this._body.Kill();
					ConstantForce constantForce = this._body.head.gameObject.GetComponent<ConstantForce>();
					if (constantForce == null)
					{
						constantForce = this._body.head.gameObject.AddComponent<ConstantForce>();
					}
					// The push direction is bent downward. Example: (1,0,0) becomes (1,-1,0),
					// normalized to about (0.71,-0.71,0), times 2500, applied for half a second.
					constantForce.force = (pushDirection.normalized + Vector3.down).normalized * 2500;
					Destroy(constantForce, 0.5f);
				}
				break;
			case ShardsChunk.DamageMode.Stun:
				if(!_body.stunnedThisFrame)
				{
					StaticParticles.InstantiateParticles(_body.stunImpactParticles, transform.position, transform.rotation);
				}
				this._body.Stun(pushDirection);
				break;
			case ShardsChunk.DamageMode.Shatter:
				if (this.BodyPartMeshCutter.IsArmored)
				{
					this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.BreakArmor);
					if (!this._body.controller.IsStunned())
					{
						this._body.Stun(pushDirection);
						StaticParticles.InstantiateParticles(_body.stunImpactParticles, transform.position, transform.rotation);
					}
				}
				else
				{
					// Not normalized, so a longer pushDirection pushes harder. With a unit
					// direction the part gets 150 and debris get 6.
					Vector3 forceValue = pushDirection * 150;
					if (RemoveBodyPartOnBulletCollision)
					{
						List<GameObject> debrisTransforms = new List<GameObject>();
						// Only the head is removed in this mode. For other parts the list stays
						// empty, no debris forces apply and the part stays attached.
						if (this.BodyPartMeshCutter.PartId == BodyMeshCutter.BodyPart.Head)
						{
							debrisTransforms = this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, !this._body.controller.IsCivilian());
						}
						for (int i = 0; i < debrisTransforms.Count; i++)
						{
							GameObject debrisTransform = debrisTransforms[i];

							ConstantForce constantForceD = debrisTransform.GetComponent<ConstantForce>();
							if (constantForceD == null)
							{
								constantForceD = debrisTransform.AddComponent<ConstantForce>();
							}
							constantForceD.force = forceValue / 25;
							Destroy(constantForceD, 1f);
						}
					}
					StaticParticles.InstantiateParticles(_body.stunImpactParticles, transform.position, transform.rotation);
					ConstantForce constantForce = this.gameObject.GetComponent<ConstantForce>();
					if (constantForce == null)
					{
						constantForce = this.gameObject.AddComponent<ConstantForce>();
					}
					constantForce.force = forceValue;
					Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();
					if(rb != null)
					{
						// Drag 5 damps the pushed part and stays on the rigidbody after the force
						// is removed.
						rb.drag = 5f;
					}
					Destroy(constantForce, 1f);
					this._body.Kill(GetComponent<Collider>(), null);
					this._body.ResetVelocities();
				}
				break;
			case ShardsChunk.DamageMode.Cut:
				KatanaAttackReaction(pushDirection);
				break;
		}
	}

	/// <summary>
	/// A head hit cuts off the head and spins it. Any other hit cuts at the hips whatever part was
	/// struck, sets the torso's HDR animation phase and, while the head is still attached, throws
	/// it with 1000 for a tenth of a second. Both paths end in Kill, and this method has no
	/// headshot-only check of its own.
	/// </summary>
	public void KatanaAttackReaction(Vector3 pushDirection)
	{

		if (isHead)
		{
			this.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Cut, true, !this._body.controller.IsCivilian());
			Rigidbody headRigidbody = this.gameObject.GetComponent<Rigidbody>();
			// Random torque of up to 50, since insideUnitSphere stays within length 1, plus an
			// impulse of 10 along the push.
			headRigidbody.AddTorque(UnityEngine.Random.insideUnitSphere * 50f);
			headRigidbody.AddForce(pushDirection * 10f, ForceMode.Impulse);
		}
		else
		{
			BodyPartMeshCutter part = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.Hips);
			if (part != null)
				this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.Hips).RemoveBodyPart(BodyPartMeshCutter.CutMode.Cut, true, !this._body.controller.IsCivilian());

			part = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.Torso);
			if (part != null)
				part.SetHDRAnimPhase();
			part = this.BodyPartMeshCutter.Parent.GetBodyPart(BodyMeshCutter.BodyPart.Head);
			if (part != null && !part.IsCutOff())
			{
				ConstantForce constantForce = this._body.head.gameObject.GetComponent<ConstantForce>();
				if (constantForce == null)
				{
					constantForce = this._body.head.gameObject.AddComponent<ConstantForce>();
				}
				constantForce.force = pushDirection.normalized * 1000;
				Destroy(constantForce, 0.1f);
			}

		}

		this._body.Kill();
	}

	/// <summary>
	/// Kills without a collider, passing the optional bullet through, then gives this part an
	/// impulse of 100 along the push at its own position.
	/// </summary>
	public void JumpedOnAttackReaction(Vector3 pushDirection, Bullet bullet = null)
	{
		if (VRModifiers.Instance.HeadshotOnly && BodyPartMeshCutter.PartId != BodyMeshCutter.BodyPart.Head)
		{
			return;
		}

		this._body.Kill(null, bullet);
		partRigidbody.AddForceAtPosition(pushDirection.normalized * 100, transform.position, ForceMode.Impulse);
	}

	public void ExplodeParent()
	{
		_body.Explode(true);
	}

	public EvneTiaBody GetBody()
	{
		return _body;
	}
}
