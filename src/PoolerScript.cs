/*
 * Recycles instances of prefabs that carry a PoolableObject, keyed by that component's ID.
 * GetObject and PoolObject look up, or lazily create, a PrefabPool for the ID. Each pool keeps
 * every instance it hands out in one list used as a queue, taking from the front and appending to
 * the back. PoolEnter deactivates objects and parents them under a per-prefab folder, and PoolExit
 * reactivates them; the matching PoolableObject callback runs in each step.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]	
public class PoolerScript : MonoBehaviour 
{
	/// <summary>
	/// Holds whichever instance ran Awake most recently.
	/// </summary>
	public static PoolerScript Instance;

	[ShowInDebug] public int LastId;
	public int DefaultPoolCapacity = 10;
	public List<PrefabPool> PrefabPools = new List<PrefabPool> ();

	protected Dictionary<int, PrefabPool> PoolerDictionary = new Dictionary<int, PrefabPool> ();


	void Awake () 
	{
		Instance = this;
		// Pools set in the inspector are keyed by their stored ID; Dictionary.Add throws if two
		// pools share an ID.
		for (int i = 0; i < PrefabPools.Count; i++)
		{
			var current = PrefabPools [i];
			PoolerDictionary.Add (current.ID, current);
		}
	}

	protected virtual void CreatePoolerList (GameObject prefabObject, int capacity = 0)
	{
		PrefabPool newPool = new PrefabPool ();
		newPool.Prefab = prefabObject;
		// A capacity of 0 means DefaultPoolCapacity, 10 unless changed.
		newPool.Capacity = capacity != 0 ? capacity : DefaultPoolCapacity;
		newPool.Init (gameObject.transform);
		PoolerDictionary.Add (newPool.Prefab.GetComponent<PoolableObject>().ID, newPool);
	}

  	public virtual GameObject GetObject (GameObject prefabObject)
  	{
		GameObject result = null;

		// Returns null for a prefab without a PoolableObject.
		PoolableObject poolableObject = prefabObject.GetComponent<PoolableObject> ();
		if (poolableObject != null)
		{
			int id = prefabObject.GetComponent<PoolableObject>().ID;
			if(!PoolerDictionary.ContainsKey(id))
			{
				CreatePoolerList(prefabObject, 0);
			}
			result = PoolerDictionary[id].GetPooledObject();
		}

		return result;
  	} 

	public virtual void PoolObject (GameObject go)
	{
		PoolableObject poolableObject = go.GetComponent<PoolableObject> ();
		if (poolableObject != null)
		{
			int id = poolableObject.ID;
			if(!PoolerDictionary.ContainsKey(id))
			{
				// An unknown ID builds a new pool that uses the returned object itself as its
				// prefab.
				CreatePoolerList(go, 0);
			}
			PoolerDictionary[id].PoolEnter(poolableObject);
		}
	}




	[System.Serializable]
	public class PrefabPool 
	{
		public GameObject Prefab;
		public List<PoolableObject> GameObjects = new List<PoolableObject>();
		public int Capacity = 10;
		public int MaxCapacity;
		public Transform Folder;
		public int ID = -1;

		public PrefabPool()
		{}

		public virtual void Init (Transform parent)
		{
			if (Prefab != null && Prefab.GetComponent<PoolableObject>() != null)
			{
				if (Folder == null)
				{
					GameObject folder = new GameObject(Prefab.name);
					Folder = folder.transform;
					Folder.SetParent(parent);
				}

				// Prewarms Capacity instances only when the list is empty. Each one is given
				// Awake, then parked inactive in the folder.
				if (GameObjects.Count == 0)
				{
					for (int i = 0; i < Capacity; i++)
					{
						var go		= MonoBehaviour.Instantiate (Prefab);
						var obj 	= go.GetComponent<PoolableObject>();
						obj.Awake();
						PoolEnter (obj);
						GameObjects.Add(obj);
					}
				}

				ID = Prefab.GetComponent<PoolableObject>().ID;
			}
		}

		public virtual void PoolEnter (PoolableObject poolableObject)
		{
			poolableObject.OnPoolEnter();
			poolableObject.gameObject.SetActive(false);
			if (poolableObject.transform.parent != Folder)
			{
				poolableObject.transform.SetParent(Folder);
			}
		}

		public virtual void PoolExit (PoolableObject poolableObject)
		{
			poolableObject.gameObject.SetActive(true);
			poolableObject.OnPoolExit();

		}

		public virtual GameObject GetPooledObject ()
		{
			GameObject result = null;

			// Expects at least one entry, and checks only the front entry, which is the earliest
			// handed out.
			if (GameObjects[0].IsReady())
			{
				result = GameObjects[0].gameObject;
				result.transform.parent = null;
				GameObjects.RemoveAt(0);
			}
			else
			{
				// A MaxCapacity of 0 means no limit. At the limit, the front object is taken even
				// though it is not ready; for example, with MaxCapacity 3 and three busy objects,
				// the first one is reused.
				if (GameObjects.Count < MaxCapacity || MaxCapacity == 0)
				{
					result = MonoBehaviour.Instantiate(Prefab);
				}
				else
				{
					result = GameObjects[0].gameObject;
					GameObjects.RemoveAt(0);
					result.transform.parent = null;
				}
				// New and recycled objects both pass through PoolEnter before PoolExit, so
				// OnPoolEnter runs before OnPoolExit.
				PoolEnter(result.GetComponent<PoolableObject>());
			}

			if (result != null)
			{
				var poolable = result.GetComponent<PoolableObject>();
				PoolExit(poolable);
				// The handed-out object is appended back, so the list keeps every instance and
				// rotates in hand-out order.
				GameObjects.Add(poolable);
				result.transform.parent = Folder;
			}
			return result;
		}
	}
}
