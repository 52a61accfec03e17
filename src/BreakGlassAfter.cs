/*
 * Moves a broken pane's shards during the first moments after a break. An Init call records the
 * contact point, a normal or velocity vector and the time, and lists every child as an idle shard.
 * Later Updates push idle shards near the contact and drop them from the list. After
 * zeroGravityTime, the remaining shards get a final push and every child Rigidbody gets gravity.
 * The component then destroys itself; SetImmediate shortens all of these waits to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BreakGlassAfter : MonoBehaviour
{
	/// <summary>
	/// Shards not yet pushed; it stays null until InitScattering, and each scatter pass removes the
	/// shards it pushes.
	/// </summary>
	private List<Transform> idleShards;

	public GlassScatterType scatterType;

	/// <summary>
	/// Time.time at InitScattering; breakDuration and zeroGravityTime are both measured from here.
	/// </summary>
	private float breakTime;

	private float breakDuration = 0.05f;

	private float finishingPhaseDelay = 0.25f;

	public bool addShatteringForce;

	/// <summary>
	/// Seconds from the break until the final push and gravity: 0.3 by default, 0.2 for planar
	/// scattering, 0 after SetImmediate.
	/// </summary>
	private float zeroGravityTime = 0.3f;

	public bool shatterEdges;

	[NonSerialized]
	public Vector3 scatterPoint;

	[NonSerialized]
	public Vector3 scatterNormal;

	[NonSerialized]
	public Vector3 scatterDirection;

	[NonSerialized]
	public Vector3 scatterForward;

	public GlassShatterEventReceiver[] shatterEventReceiverList;

	private void Update()
	{
		if (addShatteringForce)
		{
			// This test is strict, so an Update in the same frame as InitScattering (elapsed 0)
			// pushes nothing; pushing starts on a later frame.
			if (Time.time - breakTime > breakDuration)
			{
				if (scatterType == GlassScatterType.Radial)
				{
					FinishEdges();
					RadiusBasedScatter();
				}
				else if (scatterType == GlassScatterType.Planar)
				{
					FinishEdges();
					PlaneBasedScatter();
				}
			}
		}
		else if (idleShards != null && idleShards.Count > 0)
		{
			// When no scattering force is requested but shards are listed, they are finished at
			// once.
			FinishAllShards(scatterPoint);
		}
		if (!(Time.time - breakTime > zeroGravityTime))
		{
			return;
		}
		if (idleShards != null && idleShards.Count > 0)
		{
			FinishAllShards(scatterPoint);
		}
		foreach (Transform item in base.transform)
		{
			Transform current = item;
			if (current.gameObject.GetComponent<Rigidbody>() != null)
			{
				current.gameObject.GetComponent<Rigidbody>().useGravity = true;
			}
		}
		// Removes only this component; the shards keep their Rigidbodies and fall.
		UnityEngine.Object.Destroy(this);
	}

	private void InitScattering(Vector3 point, Vector3 velocity)
	{
		breakTime = Time.time;
		addShatteringForce = true;
		scatterPoint = point;
		// The velocity becomes the push direction and plane normal. In the radial finish its
		// magnitude also scales the force.
		scatterNormal = velocity;
		idleShards = new List<Transform>();
		breakDuration = 0f;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			idleShards.Add(base.transform.GetChild(i));
		}
	}

	public void InitRadialScattering(Vector3 point, Vector3 velocity)
	{
		InitScattering(point, velocity);
		scatterType = GlassScatterType.Radial;
		Update();
	}

	public void InitPlanarScattering(Vector3 point, Vector3 normal, Vector3 direction, Vector3 forward)
	{
		InitScattering(point, normal);
		scatterType = GlassScatterType.Planar;
		scatterDirection = direction;
		scatterForward = forward;
		zeroGravityTime = 0.2f;
		breakDuration = 0.001f;
		breakDuration = 0f;
		Update();
	}

	public void SetImmediate()
	{
		breakDuration = 0f;
		finishingPhaseDelay = 0f;
		zeroGravityTime = 0f;
	}

	/// <summary>
	/// Linear search for the idle shard closest to origin, starting from 2E+09 as a large initial
	/// distance; returns -1 on an empty list.
	/// </summary>
	private int GetNearestTransformIndex(Vector3 origin)
	{
		float num = 2E+09f;
		int result = -1;
		for (int i = 0; i < idleShards.Count; i++)
		{
			float magnitude = (origin - idleShards[i].position).magnitude;
			if (magnitude < num)
			{
				num = magnitude;
				result = i;
			}
		}
		return result;
	}

	private void FinishAllShards(Vector3 pointOfContact)
	{
		if (scatterType == GlassScatterType.Radial)
		{
			RadiusBasedScatterFinish();
			idleShards.Clear();
		}
		else if (scatterType == GlassScatterType.Planar)
		{
			PlaneBasedScatterFinish();
			idleShards.Clear();
		}
		// The type-specific branches above have already cleared the list. For any other scatter
		// type, each shard gets a tiny random impulse (±0.00025 per axis) at a point shifted
		// toward the contact.
		for (int i = 0; i < idleShards.Count; i++)
		{
			Transform shard = idleShards[i];
			if (shard == null || shard.GetComponent<Rigidbody>() == null || shard.GetComponent<Rigidbody>().isKinematic)
			{
				continue;
			}
			Vector3 vector = pointOfContact - shard.position;
			float num = 0.00025f;
			Vector3 vector2 = new Vector3(UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num));
			Vector3 position = shard.position + vector * Mathf.Cos(vector.magnitude);
			shard.GetComponent<Rigidbody>().AddForceAtPosition(vector2, position, ForceMode.Impulse);
		}
		idleShards.Clear();
	}

	public void FinishEdges()
	{
		if (!shatterEdges)
		{
			for (int i = 0; i < idleShards.Count; i++)
			{
				Transform shard = idleShards[i];
				// Unless edges shatter, each "Special" shard becomes kinematic with about a 30%
				// chance (Random.value > 0.7) and stays in place; the rest stay dynamic.
				if (!(shard == null) && !(shard.GetComponent<Rigidbody>() == null) && shard.gameObject.CompareTag("Special"))
				{
					if (UnityEngine.Random.value > 0.7f)
					{
						shard.gameObject.GetComponent<Rigidbody>().isKinematic = true;
					}
					else
					{
						shard.gameObject.GetComponent<Rigidbody>().isKinematic = false;
					}
				}
			}
		}
	}

	private Vector3 GetNearestPointOnAPlane(Plane plane, Vector3 point)
	{
		float distanceToPoint = plane.GetDistanceToPoint(point);
		// Subtracts the signed distance along the plane's unit normal. Example: a plane through
		// the origin with normal (0,1,0) maps (2,3,0) to (2,0,0).
		return point - plane.normal * distanceToPoint;
	}

	/// <summary>
	/// Pushes shards closer than 0.5 to the plane, with force falling linearly with distance.
	/// Example: at distance 0.2 the factor is 0.3, giving 0.0020925 times scatterForward plus
	/// 0.0006975 times scatterNormal. The force is applied off-centre toward the plane, which adds
	/// spin.
	/// </summary>
	private void PlaneBasedScatter()
	{
		Plane plane = new Plane(scatterNormal, scatterPoint);
		for (int i = 0; i < idleShards.Count; i++)
		{
			Transform shard = idleShards[i];
			if (shard == null || shard.GetComponent<Rigidbody>() == null)
			{
				continue;
			}
			Vector3 nearestPointOnAPlane = GetNearestPointOnAPlane(plane, shard.position);
			Vector3 vector = nearestPointOnAPlane - shard.position;
			float num = ((!plane.GetSide(shard.position)) ? (-1) : 1);
			num = 1f;
			if (!(vector.magnitude < 0.5f))
			{
				continue;
			}
			Vector3 vector2 = scatterForward * 0.0002325f * (0.5f - vector.magnitude) * 30f;
			vector2 += scatterNormal * 0.0002325f * (0.5f - vector.magnitude) * num * 10f;
			Vector3 position = shard.GetComponent<Rigidbody>().position + vector * Mathf.Abs(Mathf.Sin(vector.magnitude / 0.5f * (float)Math.PI / 2f)) * num * 1.3f;
			shard.GetComponent<Rigidbody>().AddForceAtPosition(vector2, position, ForceMode.Impulse);
			// Stepping i back after RemoveAt keeps the loop on the element that moved into this
			// slot.
			idleShards.RemoveAt(i);
			i--;
		}
	}

	/// <summary>
	/// Shards within 0.8 of the contact get an impulse along scatterNormal of 0.00031 × (0.8 − d),
	/// plus an outward part at 0.2 of that strength scaled by the offset. Example: d = 0.3 gives
	/// 0.000155 × scatterNormal. Each pushed shard also gets a sound object and a
	/// PlaySoundOnCollision that fires above velocity 3.
	/// </summary>
	private void RadiusBasedScatter()
	{
		for (int i = 0; i < idleShards.Count; i++)
		{
			Transform shard = idleShards[i];
			if (shard == null || shard.GetComponent<Rigidbody>() == null)
			{
				continue;
			}
			Vector3 vector = scatterPoint - shard.position;
			if (vector.magnitude < 0.8f)
			{
				Vector3 vector2 = scatterNormal * 0.00031f * (0.8f - vector.magnitude);
				vector2 += vector * -1f * vector2.magnitude * 0.2f;
				Vector3 position = shard.GetComponent<Rigidbody>().position + vector * Mathf.Abs(Mathf.Sin(vector.magnitude / 0.8f * (float)Math.PI / 2f)) * 1.3f;
				shard.GetComponent<Rigidbody>().AddForceAtPosition(vector2, position, ForceMode.Impulse);
				idleShards.RemoveAt(i);
				i--;
				GameObject hitSound = UnityEngine.Object.Instantiate(AudioManager.AudioClipsGameObjects["Sounds/glass_bziu"], Vector3.zero, Quaternion.identity);
				hitSound.transform.parent = shard;
				hitSound.transform.localPosition = Vector3.zero;
				PlaySoundOnCollision playSoundOnCollision = shard.gameObject.AddComponent<PlaySoundOnCollision>();
				playSoundOnCollision.minimumVelocity = 3f;
				playSoundOnCollision.hitSound = AudioManager.AudioClipsGameObjects["Sounds/glass_piece"];
			}
		}
	}

	private void RadiusBasedScatterFinish()
	{
		float num = 0.0001f;
		float num2 = 0.0023f;
		for (int i = 0; i < idleShards.Count; i++)
		{
			Transform shard = idleShards[i];
			if (shard == null || shard.GetComponent<Rigidbody>() == null)
			{
				continue;
			}
			Vector3 vector = scatterPoint - shard.position;
			// Strength is |scatterNormal| × 0.0001 × clamp(1.5 − d, 0.2, 1.5). Example: magnitude
			// 8 at d = 1 gives 0.0004; at d ≥ 1.3 the clamp holds it at 0.2, giving 0.00016.
			float num3 = scatterNormal.magnitude * num * Mathf.Clamp(1.5f - vector.magnitude, 0.2f, 1.5f);
			Vector3 vector2 = scatterNormal.normalized + vector * -1f * Mathf.Clamp(vector.magnitude / 1.5f, 0f, 1f) * 0.3f + Vector3.up * 0.2f;
			Vector3 vector3 = Vector3.zero;
			// Shards closer than 1.5 are pushed at a point 10% of the way toward the contact,
			// which adds spin; farther ones are pushed at their centre.
			vector3 = ((!(vector.magnitude < 1.5f)) ? shard.position : (shard.position + vector * 0.1f));
			Vector3 vector4 = num3 * vector2;
			vector4 += UnityEngine.Random.insideUnitSphere * num2;
			// Debug rays show each impulse, scaled by 100, and its application point for 5 and 6
			// seconds.
			Debug.DrawRay(vector3, vector4 * 100f, Color.magenta, 5f);
			Debug.DrawLine(shard.position, vector3, Color.red, 6f);
			shard.GetComponent<Rigidbody>().AddForceAtPosition(vector4, vector3, ForceMode.Impulse);
			shard.GetComponent<Rigidbody>().AddTorque(UnityEngine.Random.insideUnitSphere * num2 / 5f, ForceMode.Impulse);
			idleShards.RemoveAt(i);
			i--;
		}
	}

	private void PlaneBasedScatterFinish()
	{
		float num = 0.0002325f;
		// The base strength becomes about 5.1E-06.
		num *= 0.022f;
		Plane plane = new Plane(scatterNormal, scatterPoint);
		for (int i = 0; i < idleShards.Count; i++)
		{
			Transform shard = idleShards[i];
			if (shard == null)
			{
				continue;
			}
			Vector3 nearestPointOnAPlane = GetNearestPointOnAPlane(plane, shard.position);
			Vector3 vector = nearestPointOnAPlane - shard.position;
			// Only shards farther than 0.5 from the plane are handled; nearer ones were already
			// pushed by PlaneBasedScatter.
			if (!(vector.magnitude > 0.5f))
			{
				continue;
			}
			float num2 = vector.magnitude - 0.5f;
			if (num2.Equals(0f))
			{
				num2 = 0.001f;
			}
			// The push runs against scatterForward and grows as shards get closer to the 0.5 band:
			// d = 0.75 gives 1/0.25 = 4, and the clamp caps it at 10 for d ≤ 0.6. The guard above
			// keeps the divisor nonzero.
			Vector3 vector2 = scatterForward * num * Mathf.Clamp(1f / num2, 0f, 10f) * -1f * 30f;
			// Since d > 0.5, the factor (0.5 − d) is negative, so this term pushes against
			// scatterNormal.
			vector2 += scatterNormal * num * (0.5f - vector.magnitude) * 1f * 10f;
			if (!(shard.GetComponent<Rigidbody>() != null))
			{
				continue;
			}
			Vector3 position = shard.GetComponent<Rigidbody>().position + vector * Mathf.Abs(Mathf.Sin(vector.magnitude / 0.5f * (float)Math.PI / 2f)) * 1f * 1.3f;
			shard.GetComponent<Rigidbody>().AddForceAtPosition(vector2, position, ForceMode.Impulse);
			idleShards.RemoveAt(i);
			i--;
		}
	}
}
