/*
 * In endless mode, limits how many dropped weapons lie in the scene. Each frame it first prunes
 * its list of tracked drops, then attaches OnDropWeapon to the pickups under Folders.Pickups and,
 * once each, to every enemy controller. Each drop adds the pickup to the list, prunes again, and
 * if the count then exceeds maxDroppedWeapons, drops the oldest entry from the list. That entry is
 * shattered first unless the player picked it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;

public class EndlessControlSystem : GameSystem {

	public List<GunPickup> currentlyDroppedWeaponsList = new List<GunPickup>();
	private HashSet<int> enemyOnDropMarked = new HashSet<int>();

	public bool endlessMode = false;

	public int maxDroppedWeapons = 5;
	
	private int droppedWeaponsCount;

	public override void OnGameInitialize(VrPlayerAvatar avatar, PlatformSettings currentPlatformSettings)
	{
		// Endless mode is detected either by an EndlessVRFlowControl in the scene or by the active
		// scene name containing "Endless".
		endlessMode = FindObjectOfType<EndlessVRFlowControl>() != null || SceneManager.GetActiveScene().name.Contains("Endless");

	}

	void Update()
	{
		if(endlessMode)
		{
			var allWeaponPickups = Folders.Pickups.GetComponentsInChildren<GunPickup>();

			UpdateDroppedWeapons(currentlyDroppedWeaponsList);
			UpdateWeaponDropEvents(allWeaponPickups);
		}
	}

	void UpdateWeaponDropEvents(GunPickup[] allWeaponPickups)
	{
		for(int i = 0; i < allWeaponPickups.Length; i++)
		{
			// Melee pickups get the handler assigned every frame; gun pickups only while their
			// onDrop is still unset.
			if (allWeaponPickups[i].Melee != null || (allWeaponPickups[i].Gun != null && allWeaponPickups[i].onDrop == null))
				allWeaponPickups[i].onDrop = OnDropWeapon;
		}

		for(int i = 0; i < EvneTiaManager.CURRENT.controllers.Count; i++)
		{
			// The set of instance IDs makes the += run once per controller; without it the handler
			// would be added again every frame and fire many times per drop.
			if(!enemyOnDropMarked.Contains(EvneTiaManager.CURRENT.controllers[i].GetInstanceID()))
			{
				EvneTiaManager.CURRENT.controllers[i].OnDropWeapon += OnDropWeapon;
				enemyOnDropMarked.Add(EvneTiaManager.CURRENT.controllers[i].GetInstanceID());
			}
		}
	}

	void OnDropWeapon(Pickup pickup)
	{
		// The cast throws InvalidCastException if the dropped pickup is not a GunPickup.
		currentlyDroppedWeaponsList.Add((GunPickup)pickup);

		// Pruning before the count check keeps weapons already picked up or destroyed from
		// counting toward the cap.
		UpdateDroppedWeapons(currentlyDroppedWeaponsList);

		// Only one entry is removed per drop. With maxDroppedWeapons 5, the sixth tracked drop
		// makes the count 6, index 0 (the oldest) goes, and 5 remain.
		if(currentlyDroppedWeaponsList.Count > maxDroppedWeapons)
		{
			if(currentlyDroppedWeaponsList[0].PickedByPlayer)
			{
				currentlyDroppedWeaponsList.RemoveAt(0);
			}
			else
			{
				currentlyDroppedWeaponsList[0].Shatter(true);
				currentlyDroppedWeaponsList.RemoveAt(0);
			}
		}
	}

	public void UpdateDroppedWeapons(List<GunPickup> weaponPickups)
	{
		// Walks backwards so RemoveAt does not shift entries that are still to be checked.
		for(int i = weaponPickups.Count - 1; i >= 0 ;i--)
		{
			// Unity's == treats destroyed objects as null, so shattered or destroyed pickups are
			// also pruned here.
			if (weaponPickups[i] != null) 
			{
				// Entries with neither Melee nor Gun are kept as they are.
				if (weaponPickups [i].Melee != null || weaponPickups [i].Gun != null)
				{
					if (weaponPickups [i].IsPickedUp || weaponPickups [i].PickedByPlayer)
					{
						weaponPickups.RemoveAt (i);
					}
				}

			}
			else
			{
				weaponPickups.RemoveAt (i);
			}

		}

	}

}
