/*
 * Abstract per-hand state holder; subclasses override Reset to clear it.
 */
using UnityEngine;

public abstract class HandActionComponent : MonoBehaviour
{
    public bool isActive = false;
    [SerializeField]
    public VrHandController handController;

    public virtual void Reset()
    {
    }
}
