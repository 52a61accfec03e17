using UnityEngine;

/// <summary>
/// A local ambient light colour. The enabled one is the current local ambient: it sets the global
/// local ambient colour when it is enabled and on each publicUpdate.
/// </summary>
public class SetLocalAmbient : MonoBehaviour
{
    public static SetLocalAmbient Instance;

    public Color localAmbient = Color.black;

    private void OnEnable()
    {
        Instance = this;
        publicUpdate();
    }

    private void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void publicUpdate()
    {
        Shader.SetGlobalColor(GlobalVRShaderValueControl.LocalLightAmbientName, localAmbient);
    }
}
