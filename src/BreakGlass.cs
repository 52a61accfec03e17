/*
 * Replaces a glass pane with a prepared set of physics shards when it breaks. Awake hides the
 * shard container, may move it under Folders.Debris, and then has SetupShatteredInstance briefly
 * reactivate it so each child shard gets a Rigidbody, a thickened BoxCollider, a material and an
 * AnimHDRPhase. Break notifies receivers and disables the pane. On the first break it also plays
 * sounds, shows the shards at the pane's pose and adds particles. InitRadialScattering and
 * InitPlanarScattering then pass the contact data to the BreakGlassAfter on the container and stun
 * nearby EvneTiaBody instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BreakGlass : MonoBehaviour
{
	/// <summary>
	/// Each child of this container is treated as one shard; the container stays inactive until
	/// Break shows it.
	/// </summary>
	public GameObject brokenGlassInstance;

	[SerializeField]
	private float shardMass = 0.001f;

	[SerializeField]
	private float shardLifetime;

	[SerializeField]
	private float shardDrag;

	[SerializeField]
	private float shardAngularDrag = 2f;

	[SerializeField]
	private Material shardMaterial;

	/// <summary>
	/// Axis index (0 = x, 1 = y, 2 = z) from the latest GetSmallestDimension call; SetupShard calls
	/// it per shard, so it ends up holding the last shard's axis.
	/// </summary>
	private int smallestDimension;

	public AudioClip breakingSound;

	private GameObject particlesPrefab;

	private bool isAlreadyBroken;

	public bool UnParentOnAwake = true;

	public bool shatterEdges;

	public bool windSoundOnBreak = false;

	public AudioSource windSound;

	/// <summary>
	/// A collision stored here is handled once on the next FixedUpdate and then cleared.
	/// </summary>
	public Collision collisionToHandleOnFixedUpdate;

	public GlassShatterEventReceiver[] shatterEventReceiverList;

	public Material InteriorMaterial;

	public void Awake()
	{
		if (brokenGlassInstance != null)
		{
			brokenGlassInstance.SetActive(false);
			if (UnParentOnAwake)
			{
				// Once moved under Folders.Debris the shards no longer follow this pane; with
				// UnParentOnAwake off, the scattering methods do this move at break time instead.
				brokenGlassInstance.transform.parent = Folders.Debris;
			}
		}
		SetupShatteredInstance();
	}

	private void FixedUpdate()
	{
		if (collisionToHandleOnFixedUpdate != null)
		{
			HandleCollision(collisionToHandleOnFixedUpdate);
			collisionToHandleOnFixedUpdate = null;
		}
	}

	/// <summary>
	/// Breaks only another BreakGlass this pane touched, using the negated relative velocity raised
	/// to magnitude 8. Example: relative velocity (0,0,-2) gives (0,0,2), magnitude 2, scaled to
	/// (0,0,8). A zero relative velocity normalizes to zero, so this pane's own Rigidbody direction
	/// times 8 is used. If that is also zero, nothing breaks and a log line is written.
	/// </summary>
	private void HandleCollision(Collision col)
	{
		if (col.collider == null)
		{
			return;
		}
		BreakGlass otherGlass = col.gameObject.GetComponent<BreakGlass>();
		if (otherGlass != null)
		{
			Vector3 breakVelocity = col.relativeVelocity * -1f;
			if (breakVelocity.magnitude < 8f)
			{
				breakVelocity = breakVelocity.normalized * 8f;
				if (breakVelocity.magnitude < 1f && GetComponent<Rigidbody>() != null)
				{
					breakVelocity = GetComponent<Rigidbody>().velocity.normalized * 8f;
				}
			}
			if (breakVelocity.magnitude > 1f)
			{
				otherGlass.Break();
				// Break runs first so the container is active and placed at the pane before
				// scattering starts from the first contact point.
				otherGlass.InitRadialScattering(col.contacts[0].point, breakVelocity);
			}
			else
			{
				Debug.Log("tried breaking glass with low break velocity: " + breakVelocity + ". aborted");
			}
		}
	}

	private void SetupShatteredInstance()
	{
		if (brokenGlassInstance != null)
		{
			brokenGlassInstance.SetActive(true);
			// A container that is not a direct child does not inherit the pane's scale, so the
			// world scale is copied onto it.
			if (brokenGlassInstance.transform.parent != base.transform)
			{
				brokenGlassInstance.transform.localScale = base.transform.lossyScale;
			}
			if (shardMaterial == null)
			{
				// Falls back to this pane's shared material, which SetupShard then assigns to each
				// shard.
				shardMaterial = base.gameObject.GetComponent<Renderer>().sharedMaterial;
			}
			for (int i = 0; i < brokenGlassInstance.transform.childCount; i++)
			{
				Transform child = brokenGlassInstance.transform.GetChild(i);
				SetupShard(child, i);
			}
			brokenGlassInstance.SetActive(false);
		}
	}

	public void Break()
	{
		// The receiver array is read without a null check. Receivers are notified on every call,
		// even after the pane is already broken.
		for (int i = 0; i < shatterEventReceiverList.Length; i++)
		{
			shatterEventReceiverList[i].receiveGlassShatterEvent();
		}
		base.gameObject.SetActive(false);
		// With shattering turned off, the pane just vanishes, with no shards, sound or particles.
		if (!MainDebug.isShatteringActive)
		{
			return;
		}
		if (!isAlreadyBroken)
		{
			if (GetComponent<NavMeshObstacle>())
			{
				UnityEngine.Object.Destroy(base.GetComponent<NavMeshObstacle>());
			}
			MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/glass_break"], base.transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);
			if (windSoundOnBreak)
			{
				// A scene object found by this name takes priority over windSound; either one is
				// started only if it is not already playing.
				GameObject windNoise = GameObject.Find("ATM: Wind Noise");
				if (windNoise != null)
				{
					AudioSource windNoiseSource = windNoise.GetComponent<AudioSource>();
					if (!windNoiseSource.isPlaying)
					{
						windNoiseSource.Play();
					}
				}
				else if (windSound != null && !windSound.isPlaying)
				{
					windSound.Play();
				}
			}
			if (brokenGlassInstance != null)
			{
				brokenGlassInstance.SetActive(true);
				brokenGlassInstance.transform.position = base.gameObject.transform.position;
				brokenGlassInstance.transform.rotation = base.gameObject.transform.rotation;
				// Integer division picks childCount / 10 random shards: 25 shards give 2 picks and
				// fewer than 10 give none. The upper bound is exclusive, and the same shard can be
				// picked twice.
				for (int k = 0; k < brokenGlassInstance.transform.childCount / 10; k++)
				{
					Transform t = brokenGlassInstance.transform.GetChild(UnityEngine.Random.Range(0, brokenGlassInstance.transform.childCount));
					AddParticlesToShard(t);
				}
				brokenGlassInstance.AddComponent<DestroyIfNoChilds>();
			}
			// Makes the effects above run once per pane.
			isAlreadyBroken = true;
		}
	}

	public void CreateShatteredInstance()
	{
		if (brokenGlassInstance != null)
		{
			UnityEngine.Object.DestroyImmediate(brokenGlassInstance);
		}
		// DestroyImmediate has already removed the old container, so this check only sees
		// BreakGlassAfter components left on other children.
		if (!(base.gameObject.GetComponentInChildren<BreakGlassAfter>() != null))
		{
			brokenGlassInstance = new GameObject();
			brokenGlassInstance.name = "Shattered Instance";
			brokenGlassInstance.transform.parent = base.transform;
			brokenGlassInstance.transform.localPosition = default(Vector3);
			brokenGlassInstance.transform.localRotation = Quaternion.identity;
			brokenGlassInstance.transform.localScale = new Vector3(1f, 1f, 1f);
			brokenGlassInstance.AddComponent<BreakGlassAfter>();
			FracturedObject fracturedObject = brokenGlassInstance.AddComponent<FracturedObject>();
			fracturedObject.GenerateChunkConnectionInfo = true;
			fracturedObject.ShowChunkColoredRandomly = true;
			fracturedObject.SaveMeshDataToAsset = true;
			if (base.gameObject.GetComponent<Renderer>() != null && base.gameObject.GetComponent<Renderer>().sharedMaterial != null)
			{
				// The global glass-inside material is set as SplitMaterial only when this pane has
				// a renderer with a shared material.
				fracturedObject.SplitMaterial = MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.GlassInsideMaterial;
			}
			// The mesh asset path comes from this object's name, so panes with the same name share
			// one path.
			fracturedObject.MeshAssetDataFile = "Assets/_PROCEDURAL/" + base.gameObject.name + ".asset";
			fracturedObject.SourceObject = base.gameObject;
			fracturedObject.AlwaysComputeColliders = false;
			fracturedObject.enabled = false;
		}
	}

	/// <summary>
	/// Each shard gets a random impulse within ±0.1 and a random torque within ±3 per axis. Every
	/// child needs a Rigidbody, which SetupShard provides.
	/// </summary>
	public void RandomShatter()
	{
		foreach (Transform item in brokenGlassInstance.transform)
		{
			Transform current = item;
			float num = 0.1f;
			current.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num)), ForceMode.Impulse);
			num = 3f;
			current.GetComponent<Rigidbody>().AddTorque(new Vector3(UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num)), ForceMode.Impulse);
		}
	}

	public void InitRadialScattering(Vector3 point, Vector3 velocity)
	{
		if (!MainDebug.isShatteringActive)
		{
			return;
		}
		// Detaches the shards now so they stay where the pane was instead of following its
		// transform.
		if (!UnParentOnAwake && brokenGlassInstance != null)
		{
			brokenGlassInstance.transform.parent = Folders.Debris;
		}
		if (brokenGlassInstance != null)
		{
			brokenGlassInstance.GetComponent<BreakGlassAfter>().InitRadialScattering(point, velocity);
			brokenGlassInstance.GetComponent<BreakGlassAfter>().shatterEdges = shatterEdges;
		}
		// The scatter velocity serves as the stun direction.
		StunInDirection(point, velocity);
	}

	public void InitPlanarScattering(Vector3 point, Vector3 normal, Vector3 direction, Vector3 forward)
	{
		if (!MainDebug.isShatteringActive)
		{
			return;
		}
		if (!UnParentOnAwake && brokenGlassInstance != null)
		{
			brokenGlassInstance.transform.parent = Folders.Debris;
		}
		if (brokenGlassInstance != null)
		{
			brokenGlassInstance.GetComponent<BreakGlassAfter>().InitPlanarScattering(point, normal, direction, forward);
			brokenGlassInstance.GetComponent<BreakGlassAfter>().shatterEdges = shatterEdges;
		}
		StunInDirection(point, direction);
	}

	public void ImmediateBreak(Vector3 point)
	{
		if (!MainDebug.isShatteringActive)
		{
			return;
		}
		// A pane that is already broken is left alone. isAlreadyBroken is set below, so a later
		// Break skips its one-time effects.
		if (isAlreadyBroken)
		{
			return;
		}
		ExplosionBreak(point, 0.1f);
		// SetImmediate zeroes the delays in BreakGlassAfter so its finishing step needs no wait.
		brokenGlassInstance.GetComponent<BreakGlassAfter>().SetImmediate();
		brokenGlassInstance.GetComponent<BreakGlassAfter>().shatterEdges = shatterEdges;
		isAlreadyBroken = true;
	}

	/// <summary>
	/// The sphere is centred radius units ahead of point along dir, so it reaches back to point.
	/// Example: point (0,0,0), dir (0,0,5), radius 1 gives centre (0,0,1), covering z 0 to 2. Each
	/// body is stunned once, however many of its parts are hit.
	/// </summary>
	private void StunInDirection(Vector3 point, Vector3 dir, float radius = 1f)
	{
		Collider[] hits = Physics.OverlapSphere(point + dir.normalized * radius, radius);
		List<EvneTiaBody> stunnedBodies = new List<EvneTiaBody>();
		for (int i = 0; i < hits.Length; i++)
		{
			EvneTiaBodyPart bodyPart = hits[i].gameObject.GetComponent<EvneTiaBodyPart>();
			if (!(bodyPart != null) || stunnedBodies.Contains(bodyPart.GetBody()))
			{
				continue;
			}
			bodyPart.GetBody().Stun(dir);
			stunnedBodies.Add(bodyPart.GetBody());
		}
	}

	public void ExplosionBreak(Vector3 explosionPoint, float velocityMultiplier = 1f)
	{
	}

	private void SetupShard(Transform t, int index)
	{
		Rigidbody rigidbody = t.GetComponent<Rigidbody>();
		if (rigidbody == null)
		{
			rigidbody = t.gameObject.AddComponent<Rigidbody>();
		}
		t.gameObject.layer = LayerMask.NameToLayer("Debris");
		// Gravity starts off; BreakGlassAfter turns it on once its zero-gravity time has passed.
		rigidbody.useGravity = false;
		rigidbody.mass = shardMass;
		rigidbody.drag = shardDrag;
		rigidbody.angularDrag = shardAngularDrag;
		rigidbody.solverIterations = 1;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		Renderer shardRenderer = t.gameObject.GetComponent<Renderer>();
		shardRenderer.receiveShadows = false;
		shardRenderer.castShadows = false;
		// Only a BoxCollider is used; if the shard has any other collider, the cast yields null
		// and a BoxCollider is added.
		BoxCollider boxCollider = t.gameObject.GetComponent<Collider>() as BoxCollider;
		if (boxCollider == null)
		{
			boxCollider = t.gameObject.AddComponent<BoxCollider>();
		}
		if (boxCollider != null)
		{
			Vector3 localScale = t.localScale;
			// Thickens the shard along its thinnest collider axis: scale by 1.2 to 1.4 and
			// collider size by 4 to 8. Example: size (0.3,0.2,0.01) picks z, and the collider's z
			// grows to 0.04–0.08. Changing the scale leaves size unchanged, so both calls pick the
			// same axis.
			localScale[GetSmallestDimension(boxCollider)] *= UnityEngine.Random.Range(1.2f, 1.4f);
			t.localScale = localScale;
			Vector3 size = boxCollider.size;
			size[GetSmallestDimension(boxCollider)] *= UnityEngine.Random.Range(4f, 8f);
			boxCollider.size = size;
		}
		if (shardMaterial)
		{
			shardRenderer.material = shardMaterial;
		}
		if (t.gameObject.GetComponent<AnimHDRPhase>() == null)
		{
			// Added only when the shard has none, and set to destroy itself when its animation
			// ends.
			AnimHDRPhase.AddAnimHDRPhaseComponent(t.gameObject, 0f, 5.5f, 1f, null).DestroyOnAnimEnd = true;
		}
	}

	/// <summary>
	/// Strict comparisons settle ties toward the later axis: x equal to y and both below z gives 1,
	/// and all three equal gives 2.
	/// </summary>
	private int GetSmallestDimension(BoxCollider c)
	{
		if (c.size.x < c.size.y && c.size.x < c.size.z)
		{
			smallestDimension = 0;
			return 0;
		}
		if (c.size.y < c.size.z)
		{
			smallestDimension = 1;
			return 1;
		}
		smallestDimension = 2;
		return 2;
	}

	/// <summary>
	/// Maps the stored axis to this pane's world right, up or forward; before any call the default
	/// 0 gives right.
	/// </summary>
	public Vector3 GetSmallestDimensionNormal()
	{
		if (smallestDimension == 0)
		{
			return base.transform.right;
		}
		if (smallestDimension == 1)
		{
			return base.transform.up;
		}
		return base.transform.forward;
	}

	private void AddParticlesToShard(Transform t)
	{
		// The random rotation turns the prefab's down axis toward a random direction.
		Quaternion rotation = Quaternion.FromToRotation(Vector3.down, UnityEngine.Random.insideUnitSphere);
		particlesPrefab = MonoBehaviourSingleton<StaticParticles>.Instance.GlassShatterParticles;
		if (particlesPrefab != null)
		{
			GameObject particles = UnityEngine.Object.Instantiate(particlesPrefab, t.gameObject.transform.position, rotation);
			if (particles != null)
			{
				particles.transform.parent = t.gameObject.transform;
				BoxCollider boxCollider = t.gameObject.GetComponent<Collider>() as BoxCollider;
				if (boxCollider != null)
				{
					// Puts the particles at the collider centre in the shard's local space; they
					// are destroyed after 10 seconds.
					particles.transform.localPosition = boxCollider.center;
				}
				UnityEngine.Object.Destroy(particles, 10f);
			}
		}
	}
}
