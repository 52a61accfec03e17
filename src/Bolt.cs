using UnityEngine;

/// <summary>
/// A thrown blade flying as a bolt. The enemy part it passes through reads its velocity to be
/// pushed along, then has the blade stuck in it: at the part's KatanaSnap when it has one,
/// otherwise where the blade entered.
/// </summary>
public class Bolt : MonoBehaviour
{
    private Rigidbody body;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    public Vector3 GetVelocity()
    {
        return body.velocity;
    }

    /// <summary>
    /// The blade stops flying and colliding and from then on moves with the part.
    /// </summary>
    public void AttachKatanaToBodyPart(GameObject bodyPart)
    {
        body.velocity = Vector3.zero;
        body.isKinematic = true;
        foreach (Collider c in GetComponentsInChildren<Collider>())
        {
            c.enabled = false;
        }
        EvneTiaBodyPart part = bodyPart.GetComponent<EvneTiaBodyPart>();
        if (part != null && part.KatanaSnap != null)
        {
            transform.SetParent(part.KatanaSnap.transform);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
        else
        {
            transform.SetParent(bodyPart.transform, true);
        }
        enabled = false;
    }
}
