/*
 * Test spawner that, after activationDelay, shoots every fireDelay seconds while ammo is not zero.
 * Each shot aims at target, or along its own forward axis if there is none, with a random offset
 * of length randomAmount. Shots go through the base weapon's SpawnBullet and ResetAttackDelay.
 */
using UnityEngine;

public class TestBulletSpawner : GunEvneTiaWeapon {

	public float fireDelay = 0.2f;

	public float bulletForce = 1.05f;
	public float randomAmount = 0.1f;
	public float destroyDelay = 3f;

	/// <summary>
	/// Negative values never reach 0 by decrementing, so the spawner does not run out.
	/// </summary>
	public int ammo = -1;

	Transform muzzle;

	protected Transform bulletFolder;

	public GameObject target;

	[SerializeField]
	protected AudioClip SFXAttack;

	public float activationDelay;
	private float lastShotTime;

	public void Awake()
	{
		muzzle = this.transform;
		bulletFolder = GameObject.Find("Bullets").transform;

		// Placing the last shot in the future delays the first shot by activationDelay plus
		// fireDelay.
		lastShotTime = Time.time + activationDelay;

		Initialize();
	}

	public void Update()
	{
		if(Time.time - lastShotTime > fireDelay && ammo!=0)
		{
			lastShotTime = Time.time;

			ammo--;

			Vector3 offset;

			offset = UnityEngine.Random.insideUnitSphere;
			// Normalising fixes the offset's length at randomAmount, whatever the random point
			// was.
			offset = offset.normalized * randomAmount;

			Vector3 dir;
			if(target!=null)
			{
				Vector3 targetPos = target.transform.position + offset;
				dir = (targetPos - gameObject.transform.position).normalized;
			}else
				dir = (transform.forward+offset).normalized;

			Quaternion rotation = Quaternion.LookRotation(dir);
			// The spawn position is one unit from this object along the aim direction.
			SpawnBullet(transform.position + dir);

			ResetAttackDelay();
		}
	}

	void LateUpdate()
	{
		// Runs the base class's deferred spawn step after every Update of the frame.
		UpdateDeferredBulletSpawn();
	}
}
