using UnityEngine;

/// <summary>
/// Base enemy weapon; CurrentAttackDelay counts down in Update, and subclasses fire only after it
/// drops below zero.
/// </summary>
public class SimpleAIWeapon : MonoBehaviour {

	public SimpleAIEnemy owner;

	public float CurrentAttackDelay;
	public float AttackDelay;

	public GameObject pickupPrefab;
	public Transform handle;

	[ShowInDebug]
	public Vector3 ShootDirection;
	[ShowInDebug]
	public Transform BulletSpawnPoint;
	[ShowInDebug]
	public bool ShootHappened;

	public float PositionOffsetY;

	public float projectileSpeed = 28f;

	// Use this for initialization
	void Start() {
		handle = transform.FindChild( "Handle" );
		BulletSpawnPoint = transform.FindChild( "BulletSpawnPoint" );
		ResetAttackDelay();
	}

	// Update is called once per frame
	void Update() {
		// Keeps counting below zero while idle; readiness checks only the sign.
		CurrentAttackDelay -= Time.deltaTime;
	}


	#region Weapon Specific

	/// <summary>
	/// The weapon attack method defines the actions of this weapon when it attacks
	/// </summary>
	public virtual void Attack() {
		ResetAttackDelay();
	}

	/// <summary>
	/// Checks whether the weapon is ready i.e. has delayed attack enough to be attacked
	/// </summary>
	protected bool IsWeaponReady() {
		// Strictly below zero, so the full delay must have passed since the last reset.
		return CurrentAttackDelay < 0;
	}

	/// <summary>
	/// Drop method to be called when weapon needs to drop. Drops a prefab which can be picked up by the player
	/// </summary>
	public virtual void Drop() {
		if( pickupPrefab != null ) {
			GameObject weaponPickup = Instantiate( pickupPrefab, transform.position, transform.rotation ) as GameObject;
			weaponPickup.transform.SetParent( Folders.Pickups );
		}
	}

	/// <summary>
	/// Resets the attack delay to a random number
	/// </summary>
	protected void ResetAttackDelay() {
		// Adds up to a tenth of AttackDelay as jitter, e.g. AttackDelay 2 gives 2 to 2.2 seconds,
		// so weapons with equal delays fall out of step.
		CurrentAttackDelay = AttackDelay + Random.Range( 0.0f, AttackDelay / 10f );
	}
	#endregion
}
