/*
 * Shotgun that fires one near-forward pellet, scaled by 1.16 with slight random spread, then
 * pelletCount minus one wider-spread pellets, and restarts the delay.
 */
using System;
using UnityEngine;
public class SimpleAIWeaponShotgun : SimpleAIWeaponGun 
{
	public float pelletCount = 6f;

	public override void Attack() {
		if( IsWeaponReady() ) {
			Vector3 centerVector = transform.forward;
			Vector3 bulletVector = centerVector * 1.16f + UnityEngine.Random.insideUnitSphere / 35f;
			SpawnBullet( bulletVector );

			for( int i = 0; i < pelletCount - 1; i++ ) {
				Vector3 randomVector = centerVector + UnityEngine.Random.insideUnitSphere / 15f;
				SpawnBullet( randomVector );
			}
			ResetAttackDelay();
		}
	}

}
