/*
 * Fills in the hand controller from a parent and the Animator from this object when the inspector
 * leaves them unset.
 */
using UnityEngine;

public class HandAnimationComponent : MonoBehaviour 
{
    public VrHandController controller;
    public Animator animator;

    void Start()
    {
        if(controller == null)
        {
            controller = GetComponentInParent<VrHandController>();
        }

        if(animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }
}
