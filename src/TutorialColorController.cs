using UnityEngine;

public class TutorialColorController : MonoBehaviour
{
    public Color color;
    // Use this for initialization
    private void Start()
    {
        Renderer[] meshes = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer mesh in meshes)
        {
            // Renderer.material creates a copy per renderer, so the shared material stays
            // untinted.
            Material material = mesh.material;
  
            material.SetColor("_Color", color);
        }
    }
}
