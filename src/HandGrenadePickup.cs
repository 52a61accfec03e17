/*
 * Gives hand grenades their own GunPickup type with no added behavior.
 */
using UnityEngine;

public class HandGrenadePickup : GunPickup 
{
}
