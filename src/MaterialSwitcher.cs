/*
 * Assigns the Red or Black material to every active Renderer on this object and its children,
 * through Renderer.material.
 */
using UnityEngine;

public class MaterialSwitcher : MonoBehaviour
{
    public Material Black;
    public Material Red;

    public void MaterialSwitch(bool red)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (red)
            {
                renderers[i].material = Red;
            }
            else
            {
                renderers[i].material = Black;
            }
        }
    }
}
