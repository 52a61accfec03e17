/*
 * Sprays blood particles from this object's position for half a second, then destroys itself.
 */
using System;
using UnityEngine;

public class bloodPariclesCustom : MonoBehaviour
{
	private float startTime;

	private GameObject particlePrefab;

	private float lastParticleShotTime;

	private void Start()
	{
		particlePrefab = Resources.Load("Prefabs/Particles/bloodParticle") as GameObject;
		startTime = Time.time;
	}

	private void Update()
	{
		// There is at most one burst per frame, so at 60 fps about 30 frames times 5 gives roughly
		// 150 particles.
		if (Time.time - lastParticleShotTime > 0.01f)
		{
			lastParticleShotTime = Time.time;
			for (int i = 0; i < 5; i++)
			{
				SpawnParticle();
			}
		}
		if (Time.time - startTime > 0.5f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void SpawnParticle()
	{
		GameObject obj = UnityEngine.Object.Instantiate(particlePrefab, base.gameObject.transform.position, base.gameObject.transform.rotation);
		// Each particle gets a small random impulse plus a push along the object's forward axis.
		obj.GetComponent<Rigidbody>().AddForce(UnityEngine.Random.insideUnitSphere * 0.01f + base.transform.forward * 0.01f, ForceMode.Impulse);
	}
}
