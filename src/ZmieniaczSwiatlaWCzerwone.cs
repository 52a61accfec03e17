/*
 * Polls a global shader value every frame. While the value is below threshold, the normal decal
 * controller stays enabled. Once it reaches threshold, the attached Light turns red, the red decal
 * controller replaces the normal one, and polling stops.
 */
using UnityEngine;

public class ZmieniaczSwiatlaWCzerwone : MonoBehaviour
{
    /// <summary>
    /// Set when the threshold is reached; after that Update does nothing, so a later drop in the
    /// value never reverts the change.
    /// </summary>
    bool wasChecked = false;

    public bool zmieniajShaderDecalController;
    public ShaderDecalController normalDecalController;
    public ShaderDecalController redDecalController;

    public float threshold = 3f;


    void Update()
    {
        if ( !wasChecked )
        {
            // Both decal controllers must be assigned even when zmieniajShaderDecalController is
            // false, or the light never turns red.
            if (MonoBehaviourSingleton<GlobalShaderValueControl>.Instance != null &&
                normalDecalController != null &&
                redDecalController != null )
            {
                if ( MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.globalZmianaSwiatelkaWCzerwien >= threshold )
                {
                    wasChecked = true;
                    Light light = GetComponent<Light> ();

                    if (light != null) {
                        light.color = Color.red;
                    }

                    if (zmieniajShaderDecalController)
                    {
                        normalDecalController.enabled = false;
                        redDecalController.enabled = true;
                    }
                } else
                {
                    if (zmieniajShaderDecalController)
                    {
                        normalDecalController.enabled = true;
                        redDecalController.enabled = false;
                    }
                }
            }
        }
    }
}
