/*
 * Requires a CapsuleCollider and checks whether objects entering its trigger are on the Debris
 * layer.
 */
using UnityEngine;

[AddComponentMenu("GALLARIX/Player/Player Debris Reaction")]
[RequireComponent(typeof(CapsuleCollider))]
public class PlayerDebrisReaction : MonoBehaviour {
    [SerializeField]
    private AnimationCurve curve;
    private float lastShakeGlowTime;
    public void Start()
    {
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Debris"))
        {
        }
    }
}
