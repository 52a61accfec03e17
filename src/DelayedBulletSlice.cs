/*
 * Slows a bullet and disables its Bullet component. After a short delay it slices the bullet in
 * half along the stored tangent, triggers the player's shake reaction, then removes itself.
 */
using UnityEngine;

public class DelayedBulletSlice : MonoBehaviour {

    private float startTime;
    private Vector3 tangent;
    private float delayTime = 0.025f;

    public void Setup(Vector3 tangentVector, float delay)
    {
        delayTime = delay;
        tangent = tangentVector;
        startTime = Time.time;
        // Velocity is scaled to 20% on every axis, so (10, 0, -5) becomes (2, 0, -1).
        float ratio = 0.2f;
        this.gameObject.GetComponent<Rigidbody>().velocity = new Vector3(
            this.gameObject.GetComponent<Rigidbody>().velocity.x * ratio,
            this.gameObject.GetComponent<Rigidbody>().velocity.y * ratio,
            this.gameObject.GetComponent<Rigidbody>().velocity.z * ratio);
        this.gameObject.GetComponent<Bullet>().enabled = false;
    }

    void Update()
    {
        if (Time.time - startTime > delayTime)
        {
            this.gameObject.GetComponent<Bullet>().SliceInHalf(tangent, null);
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction();
            Destroy(this);
        }
    }
}
