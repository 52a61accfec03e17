using UnityEngine;

/// <summary>
/// The player's hand model: HandState holds the animator's Hover pose while a pickup is in reach;
/// Throw, Punch and Grab play once.
/// </summary>
public class PlayerHand : MonoBehaviour
{
    public enum State
    {
        Idle,
        Hover
    }

    public Animator animator;
    private State handState;

    public State HandState
    {
        get { return handState; }
        set
        {
            handState = value;
            animator.SetBool("Hover", value == State.Hover);
        }
    }

    private void Awake()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
    }

    public void Throw()
    {
        animator.SetTrigger("Throw");
    }

    public void Punch()
    {
        animator.SetTrigger("Punch");
    }

    public void Grab()
    {
        animator.SetTrigger("Grab");
    }
}
