/*
 * Poolable scale animation: the scale grows linearly from startScale to targetScale over duration,
 * holds for wait seconds, then runs back down. At the end it returns the parent object to the
 * pool, or destroys this object when there is no pool. OnPoolExit calls Restart, which resets the
 * timers and sets wait back to 2.
 */
using UnityEngine;

public class GrowToTargetScale : MonoBehaviour, IPoolable
{

	public float targetScale = 0.1f;
	public float startScale;
	public float duration = 1.0f;
	public float wait = 2f;

	bool running = true;
	public void Restart ()
	{
		running = true;
		shrinking = false;
		currentTime = 0;
		wait = 2;
		UpdateScale();
	
	}
	
	float currentTime;
	bool shrinking;
	// Update is called once per frame
	void Update ()
	{
	
		if (!running)
			return;

		if (!shrinking)
		{
			currentTime += Time.deltaTime;
			if (currentTime > duration)
			{
				currentTime = duration;
				shrinking = true;
			}
			UpdateScale();
		}
		else
		{	
			wait-=Time.deltaTime;
			if (wait > 0f)return;

			currentTime -= Time.deltaTime;
			if (currentTime < 0)
			{
				currentTime = 0;
				
				if (PoolerScript.Instance != null)
				{
					
					PoolerScript.Instance.PoolObject(transform.parent.gameObject);
				}
				else
				{
					Destroy(gameObject);
				}
				running = false;
				
			}
			UpdateScale();
		}
	}
	
	void UpdateScale()
	{

		// Example: startScale 0, targetScale 0.1, duration 1 and currentTime 0.5 give a uniform
		// scale of 0.05.
		transform.localScale = Vector3.one * (startScale + (targetScale - startScale) * (currentTime / duration));	
	}
	
	
	#region IPoolable implementation
	public void OnPoolEnter ()
	{
	}
	
	public void OnPoolExit ()
	{
		Restart();
	}

	public bool IsReady()
	{
		// This becomes true only after the shrink phase reaches zero.
		return !running;
	}
	#endregion
}
