/*
 * Swaps in a fadeable bullet material. After fadeDelay it fades _Color from opaque to transparent
 * white over fadeTime, then destroys the object.
 */
using UnityEngine;

public class FadeAndDestroyBullet : MonoBehaviour
{
    public float startTime;
    public float fadeDelay = 0.25f;
    public float fadeTime = 0.35f;

    void Start()
    {
        startTime = Time.time;
        this.gameObject.GetComponent<Renderer>().material = Resources.Load("Materials/BulletMaterialFadeable") as Material;
    }

    void Update()
    {
        if (Time.time - startTime > fadeDelay)
        {
            // With the defaults, at 0.425 s after Start progress is (0.425 - 0.25) / 0.35 = 0.5.
            float time = (Time.time - startTime - fadeDelay) / fadeTime;
            this.gameObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1, 1 - time));
            if (time > 1)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
