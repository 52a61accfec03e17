using UnityEngine;

/// <summary>
/// A level selector in the hub: the pyramid under it loads LevelName when the player picks it up,
/// and its model shows FinishedMaterial once the level counts as done in the current challenge.
/// </summary>
public class LevelSelect : MonoBehaviour
{
    /// <summary>
    /// Set when a level is loaded from a selector; the challenge manager reads and clears it when
    /// that level's scene has loaded.
    /// </summary>
    public static bool LevelLoaded;

    public string LevelName;
    public Material FinishedMaterial;

    private Renderer model;
    private Material defaultMaterial;

    private void Awake()
    {
        model = GetComponentInChildren<Renderer>();
        defaultMaterial = model.sharedMaterial;
    }

    public void Initialize()
    {
        foreach (var pyramid in GetComponentsInChildren<ThrowableItem>(true))
        {
            pyramid.LevelName = LevelName;
        }
    }

    public void SwitchMaterial(bool finished)
    {
        model.sharedMaterial = finished ? FinishedMaterial : defaultMaterial;
    }
}
