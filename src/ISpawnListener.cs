/*
 * Contract for a callback that receives each spawned enemy's GameObject.
 */
using UnityEngine;

public interface ISpawnListener
{
	void OnEnemySpawned(GameObject enemy);
}
