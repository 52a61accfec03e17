using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of everything a hand can hold. Every enabled pickup is listed in CurrentlyActivePickups,
/// where the picking system looks for the one in reach; a hand taking it calls OnPickup, letting
/// go calls OnDrop.
/// </summary>
public class Pickup : MonoBehaviour
{
    public static List<Pickup> CurrentlyActivePickups = new List<Pickup>();

    public delegate void DropDelegate(Pickup pickup);

    /// <summary>
    /// Called with this pickup each time a hand lets go of it.
    /// </summary>
    public DropDelegate onDrop;

    /// <summary>
    /// Offset from the pivot to the point that reach is measured to.
    /// </summary>
    [Header("Pickup")]
    public Vector3 pickupCenter;
    public bool Undroppable;

    /// <summary>
    /// Thrown with the hand's motion however slowly the hand moves.
    /// </summary>
    public bool specialThrow;

    /// <summary>
    /// Flies without gravity after a fast throw until it first touches something.
    /// </summary>
    public bool aerodynamic;

    /// <summary>
    /// The pyramid that leads to the next level; punches and level scripts leave it whole.
    /// </summary>
    public bool IsPyramid;
    public bool overridePickupDistance;
    public float ownPickupDistance;
    public GameObject crashOnThrowParticles;

    private Rigidbody cachedRigidbody;

    public bool IsPickedUp { get; protected set; }

    /// <summary>
    /// The hand controller holding this pickup, null while nothing holds it.
    /// </summary>
    public TouchController Holder { get; private set; }

    /// <summary>
    /// Looked up again once the cached body is gone, as after a weapon was stuck to an enemy and
    /// got a new body on detach.
    /// </summary>
    public Rigidbody Rigidbody
    {
        get
        {
            if (cachedRigidbody == null)
            {
                cachedRigidbody = GetComponent<Rigidbody>();
            }
            return cachedRigidbody;
        }
        set { cachedRigidbody = value; }
    }

    public virtual void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
    }

    public virtual void OnEnable()
    {
        if (!CurrentlyActivePickups.Contains(this))
        {
            CurrentlyActivePickups.Add(this);
        }
    }

    private void OnDisable()
    {
        CurrentlyActivePickups.Remove(this);
    }

    /// <summary>
    /// Asked every frame that the pickup is in reach; kinds with a highlight override it.
    /// </summary>
    public virtual void AvailablePickupEffectFadeIn()
    {
    }

    /// <summary>
    /// A null controller means the pickup was taken without a hand. Components on the object get
    /// OnPickupMessage.
    /// </summary>
    public virtual void OnPickup(TouchController controller)
    {
        IsPickedUp = true;
        Holder = controller;
        SendMessage("OnPickupMessage", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void OnDrop()
    {
        IsPickedUp = false;
        Holder = null;
        if (onDrop != null)
        {
            onDrop(this);
        }
    }

    /// <summary>
    /// Spawns the particles at the pickup, turned from up to the given normal. A null prefab
    /// spawns nothing.
    /// </summary>
    protected void SpawnParticles(GameObject particlesPrefab, Vector3 normal)
    {
        if (particlesPrefab != null)
        {
            StaticParticles.InstantiateParticles(particlesPrefab, transform.position, Quaternion.FromToRotation(Vector3.up, normal));
        }
    }
}
