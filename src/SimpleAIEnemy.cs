using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Mind of the prototype enemy, on the Mind object with its NavMeshAgent. It becomes aware once it
/// sees its focus (the player unless set); a gunman then walks up to it and fires its weapon while
/// the focus is in sight. The body scripts read its state and play it out.
/// </summary>
public class SimpleAIEnemy : MonoBehaviour {
	public SimpleAIEnemyTypeSelection EnemyTypeSelector = SimpleAIEnemyTypeSelection.Enemy;
	public SimpleAIBehaviourType BehaviourType = SimpleAIBehaviourType.Gunman;
	public SimpleAIAlertLevel AlertLevel = SimpleAIAlertLevel.Unaware;

	public SimpleAIWeapon weapon;

	public Transform ActionFocus;

	public float SightDistance = 30f;
	/// <summary>
	/// A gunman stops walking once the focus is in sight and nearer than this.
	/// </summary>
	public float ShootingDistance = 6f;
	public float StunTime = 3f;

	[HideInInspector]
	public bool IsDead;

	NavMeshAgent agent;
	float stunTimer;
	bool hasWeapon;

	void Start() {
		agent = GetComponent<NavMeshAgent>();
		if( ActionFocus == null ) {
			ActionFocus = GameObject.FindWithTag( "Player" ).transform;
		}
		hasWeapon = weapon != null;
		if( hasWeapon ) {
			weapon.owner = this;
		}
	}

	void Update() {
		if( IsDead ) {
			return;
		}
		if( stunTimer > 0f ) {
			stunTimer -= Time.deltaTime;
			return;
		}
		bool canSee = CanSeeCurrentActionFocus();
		if( canSee ) {
			AlertLevel = SimpleAIAlertLevel.Aware;
		}
		if( AlertLevel != SimpleAIAlertLevel.Aware || BehaviourType != SimpleAIBehaviourType.Gunman ) {
			return;
		}
		if( canSee && Vector3.Distance( transform.position, ActionFocus.position ) < ShootingDistance ) {
			agent.ResetPath();
		} else {
			agent.SetDestination( ActionFocus.position );
		}
		// The weapon keeps its own delay between shots; the body sets where it points.
		if( canSee && hasWeapon ) {
			weapon.Attack();
		}
	}

	/// <summary>
	/// Line of sight from head height, 1.6 m, blocked only by the Environment layer.
	/// </summary>
	public bool CanSeeCurrentActionFocus() {
		Vector3 eye = transform.position + Vector3.up * 1.6f;
		Vector3 toFocus = ActionFocus.position - eye;
		return toFocus.magnitude < SightDistance && !Physics.Raycast( eye, toFocus.normalized, toFocus.magnitude, LayerMask.GetMask( "Environment" ) );
	}

	public void Kill() {
		IsDead = true;
		agent.enabled = false;
	}

	/// <summary>
	/// Leaves a pickup where the weapon is and hides the held one; it never shoots again.
	/// </summary>
	public void DropWeapon() {
		if( !hasWeapon ) {
			return;
		}
		hasWeapon = false;
		weapon.Drop();
		weapon.gameObject.SetActive( false );
	}

	/// <summary>
	/// The body takes the push itself through its ragdoll; the mind stops for StunTime and is aware
	/// afterwards.
	/// </summary>
	public void Stun( Vector3 direction ) {
		if( IsDead ) {
			return;
		}
		stunTimer = StunTime;
		AlertLevel = SimpleAIAlertLevel.Aware;
		agent.ResetPath();
	}

	public bool IsStunned() {
		return stunTimer > 0f;
	}

	/// <summary>
	/// The part of the stun still to come: 1 when it starts, 0 once it is over.
	/// </summary>
	public float GetStunProgress() {
		return StunTime > 0f ? stunTimer / StunTime : 0f;
	}
}
