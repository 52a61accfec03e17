/*
 * Lazily built shared registry of enemy objects: GetInstance creates it on first call, and
 * ResetInstance drops it so that the next call builds a fresh one. The constructor runs Start,
 * which creates empty lists, copies DesiredEnemyCount into QueuedEnemyCount and caches the
 * Player-tagged transform. RemoveActor calls CheckWinCondition once no actors remain and the queue
 * count is zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton class for keeping track of all enemies.
/// 
/// </summary>



public class EnemyManager  {

	public delegate void OnEnemiesKilledEndedDelegate();
	public OnEnemiesKilledEndedDelegate OnEnemiesKilledEnded;

	public int DesiredEnemyCount = 4;
	public int QueuedEnemyCount = 20;
	
	public List<GameObject>	EnemyPrefabs;

	public List<System.Object> EnemiesList;
	OnEnemiesKilledEndedDelegate bar;
	
	Transform player;

	static EnemyManager em = null;
	
	private EnemyManager()
	{
		Start();
	}
	
	
	void Start () {
		EnemiesList = new List<System.Object>();
		EnemyPrefabs = new List<GameObject>();
		QueuedEnemyCount = DesiredEnemyCount;
		if (EnemyPrefabs.Count == 0)
		{
		}

		if (player == null)
		{
			// This needs an object tagged Player in the scene when the instance is first built;
			// otherwise dereferencing the lookup result throws.
			player = GameObject.FindWithTag("Player").transform;
		}
	
	}
	
	public static EnemyManager GetInstance()
	{
		return em ?? (em = new EnemyManager());
	}

	public static void ResetInstance() {
		em = null;
	}
	
	public void RegisterActor(System.Object aActor)
	{
		EnemiesList.Add(aActor);
		
	}
	
	public void RemoveActor(System.Object aActor)
	{
		EnemiesList.Remove(aActor);
		
		
		// Check if we are done yet?
		if (EnemiesList.Count == 0 && GetEnemiesInQueueCount() == 0)
		{
			CheckWinCondition();
		}
	
		
	}
	
	
	void CheckWinCondition()
	{
	}
	
	
	public int GetEnemiesInQueueCount()
	{
		int ret = 0;
		
		return ret;
		
	}
	
	
}
