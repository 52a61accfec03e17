/*
 * Detects the player's head entering environment geometry and fades the view to match. A trigger
 * sphere counts overlapping colliders on the Environment layer. Update plays the OutOfBoundsFade
 * effect forward when the count becomes positive and reversed when it returns to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities.CameraEffects;

public class VRHeadCollider : MonoBehaviour
{
    private SphereCollider _collider;
    private int _collidingObjectsCount;
    private bool _isFading;
    [SerializeField]
    private float _colliderRadius = 0.25f;
    public List<Collider> DebugCollidingObjects = new List<Collider>();

    public bool IsColliding
    {
        get { return _collidingObjectsCount > 0; }
    }

    void Start()
    {
        _collider = gameObject.AddComponent<SphereCollider>();
        _collider.isTrigger = true;
        _collider.radius = _colliderRadius;
        // A kinematic rigidbody lets the trigger receive enter and exit events against static
        // colliders without being moved by physics.
        var rigidBody = gameObject.AddComponent<Rigidbody>();
        rigidBody.isKinematic = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Environment"))
        {
            _collidingObjectsCount += 1;
            DebugCollidingObjects.Add(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Environment"))
        {
            _collidingObjectsCount -= 1;
            DebugCollidingObjects.Remove(other);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsColliding && !_isFading)
        {
            CameraEffectsManager.Instance["OutOfBoundsFade"].Play();
            // _isFading makes each direction play once per transition rather than every frame.
            _isFading = true;
        }
        else if (!IsColliding && _isFading)
        {
            _isFading = false;
            CameraEffectsManager.Instance["OutOfBoundsFade"].Play(Utilities.CameraEffects.PlayMode.Reversed);
        }
    }
}
