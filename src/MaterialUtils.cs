using UnityEngine;

/// <summary>
/// Helpers for renderer materials.
/// </summary>
public static class MaterialUtils
{
    /// <summary>
    /// Gives the renderer its own copy of each of its materials, so changes to them touch no other
    /// renderer.
    /// </summary>
    public static void ForceInstantiateMaterials(Renderer renderer)
    {
        Material[] materials = renderer.sharedMaterials;
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = new Material(materials[i]);
        }
        renderer.sharedMaterials = materials;
    }
}
