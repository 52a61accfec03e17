/*
 * Flies an object along an ordered set of points, moving one neighbouring index at a time toward
 * the point that scores best against the player. Start collects the children of
 * HelicopterPointsFolder in sibling order, so that order sets the route. Each Update first moves
 * the object, then picks a new ideal point.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Helicopter : MonoBehaviour
{

    public Transform HelicopterPointsFolder;
    private List<Transform> Points;
    private int CurrentPointIndex;
    private int IdealPointIndex;
    private Transform player;
    public LayerMask eyesightLayers;
    float idealPointReevaluationDelay;
    // Use this for initialization
    void Start()
    {
        Points = new List<Transform>();
        // The folder needs at least one child, because GoToPoint indexes Points from the first
        // frame.
        for (int i = 0; i < HelicopterPointsFolder.childCount; i++)
        {
            Points.Add(HelicopterPointsFolder.GetChild(i));
        }

        player = MonoBehaviourSingleton<PlayerActionsBase>.Instance.transform;
    }

    



    // Update is called once per frame
    void Update()
    {
        GoToPoint();
        ReevaluateIdealPoint();
    }

    void ReevaluateIdealPoint()
    {
        idealPointReevaluationDelay -= Time.deltaTime;
        idealPointReevaluationDelay = -1;
        if (idealPointReevaluationDelay < 0)
        {


            idealPointReevaluationDelay = UnityEngine.Random.Range(0.03f, 0.05f);
            //Check which is ideal based on chances to reach player
            List<float> chances = new List<float>();
            // The score splits equally between line of sight and closeness. A visible point 5
            // units away scores 0.5 + 0.375 = 0.875; a hidden point 20 or more units away scores
            // 0.
            for (int i = 0; i < Points.Count; i++)
            {
                Transform p = Points[i];
                float VisibilityWeight = 0;
                float distanceWeight = 0;
                if (IsPlayerVisibleFromPoint(p.position))
                {
                    VisibilityWeight = 1;
                }
                float safeDistance = 20;
                distanceWeight = ((safeDistance - Mathf.Clamp((p.position - player.position).magnitude, 0, safeDistance)) / safeDistance);
                float chance = distanceWeight * 0.5f + VisibilityWeight * 0.5f;
                chances.Add(chance);
            }

            {
                float maxchance = -1999;
                for (int i = 0; i < chances.Count; i++)
                {
                    // Strict comparison keeps the lowest index among equal scores.
                    if (chances[i] > maxchance)
                    {
                        maxchance = chances[i];
                        IdealPointIndex = i;
                    }
                }
            }
        }
    }

    private bool IsPlayerVisibleFromPoint(Vector3 point)
    {
        RaycastHit hit;
        // A ray is cast from the point toward the player, up to 1999 units, against
        // eyesightLayers. It counts as a sighting only when the first hit is the player itself or
        // a direct child of the player.
        bool rayHit = Physics.Raycast(point, (player.position - point).normalized, out hit, 1999, eyesightLayers);
        if (rayHit)
        {
            if (hit.collider.transform == player || hit.collider.transform.parent == player)
            {
                return true;
            }
        }
        return false;
    }

    public void GoToPoint()
    {
        Transform point = Points[CurrentPointIndex];
        float speed = 15;
        Vector3 direction = ((point.position - transform.position));
        // The step per second equals the remaining offset, capped at 15 units. At 30 units away it
        // moves 15 per second; at 6 away it moves 6 per second, so it slows as it closes in.
        if (direction.magnitude > speed)
        {
            direction.Normalize();
            direction *= speed;
        }

        transform.position += direction * Time.deltaTime;

        // Within 4 units it steps one index toward the ideal point, so it passes through every
        // point in between rather than jumping to the ideal one.
        if (ReachedCurrentPoint())
        {
            if (IdealPointIndex > CurrentPointIndex)
                CurrentPointIndex++;
            else
            if (IdealPointIndex < CurrentPointIndex)
                CurrentPointIndex--;
        }

    }

    bool ReachedCurrentPoint()
    {
        return Vector3.Distance(transform.position, Points[CurrentPointIndex].position) < 4;
    }
}
