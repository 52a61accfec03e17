/*
 * Dissolves a sculpture. Play resets the shader's cutoff and color-swap values, removes its
 * NavMeshObstacle and MeshCollider, and starts the same effect on every descendant with this
 * component. Update waits out delay in unscaled time, ramps _ColorSwap from 0 to 1 over
 * effectTime, then sets the final values and destroys the object.
 */
using DG.Tweening;
using UnityEngine;

public class SculptureDisappearEffect : MonoBehaviour
{
    private Renderer renderer;

    private float elapsedTime = 0f;
    private bool play = false;

    private float delay = 0;
    private float effectTime = 1;

    public void Play(float effectTime = 1, float delay = 0)
    {
        this.play = true;
        this.delay = delay;
        this.effectTime = effectTime;
        this.renderer.material.SetFloat("_Cutoff", 1);
        this.renderer.material.SetFloat("_ColorSwapFlag", 0);
        this.renderer.material.SetFloat("_ColorSwap", 0);

        Destroy(base.gameObject.GetComponent<UnityEngine.AI.NavMeshObstacle>());
        Destroy(base.gameObject.GetComponent<MeshCollider>());

        // GetComponentsInChildren includes this object's own component, hence the self check.
        // Deeper descendants are reached both directly and through their parents, so Play can run
        // on them more than once.
        var children = base.gameObject.GetComponentsInChildren<SculptureDisappearEffect>();
        if (children != null)
        {
            for (int i = 0; i < children.Length; i++)
            {
                var child = children[i];
                if (child != this)
                {
                    child.Play(effectTime, delay);
                }
            }
        }
    }

    private void Start()
    {
        this.renderer = this.gameObject.GetComponent<Renderer>();
    }

    void Update()
    {
        if (this.play && this.delay <= 0)
        {
            this.elapsedTime += Time.unscaledDeltaTime;

            if (this.elapsedTime >= this.effectTime)
            {
                this.renderer.material.SetFloat("_Cutoff", 0);
                this.renderer.material.SetFloat("_ColorSwap", 1.5f);
                if (base.gameObject != null)
                {
                    Destroy(base.gameObject);
                }
            }
            else
            {
                // With effectTime 2 and 0.5 s elapsed, _ColorSwap is set to 0.25.
                this.renderer.material.SetFloat("_ColorSwap", this.elapsedTime / this.effectTime);
            }
        }
        else
        {
            this.delay -= Time.unscaledDeltaTime;
        }
    }
}
