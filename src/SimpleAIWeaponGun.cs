/*
 * Gun weapon that, once the inherited attack delay has run out, fires one bullet along
 * ShootDirection from BulletSpawnPoint, restarts the delay and sets ShootHappened. Calls made
 * before the delay runs out do nothing.
 */
using UnityEngine;

public class SimpleAIWeaponGun : SimpleAIWeapon {
	public GameObject bulletPrefab;

	public override void Attack() {
		if( IsWeaponReady() ) {
			SpawnBullet( ShootDirection );
			ResetAttackDelay();
			ShootHappened = true;
		}
	}

	/// <summary>
	/// Spawns the bullet.
	/// </summary>
	/// <param name="bulletVector">Direction which the bullet travels</param>
	protected void SpawnBullet( Vector3 bulletVector ) {
		// The rotation always comes from ShootDirection, so pellets given their own vector still
		// face the shared direction.
		Quaternion bulletRotation = Quaternion.LookRotation( ShootDirection );
		GameObject bullet = Instantiate( bulletPrefab, BulletSpawnPoint.position, bulletRotation ) as GameObject;
		if( bullet != null ) {
			bullet.name = "EnemyBullet";
			bullet.tag = "EnemyBullet";
			bullet.transform.SetParent( Folders.Bullets );
			bullet.GetComponent<Rigidbody>().AddForce( bulletVector * this.projectileSpeed, ForceMode.Impulse );
			bullet.GetComponent<Rigidbody>().velocity = bulletVector * this.projectileSpeed;
			// Tags the bullet with the firing weapon's GameObject.
			bullet.GetComponent<Bullet>().SetParentWeaponId( this.gameObject );
		}
	}
}
