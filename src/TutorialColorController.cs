/*
 * On Start, sets the "_Color" property on the material of each child renderer. Renderer.material
 * gives each renderer its own instance, so shared material assets are unchanged.
 */
using UnityEngine;

public class TutorialColorController : MonoBehaviour
{
    public Color color;
    // Use this for initialization
    private void Start()
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            Material material = renderer.material;
  
            material.SetColor("_Color", color);
        }
    }
}
