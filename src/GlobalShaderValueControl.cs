using UnityEngine;

/// <summary>
/// Scene-wide shader values that do not come from the headset: the forced black skybox, the hub
/// room's red-light stage and the disconnect flag go to shader globals every frame, and the shared
/// materials other scripts hand out are kept here.
/// </summary>
public class GlobalShaderValueControl : MonoBehaviourSingleton<GlobalShaderValueControl>
{
    private const string GlobalZmianaSwiatelkaWCzerwienName = "_GlobalZmianaSwiatelkaWCzerwien";
    private const string GlobalIsDisconnectName = "_GlobalIsDisconnect";

    public bool forceBlackSkybox;
    /// <summary>
    /// Hub room stage, 1 to 7; lights turn red once it reaches their threshold.
    /// </summary>
    public float globalZmianaSwiatelkaWCzerwien;
    public bool GlobalIsDisconnect;

    public Material GlassInsideMaterial;
    public Material GoldenBulletMaterial;

    /// <summary>
    /// Starts set, so the first frame clears a black skybox left over from the previous scene.
    /// </summary>
    private bool skyboxForced = true;

    private void Update()
    {
        // The override is cleared only when the flag goes off, so a FogOverrider's own skybox
        // override is left alone the rest of the time.
        if (forceBlackSkybox)
        {
            Shader.SetGlobalColor(GlobalVRShaderValueControl.GlobalOverrideSkyboxColorName, Color.black);
            Shader.SetGlobalFloat(GlobalVRShaderValueControl.GlobalOverrideSkyboxName, 1f);
        }
        else if (skyboxForced)
        {
            Shader.SetGlobalFloat(GlobalVRShaderValueControl.GlobalOverrideSkyboxName, 0f);
        }
        skyboxForced = forceBlackSkybox;

        Shader.SetGlobalFloat(GlobalZmianaSwiatelkaWCzerwienName, globalZmianaSwiatelkaWCzerwien);
        Shader.SetGlobalFloat(GlobalIsDisconnectName, GlobalIsDisconnect ? 1f : 0f);
    }
}
