/*
 * On Awake in play mode, sets the _HDRscale float to overrideEmission on each material of this
 * object's renderers and their children's renderers whose name contains emission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmissionOverrider : MonoBehaviour
{
    public float overrideEmission = 1f;
    private System.Collections.Generic.IList<Material> materialArray;

    void Start()
    {
    }

    void Awake()
    {
        if (Application.isPlaying)
        {
            Renderer[] rArr = gameObject.GetComponentsInChildren<Renderer>();
            List<Material> mArr = new List<Material>();

            foreach (Renderer r in rArr)
            {
                Material[] rms = r.materials;

                foreach (Material m in rms)
                {
                    // The match is case-sensitive, so a material named Emission is left unchanged.
                    if (m.name.Contains("emission"))
                    {
                        m.SetFloat("_HDRscale", overrideEmission);
                    }
                }
            }
        }
    }

    void Update()
    {
    }
}
