using UnityEngine;

/// <summary>
/// Holds the quality-related effect components for other code through the static Instance; the last
/// one to wake wins.
/// </summary>
public class QualityEffectReferencer : MonoBehaviour {
    public static QualityEffectReferencer Instance;
    public MonoBehaviour AAEffectComponent;
    public MonoBehaviour GammaEffectComponent;
    public MonoBehaviour ChromaticAberrationEffect;
    public MonoBehaviour BlitRenderTextureEffect;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
