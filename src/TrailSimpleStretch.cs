using UnityEngine;
using System.Collections.Generic;

public class TrailSimpleStretch : MonoBehaviour, IPoolable //applied to a quad, stretches the quad with a shader so that it is a bullet trail
{
	// max length of a trail, at higher velocities
	public float maxLength = 2.1f;


	public List<Renderer> renderers = new List<Renderer>();


	// width of the trail
	public float width = 0.015f;

	// what speed the trail is going
	public float speed = 1f;

	public float distanceFromBullet = 0.021f;

	// current length of the trail
	public float currentLength;


	Vector3 lastPosition = Vector3.zero;

	public bool useOtherFadingMode;

	public float OtherFadingModeTime = 2;

	public bool unpinned;

	float fade;


	void Update()
	{

		for(int i = 0; i<renderers.Count; i++)
		{
			renderers[i].enabled = !useOtherFadingMode ? currentLength > 0.001f : false;
		}

		//current position - last position
		float deltaD = 0;
		if (!unpinned)
		{
			// While pinned, the trail grows by the distance moved this frame. Only jumps over one
			// unit per frame update speed.
			deltaD = (transform.position - lastPosition).magnitude;
			if(deltaD > 1)
				speed = deltaD;
		}
		else
		{
			// Once unpinned, the trail shrinks by at least 15 units per second. In the other mode,
			// fade counts down and the trail goes back to the pool.
			if (!useOtherFadingMode)
				deltaD -= Mathf.Max(speed, 15.0f) * Time.deltaTime;
			else
			{
				fade -= Time.deltaTime;
				if (fade < 0)
				{
					if (PoolerScript.Instance != null)
						PoolerScript.Instance.PoolObject(gameObject);
					else
						Destroy(gameObject);
					return;
				}
			}
		}

		// if its not  flying by itself, then stick it in front of the bullet
		if (!unpinned)
		{
			transform.localPosition = -Vector3.forward * distanceFromBullet;
			lastPosition = transform.position;
		}


		// increment (or decrement) the length of the trail
		currentLength += deltaD;

		if (currentLength > maxLength)
		{
			currentLength = maxLength;
		}
		else if (currentLength < 0.0f)
		{
			currentLength = 0.0f;
			if (unpinned)
			{
				if (PoolerScript.Instance != null)
					PoolerScript.Instance.PoolObject(gameObject);
				else
					Destroy(gameObject);

				return;
			}
		}

		// Outside the other fading mode fade stays at OtherFadingModeTime, so width is full.
		// Epsilon keeps every scale axis above zero.
		float percentage = fade / OtherFadingModeTime;
		const float epsilon = 1e-5f;

		transform.localScale = new Vector3( Mathf.Max(width*percentage, epsilon), Mathf.Max(width * percentage, epsilon), Mathf.Max(currentLength, epsilon));
	}

	//Called when the bullet hits something
	public void Unpin()
	{
		if (!unpinned)
		{
			transform.parent = Folders.Trails;
			transform.position = lastPosition;
			unpinned = true;
		}
	}

	public void reStart()
	{
		speed = 1;
		// Absorbs the first half unit of travel, so a first-frame jump of 2 gives a length of 1.5.
		currentLength = -0.5f;

		gameObject.transform.localScale = Vector3.zero;


		lastPosition = transform.position;
		unpinned = false;

		fade = OtherFadingModeTime;

		for (int i = 0; i < renderers.Count; i++)
		{
			renderers[i].enabled = false;
		}
	}

	public void OnPoolEnter()
	{
		
	}

	public void OnPoolExit()
	{
		
	}

	public bool IsReady()
	{
		return true;
	}
}
