/*
 * Fades the renderer's _Color to transparent red over fadeTime after fadeDelay, then destroys the
 * object.
 */
using UnityEngine;

public class FadeAndDestroy : MonoBehaviour {

    private float startTime;
    public float fadeDelay;
    public float fadeTime = 0.1f;

    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        if (Time.time - startTime > fadeDelay)
        {
            // With fadeDelay 0 and fadeTime 0.1, progress at 0.05 s is 0.5, giving alpha 0.5.
            float time = (Time.time - startTime - fadeDelay) / fadeTime;
            this.gameObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 0, 0, 1 - time));
            if (time > 1)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
