/*
 * Shared particle and effect helper, reached as a singleton, that holds effect prefabs and static
 * counters. InstantiateParticlesInternal reuses a pooled copy when PoolerScript has one, otherwise
 * it instantiates a fresh one. It then resets the effect's child lights, particle systems and grow
 * animations, so a recycled effect replays from the start. Start clears the static light list and
 * loads the replacement light prefab from Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StaticParticles : MonoBehaviourSingleton<StaticParticles>
{
	/// <summary>
	/// Holds two lights and the distance between them.
	/// </summary>
	public struct OptimisablePair
	{
		public float distance;

		public Light one;

		public Light two;

		public OptimisablePair(float d, Light l1, Light l2)
		{
			one = l1;
			two = l2;
			distance = d;
		}
	}

	public GameObject BlackCrystalShatterParticles;

	public GameObject SpawnEffectPrefab;

	public Material GlitchDisappearMaterial;

	public GameObject GlassShatterParticles;

	public GameObject ParticleDisappearSound;

	public static int particlesCount;

	public static int lightsCount;

	private float initLightRange;

	private static GameObject ReplacementLightPrefab;

	public AnimHDRPhaseDefault AnimHDRPhaseDefault = new AnimHDRPhaseDefault();

	public List<GameObject> BulletFragmentPrefabs = new List<GameObject>();

	public static List<Light> ParticleLights = new List<Light>();

	public static float maxLightPairingDistance = 0.5f;

	public static List<OptimisablePair> LightPairs = new List<OptimisablePair>();

	/// <summary>
	/// Spawns one copy of each fragment prefab at the given transform's position and rotation. The
	/// copies are returned in prefab order.
	/// </summary>
	public List<GameObject> InstantiateBulletFragments(Transform transform)
	{
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < BulletFragmentPrefabs.Count; i++)
		{
			GameObject bulletFragmentPrefab = BulletFragmentPrefabs[i];
			list.Add(UnityEngine.Object.Instantiate(bulletFragmentPrefab, transform.position, transform.rotation));
		}
		return list;
	}

	private void Start()
	{
		ParticleLights.Clear();
		ReplacementLightPrefab = Resources.Load("Particle Emitters/ReplacementLight") as GameObject;
	}

	/// <summary>
	/// maxParticle is accepted but not passed on.
	/// </summary>
	public static GameObject InstantiateParticles(GameObject ParticlesPrefab, Vector3 Position, Quaternion Rotation, Transform Parent = null, int maxParticle = 0)
	{
		return InstantiateParticlesInternal(ParticlesPrefab, Position, Rotation, Parent);
	}

	public static GameObject InstantiateParticlesInternal(GameObject ParticlesPrefab, Vector3 Position, Quaternion Rotation, Transform Parent = null)
	{
		// The effect is refused and null returned once lightsCount exceeds
		// MainDebug.maxParticleLights, so callers must handle null.
		if (lightsCount > MainDebug.maxParticleLights)
		{
			return null;
		}
		GameObject gameObject = null;
		if (PoolerScript.Instance != null)
		{
			gameObject = PoolerScript.Instance.GetObject(ParticlesPrefab);
		}
		if (gameObject == null)
		{
			gameObject = UnityEngine.Object.Instantiate(ParticlesPrefab);
			// A fresh instance is marked as out of the pool, which requires the prefab to carry a
			// PoolableObject.
			gameObject.GetComponent<PoolableObject>().OnPoolExit();
		}
		gameObject.transform.position = Position;
		gameObject.transform.rotation = Rotation;
		// Only direct children are visited. Deeper descendants are not reset here.
		foreach (Transform item in gameObject.transform)
		{
			Transform transform = item;
			if ((bool)transform.GetComponent<Light>())
			{
				transform.gameObject.SetActive(true);
			}
			if (transform.GetComponent<ParticleSystem>() != null)
			{
				ParticleSystem component = transform.GetComponent<ParticleSystem>();
				component.GetComponent<Renderer>().enabled = true;
				// A rewind, clear and replay is needed so a reused system does not resume or keep
				// particles from its last use.
				component.time = 0f;
				component.Clear();
				component.Play();
			}
			GrowToTargetScale component2 = transform.GetComponent<GrowToTargetScale>();
			if (component2 != null)
			{
				component2.Restart();
			}
		}
		// The root is activated last, after its children have been reset.
		gameObject.SetActive(true);
		return gameObject;
	}

	public static void OptimizeLights()
	{
	}

	private void Update()
	{
	}
}
