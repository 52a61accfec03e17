/*
 * Routes hits on an enemy's body to its SimpleAIEnemy. SimpleKickParameters carries one contact's
 * point, relative velocity, punching power and source parts. Components on body parts forward
 * bullet contacts and melee reactions to the SimpleAIBulletAbsorber on them or a parent. That
 * absorber kills or stuns the enemy on its sibling Mind object, and keeps the last bullet or
 * object hit for SimpleAIAnimationController to push the ragdoll with.
 */
using UnityEngine;

public class SimpleKickParameters
{
	public Rigidbody kickElement;
	public Vector3 kickPoint;
	public Vector3 relativeVelocity;
	public Vector3 initialKickElementPosition;
	public float punchingPower;
	public Collision collisionInfo;
	public MimicBodyPart ragdollSource;
}
public class SimpleAIBodyPartBulletAbsorber : MonoBehaviour {
	SimpleAIBulletAbsorber bulletAbsorber;
	/// <summary>
	/// Removes itself when no absorber is found on it or a parent, since every handler forwards to
	/// that absorber.
	/// </summary>
	void Start () {
		bulletAbsorber = GetComponentInParent<SimpleAIBulletAbsorber> ();
		if (bulletAbsorber == null) {
			Destroy(this);
		}
	}
	
	void Update () {
	
	}
	void OnCollisionEnter(Collision col)
	{
		HandleBulletCollision (col);
		HandleObjectCollision (col);
	}
	void OnCollisionStay(Collision col)
	{
		HandleBulletCollision (col);
	}
	void OnCollisionExit(Collision col)
	{
		HandleBulletCollision (col);
	}
	/// <summary>
	/// Bullets whose name starts with Enemy are skipped, and any other bullet reports only its
	/// first contact point. This runs on enter, stay and exit, so one bullet can report several
	/// times while touching.
	/// </summary>
	void HandleBulletCollision(Collision col)
	{
		Bullet b = col.gameObject.GetComponent<Bullet> ();
		if (b != null) {
			if (b.name.Substring (0, "Enemy".Length) != "Enemy") {
				bulletAbsorber.OnBulletEnter (new SimpleKickParameters () 
				{
					collisionInfo = col, 
					kickPoint = col.contacts [0].point, 
					relativeVelocity = col.relativeVelocity, 
					kickElement = GetComponent<Rigidbody> (),
					punchingPower = b.punchingPower,
					ragdollSource =GetComponent<MimicBodyPart> ()
				});
			}
		}
	}
	void HandleObjectCollision(Collision col)
	{
	}
	public void TakeDownAttackReaction(Vector3 pushDirection)
	{
		bulletAbsorber.OnTakedown (pushDirection);
	}
	public void KatanaAttackReaction(Vector3 pushDirection)
	{
		bulletAbsorber.OnKatana (pushDirection);
	}
}

public class SimpleAIBulletAbsorber : MonoBehaviour
{
    SimpleAIEnemy owner;
    [HideInInspector]
    public SimpleKickParameters bulletImpactInfo;
    [HideInInspector]
    public SimpleKickParameters stunImpactInfo;

    void Start()
    {
        // Expects its parent to have a child named Mind that carries the SimpleAIEnemy.
        owner = transform.parent.Find("Mind").GetComponent<SimpleAIEnemy>();



    }

    // Update is called once per frame
    void Update()
    {
        
    }

	/// <summary>
	/// The impact is stored before any check, so the animation controller can use it even when the
	/// owner is not killed. A bullet without the Enemy name prefix kills the owner, and the bullet
	/// object is destroyed either way.
	/// </summary>
	internal void OnBulletEnter(SimpleKickParameters col)
	{
		bulletImpactInfo = col;
		Bullet bulletInstance = col.collisionInfo.gameObject.GetComponent<Bullet>();
		if (bulletInstance != null) {
			if (bulletInstance.name.Substring(0,"Enemy".Length) != "Enemy") {

				owner.Kill ();
				Destroy (bulletInstance.gameObject);

			} else {
				Destroy (bulletInstance.gameObject);
			}
		}
	}
    /// <summary>
    /// Same bullet handling as on the body parts, but for contacts on this object, using its own
    /// Rigidbody and MimicBodyPart.
    /// </summary>
    void OnCollisionStay(Collision col)
    {
        Bullet b = col.gameObject.GetComponent<Bullet>();
        if (b != null)
        {
            if (b.name.Substring(0, "Enemy".Length) != "Enemy")
            {
				OnBulletEnter (new SimpleKickParameters () 
				{
					collisionInfo = col, 
					kickPoint = col.contacts [0].point, 
					relativeVelocity = col.relativeVelocity, 
					kickElement = GetComponent<Rigidbody> (),
					punchingPower = b.punchingPower,
					ragdollSource =GetComponent<MimicBodyPart> ()
				});
            }
        }
        
    }
    void OnCollisionEnter(Collision col)
    {
        Bullet b = col.gameObject.GetComponent<Bullet>();
        if (b != null)
        {
            if (b.name.Substring(0, "Enemy".Length) != "Enemy")
            {
				OnBulletEnter (new SimpleKickParameters () 
				{
					collisionInfo = col, 
					kickPoint = col.contacts [0].point, 
					relativeVelocity = col.relativeVelocity, 
					kickElement = GetComponent<Rigidbody> (),
					punchingPower = b.punchingPower,
					ragdollSource =GetComponent<MimicBodyPart> ()
				});
            }
        }
    }
    void OnCollisionExit(Collision col)
    {
        Bullet b = col.gameObject.GetComponent<Bullet>();
        if (b != null)
        {
            if (b.name.Substring(0, "Enemy".Length) != "Enemy")
            {
				OnBulletEnter (new SimpleKickParameters () 
				{
					collisionInfo = col, 
					kickPoint = col.contacts [0].point, 
					relativeVelocity = col.relativeVelocity, 
					kickElement = GetComponent<Rigidbody> (),
					punchingPower = b.punchingPower,
					ragdollSource =GetComponent<MimicBodyPart> ()
				});
            }
        }
    }
	/// <summary>
	/// A takedown drops the weapon and stuns toward the push direction; a katana hit drops the
	/// weapon and kills.
	/// </summary>
	public void OnTakedown(Vector3 pushDirection)
	{
		owner.DropWeapon ();
        owner.Stun(pushDirection);
	}
	public void OnKatana(Vector3 pushDirection)
	{
		owner.DropWeapon ();
		owner.Kill ();
	}
	public void TakeDownAttackReaction(Vector3 pushDirection)
	{
        OnTakedown(pushDirection);
	}
	public void KatanaAttackReaction(Vector3 pushDirection)
	{
        OnKatana(pushDirection);
	}
	/// <summary>
	/// Stores the hit for AddStunImpact and stuns along the first contact's normal.
	/// </summary>
	public void ObjectHitReaction(SimpleKickParameters col)
	{
		owner.DropWeapon ();
		stunImpactInfo = col;
		owner.Stun (col.collisionInfo.contacts[0].normal);
	}
}
