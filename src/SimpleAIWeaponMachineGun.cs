/*
 * Enemy machine gun that reuses the gun's single-bullet attack unchanged.
 */
using UnityEngine;

public class SimpleAIWeaponMachineGun : SimpleAIWeaponGun {
}
