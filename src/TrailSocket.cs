/*
 * Attaches a stretched trail to a pooled bullet after a short delay. OnPoolExit records the spawn
 * time. Update then creates exactly one trail once TrailSpawnDelay has passed and copies this
 * socket's width, length and fading settings onto it. OnPoolEnter clears the flag so the next
 * reuse spawns a fresh trail.
 */
using UnityEngine;

public class TrailSocket : MonoBehaviour, IPoolable
{
	public GameObject TrailPrefab;
	public float TrailSpawnDelay = 0.0075f;
	public float Width = 0.015f;
	public float DistanceFromBullet = 0.021f;
	public float MaxLength;
	public bool UseOtherFadingMode = false;
	public float OtherFadingModeTime = 2f;
	protected bool trailEnabled;
	protected float spawnTime;
	protected TrailSimpleStretch trailComponent;

	public void Unpin()
	{
		if (trailComponent != null)
			trailComponent.Unpin();
	}

	public void Update()
	{
		// Because the check uses Time.time, a delay of 0.0075 s at 60 fps (frames about 0.0167 s
		// long) fires on the first Update after spawn.
		if (!trailEnabled && Time.time - spawnTime >= TrailSpawnDelay)
		{
			trailEnabled = true;
			GameObject newTrail = null;
			if (PoolerScript.Instance != null)
			{
				newTrail = PoolerScript.Instance.GetObject(TrailPrefab);
			}
			else
			{
				newTrail = GameObject.Instantiate(TrailPrefab) as GameObject;
				// Without a pooler nothing else calls OnPoolExit, so it is invoked by hand to give
				// the instantiated trail the same start as a pooled one.
				newTrail.GetComponent<PoolableObject>().OnPoolExit();
			}
			newTrail.transform.SetParent(transform);
			// The trail is reset to the socket's local origin so it starts exactly at the socket.
			newTrail.transform.ResetLocalTransform();
			trailComponent = newTrail.GetComponent<TrailSimpleStretch>();
			trailComponent.maxLength = MaxLength;
			trailComponent.width = Width;
			trailComponent.distanceFromBullet = DistanceFromBullet;
			trailComponent.useOtherFadingMode = UseOtherFadingMode;
			trailComponent.OtherFadingModeTime = OtherFadingModeTime;
			// Restarts the trail only after every setting is copied, so it begins with these
			// values.
			trailComponent.reStart();
		}
	}

	public void OnPoolEnter()
	{
		trailEnabled = false;
	}

	public void OnPoolExit()
	{
		spawnTime = Time.time;
	}

	public bool IsReady()
	{
		return true;
	}
}
