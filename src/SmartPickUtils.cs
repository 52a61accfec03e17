/*
 * Picks one component from a list by comparing each candidate's offset position with a picker
 * position and an aim direction, and finds an enemy for a hand by running that pick twice.
 * SmartCast walks the list once, skips excluded entries, and keeps the candidate that passes the
 * angle and distance limits under the chosen priority. GetHandTargetEnemy gathers the enemies
 * under Folders.AI and retries with a doubled angle when the first pass finds none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class SmartPickUtils
{
    /// <summary>
    /// Returns true and sets target when some entry passed; otherwise target is null and the result
    /// is false. Vector3.Angle is never negative, so Mathf.Abs has no effect and angleTreshold acts
    /// as an exclusive cone half-angle in degrees. A null list gives false, and a null exclude set
    /// excludes nothing.
    /// </summary>
    public static bool SmartCast<TComp>(out TComp target, IList<TComp> targetsCollection, HashSet<Component> excludeCollection, Vector3 pickDirection, Vector3 pickerPosition, float angleTreshold, float maxDistance, Vector3 offset, CheckPriority checkType) where TComp:Component
    {
        TComp t = null;
        float smallestAngle = Mathf.Infinity;
        float smallestDistance = Mathf.Infinity;
        if (targetsCollection != null)
        {
            for (int i = 0; i < targetsCollection.Count; i++)
            {
                if (excludeCollection == null || !excludeCollection.Contains(targetsCollection[i]))
                {
                    float distance = Vector3.Distance(targetsCollection[i].transform.position + offset, pickerPosition);
                    float angle = Vector3.Angle(targetsCollection[i].transform.position + offset - pickerPosition, pickDirection);
                    switch (checkType)
                    {
                        case CheckPriority.DistanceOverAngle:
                            // DistanceOverAngle replaces the best only with a candidate that is
                            // both nearer and narrower. A best at 1 m and 10 degrees is not
                            // replaced by one at 0.5 m and 15 degrees, but in the reverse order
                            // the 0.5 m one is kept, so list order matters.
                            if (distance < smallestDistance && distance <= maxDistance && Mathf.Abs(angle) < angleTreshold && angle < smallestAngle)
                            {
                                smallestAngle = angle;
                                t = targetsCollection[i];
                                smallestDistance = distance;
                            }
                            break;
                        case CheckPriority.AngleOverDistance:
                            // AngleOverDistance keeps the narrowest angle within maxDistance;
                            // smallestDistance is recorded but not tested in this branch.
                            if (Mathf.Abs(angle) < angleTreshold && angle < smallestAngle && distance <= maxDistance)
                            {
                                smallestAngle = angle;
                                t = targetsCollection[i];
                                smallestDistance = distance;
                            }
                            break;
                    }

                }
            }
        }

        target = t;
        return target != null;
    }

    /// <summary>
    /// The aim runs from the hand controller's own position along the forward of its
    /// CurrentController transform. Both passes use unlimited distance, so only the angle filters.
    /// The result is null when Folders.AI is null or no enemy falls in the doubled cone.
    /// </summary>
    public static EvneTiaController GetHandTargetEnemy(VrHandController handController, float enemyPickingAngleThreshold, Vector3 targetOffset, CheckPriority priority = CheckPriority.DistanceOverAngle)
    {
		if(Folders.AI != null)
		{
			EvneTiaController[] enemies = Folders.AI.GetComponentsInChildren<EvneTiaController>();

			Transform handTransform = handController.CurrentController.transform;
			Vector3 pickDirection = handTransform.forward;
			EvneTiaController t = null;
			SmartCast(out t, enemies, null, pickDirection, handController.transform.position, enemyPickingAngleThreshold, Mathf.Infinity, targetOffset, priority);
			if (t != null)
			{
				return t;
			}
			// Fallback pass: a 20 degree threshold becomes 40 degrees here.
			float angleOverTreshold = enemyPickingAngleThreshold * 2.0f;
			SmartCast(out t, enemies, null, pickDirection, handController.transform.position, angleOverTreshold, Mathf.Infinity,targetOffset, priority);
			return t;
		} else
		{
			return null;
		}
        
    }
}
