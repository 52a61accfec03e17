using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's own hit sphere around this transform. Bodies registered with it, such as bullets
/// fired near the player, are tested every physics step along the whole path they moved since the
/// last one, so a fast bullet cannot pass through; one that touches the sphere kills the player.
/// </summary>
public class CustomCollider : MonoBehaviour
{
    public float radius = 0.2f;

    private readonly Dictionary<GameObject, Vector3> bodies = new Dictionary<GameObject, Vector3>();

    public Vector3 Center
    {
        get { return transform.position; }
    }

    public void RegisterBody(GameObject body)
    {
        bodies[body] = body.transform.position;
    }

    /// <summary>
    /// A body that is gone or switched off, as a pooled bullet is when returned, is dropped; so is a
    /// bullet switched off while a blade slices it.
    /// </summary>
    private void FixedUpdate()
    {
        foreach (GameObject body in bodies.Keys.ToList())
        {
            if (body == null || !body.activeInHierarchy || (body.GetComponent<Bullet>() != null && !body.GetComponent<Bullet>().enabled))
            {
                bodies.Remove(body);
                continue;
            }
            Vector3 from = bodies[body];
            Vector3 to = body.transform.position;
            if (IsPathTouching(from, to))
            {
                bodies.Remove(body);
                MonoBehaviourSingleton<PlayerActionsBase>.Instance.Kill(to, false, false, false);
                continue;
            }
            bodies[body] = to;
        }
    }

    private bool IsPathTouching(Vector3 from, Vector3 to)
    {
        Vector3 path = to - from;
        float t = path.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(Center - from, path) / path.sqrMagnitude) : 0f;
        return (from + path * t - Center).magnitude <= radius;
    }
}
