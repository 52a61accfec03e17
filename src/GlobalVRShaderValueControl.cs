/*
 * Publishes VR-wide shader values as global shader properties every frame: loading progress and
 * epicentre, both hand positions, the punch effect, a cubemap and a skybox fill factor. Hand
 * positions come from the tracked avatar when one exists; the remaining values come from this
 * component's fields, which other code can set through the static Instance. With
 * ExecuteInEditMode, Awake and Update also run in the editor, so the globals stay in step there
 * too.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class GlobalVRShaderValueControl : MonoBehaviour
{
    /// <summary>
    /// These names must match the shader property names; several of them are also written by
    /// FogOverrider on single materials.
    /// </summary>
    public const string GlobalVRLoadingProgressName = "_GlobalVRLoadingProgress";
    public const string GlobalVRLoadingEpicentrumName = "_GlobalVRLoadingEpicentrum";
    public const string GlobalRegularPassPowerName = "_GlobalRegularPassPower";

    public const string GlobalEightiesPassPowerName = "_GlobalEightiesPassPower";
    public const string GlobalPrototypePassPowerName = "_GlobalPrototypePassPower";
    public const string GlobalRedvisionPassPowerName = "_GlobalRedvisionPassPower";
    public const string GlobalGoldenPassPowerName = "_GlobalGoldenPassPower";
    public const string GlobalOverrideSkyboxColorName = "_GlobalOverrideSkyboxColor";
    public const string GlobalOverrideSkyboxName = "_GlobalOverrideSkybox";
    public const string LocalFogColorName = "_LocalFogColor";
    public const string LocalFogPowerName = "_LocalFogPower";
    public const string LocalFogScaleName = "_LocalFogScale";
    public const string LocalLightAmbientName = "_LightLocalAmbient";
    public const string LocalDynamicConcreteAmbientName = "_LocalDynamicConcreteAmbient";
    public const string VertexRippleEpicentrumName = "_VertexRippleEpicentrum";
    public const string VertexRipplePowerName = "_VertexRipplePower";
    public const string VertexRippleRadiusName = "_VertexRippleRadius";
    public const string VertexFlagPowerName = "_VertexFlagPower";
    public const string VertexFlagScaleName = "_VertexFlagScale";
    public const string VisibilityName = "_Visibility";
    public const string WorldSpaceRightHandPosName = "_WorldSpaceRightHandPos";
    public const string WorldSpaceLeftHandPosName = "_WorldSpaceLeftHandPos";
    public const string GlobalVRSciemPunchEffectPowerName = "_GlobalVRSciemPunchEffectPower";
    public const string GlobalVRSciemPunchTextureName = "_GlobalVRSciemPunchTexture";
    public const string GlobalVRSciemPunchViewDirName = "_GlobalVRSciemPunchViewDir";

    public const string GlobalPlatzCubemapName = "_GlobalPlatzCubemap";
    public const string SkyboxFillName = "_SkyboxFill";
    /// <summary>
    /// Number of frames the frame counter grows through before it is held.
    /// </summary>
    public const int SkyboxFillMaxFrameCount = 30;

    /// <summary>
    /// Set in Awake, so with several of these components the last one to wake becomes the instance.
    /// </summary>
    public static GlobalVRShaderValueControl Instance;

    public Cubemap GlobalPlatzCubemap;
    public Texture2D GlobalVRSciemPunchTexture;

    [Range(0f, 1f)]
    public float GlobalVRLoadingProgress=1f;
    public Vector4 GlobalVRLoadingEpicentrum=new Vector4(0f,0f,0f,0f);
    public Vector4 GlobalVRRightHandEpicentrum = new Vector4(0f, 0f, 0f, 0f);
    public Vector4 GlobalVRLeftHandEpicentrum = new Vector4(0f, 0f, 0f, 0f);

    [Range(0f, 1f)]
    public float GlobalVRSciemPunchEffectPower;
    public Vector4 GlobalVRSciemPunchViewDir = new Vector4(1f, 0f, 0f, 0f);


    [HideInInspector]
    public float LoadingProgressUpdatedExternally=1f;

    private int frameCount=0;
    private float loadingProgressSmoothedValue=1f;

    void ClearingBuffersBeforeRenderingBecauseUnityIsRetarded(Camera cam)
    {
        CommandBuffer b = null;
        b = new CommandBuffer();
        b.name = "Unity 5.4 is retarded and it does not clear buffers before rendering";
        b.ClearRenderTarget(true, true, Color.black);
        cam.AddCommandBuffer(CameraEvent.BeforeDepthTexture, b);
    }

    void Awake()
    {

        Instance = this;
        frameCount = 0;
    }

    
    void Update()
    {
        // Without an avatar the hand vectors keep their last values, or the zero defaults.
        if (VrTrackingSystem.Avatar!=null)
        {
            GlobalVRRightHandEpicentrum = VrTrackingSystem.Avatar.RightHand.position;
            GlobalVRLeftHandEpicentrum = VrTrackingSystem.Avatar.LeftHand.position;
        }
        
    
        // The clamped value is written back to the field, so anything reading it later also sees a
        // value in 0 to 1.
        GlobalVRLoadingProgress = Mathf.Clamp01(GlobalVRLoadingProgress);
        Shader.SetGlobalFloat(GlobalVRLoadingProgressName, GlobalVRLoadingProgress);
        Shader.SetGlobalVector(GlobalVRLoadingEpicentrumName, GlobalVRLoadingEpicentrum);
        Shader.SetGlobalVector(WorldSpaceRightHandPosName, GlobalVRRightHandEpicentrum);
        Shader.SetGlobalVector(WorldSpaceLeftHandPosName, GlobalVRLeftHandEpicentrum);

        Shader.SetGlobalFloat(GlobalVRSciemPunchEffectPowerName, GlobalVRSciemPunchEffectPower);
        Shader.SetGlobalTexture(GlobalVRSciemPunchTextureName, GlobalVRSciemPunchTexture);
        // Only the direction is sent; a zero vector normalises to zero.
        Shader.SetGlobalVector(GlobalVRSciemPunchViewDirName, GlobalVRSciemPunchViewDir.normalized);

        Shader.SetGlobalTexture(GlobalPlatzCubemapName, GlobalPlatzCubemap);
        // Both operands are ints, so this is integer division: frames 0 through 29 send 0, and
        // from frame 30 on it sends 1.
        Shader.SetGlobalFloat(SkyboxFillName, frameCount / SkyboxFillMaxFrameCount);
        
        // Holding the counter at 30 keeps the division at 1 and stops the counter from growing
        // without limit.
        frameCount++;
        if (frameCount>SkyboxFillMaxFrameCount)
        {
            frameCount = SkyboxFillMaxFrameCount;
        }

    }
}
