/*
 * Counts up Duration seconds (0.85 by default), then destroys TrainFakeCollider and removes this
 * component.
 */
using UnityEngine;

public class OnTrainAnimationEnd : MonoBehaviour
{
    public GameObject TrainFakeCollider;
    public float Duration=.85f; 
    float time = 0f;

    void Update () {
        time += Time.deltaTime;
        if(time>= Duration) {
            Destroy(TrainFakeCollider);
            Destroy(this);
        }
    }
}
