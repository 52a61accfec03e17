/*
 * A short-lived melee hit volume. Setup takes a MeleeWeapon, sizes the box collider from its reach
 * values and tilts it, and contacts are handed to the weapon's AttackGameObject. The component
 * removes itself on its second Update, so it only catches contacts from about its first physics
 * steps.
 */
using System;
using UnityEngine;

public class AttackingPlane : MonoBehaviour
{
	/// <summary>
	/// firstFrame starts true, so the first Update only clears it and the second destroys this
	/// component, not its GameObject.
	/// </summary>
	private void Update()
	{
		if (!this.firstFrame)
		{
			UnityEngine.Object.Destroy(this);
		}
		this.firstFrame = false;
	}

	private void OnCollisionEnter(Collision col)
	{
		Debug.Log("collision enter");
		// Unlike the trigger path, this leaves attackedOnce unset. Ignoring the collision pair
		// keeps that collider from registering again, and contacts[0] supplies the hit point.
		if (!this.attackedOnce && this.weapon != null)
		{
			Debug.Log("collision enter 2");
			Physics.IgnoreCollision(base.GetComponent<Collider>(), col.collider);
			this.weapon.AttackGameObject(col.gameObject, col.contacts[0].point, base.gameObject);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (!this.attackedOnce && this.weapon != null)
		{
			this.weapon.AttackGameObject(col.gameObject, base.gameObject.transform.position, base.gameObject);
			this.attackedOnce = true;
		}
	}

	private void OnTriggerStay(Collider col)
	{
	}

	private void OnTriggerExit(Collider col)
	{
	}

	public void Setup(MeleeWeapon w)
	{
		this.weapon = w;
		this.Configure(w.attackingPlaneRange, w.attackingPlaneWidth, w.attackingPlaneHeight, w.attackingPlaneAngle);
	}

	/// <summary>
	/// Needs a BoxCollider on this object. The box starts at the local origin and reaches forward
	/// along z: range 2 gives size.z 2 and center.z 1, so it spans z 0 to 2. The angle then rolls
	/// it about local z.
	/// </summary>
	private void Configure(float range, float width, float height, float angle)
	{
		BoxCollider boxCollider = base.GetComponent<Collider>() as BoxCollider;
		Vector3 size = Vector3.zero;
		Vector3 center = Vector3.zero;
		size.z = range;
		center.z = range / 2f;
		size.x = width;
		size.y = height;
		boxCollider.size = size;
		boxCollider.center = center;
		base.transform.rotation = base.transform.rotation * Quaternion.Euler(0f, 0f, angle);
	}

	public MeleeWeapon weapon;

	private bool attackedOnce;

	private bool firstFrame = true;
}
