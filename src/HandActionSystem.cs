/*
 * Abstract base for hand action behaviours, tagged with an action type.
 */
using UnityEngine;

public abstract class HandActionSystem : MonoBehaviour
{
    protected bool isEnabled;
    [HideInInspector]
    public HandActionType actionType;

    public virtual void Reset()
    {
    }
}
