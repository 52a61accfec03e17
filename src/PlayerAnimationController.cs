/*
 * Feeds the animator a signed angle, in degrees, between a smoothed movement vector and a
 * smoothed, flattened facing direction, and deactivates itself unless a specific level is loaded.
 */
using UnityEngine;

public class PlayerAnimationController : MonoBehaviour
{
    public Transform weapon;

    Animator animator;

    private Vector3 smoothAgentVelocity;
    private Vector3 smoothAimDirection;
    
    void Start ()
    {
        animator = GetComponent<Animator>();
        if ((Application.loadedLevelName != "LevelTest#77 HackerRoom"))
        {
            this.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        Vector3 forward = transform.forward;
        forward.y = 0f;
        forward.Normalize();

        // Exponential smoothing: each frame keeps 75% of the old direction and adds 25% of the
        // current forward.
        smoothAimDirection *= 0.75f;
        smoothAimDirection += 0.25f * forward;

        // Vector3.Angle is unsigned, so the sign is taken from the Y of the cross product.
        float angle = Vector3.Angle(smoothAgentVelocity, smoothAimDirection) *
                      Mathf.Sign(Vector3.Cross(smoothAgentVelocity, smoothAimDirection).y);

        animator.SetFloat("AimMoveAngle", angle);
    }
}
