/*
 * Tracks moving tagged bodies that enter this object's trigger and raises OnExactCollision when
 * one of them sits inside a cylinder set by exactRadius, exactHeight and centerY. OnTriggerEnter
 * and RegisterBullet add to the shared _bodies list, OnTriggerExit removes from it, and
 * FixedUpdate drops null entries now and then. Each frame Update tests the listed bodies with
 * CheckCapsuleCollision and stops at the first tagged hit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ExactCyllinderCollisionChecker : MonoBehaviour
{
    public delegate void ExactCollisionDelegate(GameObject go);
    public event ExactCollisionDelegate OnExactCollision;

    public List<string> Tags = new List<string>();
    public List<GameObject> _bodies;
    public float exactRadius = 0.2f;
    public float exactHeight = 1.4f;
    public float centerY = 0.0f;

    private int waiter = 5;
    private Collider _capsule;
    void Start ()
    {
        _bodies = new List<GameObject>();
        // Prefers a SphereCollider and falls back to a CapsuleCollider.
        _capsule = gameObject.GetComponent<SphereCollider>();
        if (_capsule == null)
        {
            _capsule = gameObject.GetComponent<CapsuleCollider>();
        }
    }

    void Update()
    {
        Vector3 checkerPosition = transform.position;
        // At most one event fires per frame, because the loop returns on the first tagged body
        // inside the cylinder. A hit on a disabled Bullet also ends the frame's scan, with no
        // event.
        for (int i = 0; i < _bodies.Count; i++)
        {
            if(_bodies[i] == null) continue;
            Vector3 bodyPosition = _bodies[i].transform.position;
            if (CheckCapsuleCollision(bodyPosition, checkerPosition))
            {
                if (Tags.Any(_bodies[i].CompareTag))
                {
                    if (_bodies[i].GetComponent<Bullet>() != null && _bodies[i].GetComponent<Bullet>().enabled == false)
                    {
                        return;
                    }
                    if (OnExactCollision != null)
                    {
                        OnExactCollision(_bodies[i]);
                    }

                    return;
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Counts down from 5, then restarts at 10, so cleanup runs on the sixth fixed step and
        // every eleventh one after. List.Remove takes out only the first null entry each time.
        waiter--;
        if (waiter < 0)
        {
            _bodies.Remove(null);
            waiter = 10;
        }
    }

    /// <summary>
    /// Cylinder around bodyPos lifted by centerY. Inside when the XZ distance is below
    /// exactRadius and the vertical offset is below half of exactHeight, which is 0.2 and 0.7 by
    /// default.
    /// </summary>
    private bool CheckCapsuleCollision(Vector3 bodyPos, Vector3 checkerPos)
    {
        // Example with the defaults: body at (0,0,0) and checker at (0.1,0.5,0.1) gives an XZ
        // distance of about 0.141, which is below 0.2, and a vertical offset of 0.5, which is
        // below 0.7, so the result is true.
        if (Vector2.Distance(new Vector2(bodyPos.x, bodyPos.z), new Vector2(checkerPos.x, checkerPos.z)) < exactRadius &&
        Mathf.Abs(checkerPos.y - (bodyPos.y + centerY)) < exactHeight * 0.5f)
        {
            return true;
        }

        return false;
    }

    void OnTriggerEnter(Collider col)
    {
        // Only tagged objects with a Rigidbody moving faster than 0.2 units per second are listed.
        // There is no Contains check, so a body that enters again is listed twice.
        if (Tags.Any(col.CompareTag) && col.gameObject.GetComponent<Rigidbody>() != null)
        {
            if (col.gameObject.GetComponent<Rigidbody>().velocity.magnitude > 0.2f)
            {
                _bodies.Add(col.gameObject);
            }
        }
    }

    public void RegisterBullet(GameObject bullet)
    {
        // Skips the tag and velocity filters, but Update still checks the tag before raising the
        // event.
        _bodies.Add(bullet);
    }

    void OnTriggerExit(Collider col)
    {
        if (_bodies.Contains(col.gameObject))
        {
            // RemoveAll clears every copy of the object, including duplicates.
            _bodies.RemoveAll(x => x == col.gameObject);
        }
    }
}
