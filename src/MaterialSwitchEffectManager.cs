/*
 * Drives a set of MaterialSwitchEffect objects through a black or red transition.
 * StartSwitchEffect and StopSwitchEffect reset every effect and choose the direction. Each Update
 * then advances the graph from the first listed effect and sets IsSwitchingEffect while any effect
 * has Progress or HDRProgress above zero. Awake caches the two shader property IDs that the
 * effects write.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwitchEffectManager : MonoBehaviour
{
    public Material DstMaterial;
    public Material SrcMaterial;

    protected bool switchToBlack;
    protected bool switchToRed;

    public bool IsSwitchingEffect;
    public float Speed = 5;

    public AnimationCurve HDR = new AnimationCurve();

    public int HDRValueHandle { get; protected set; }
    public int BlackFocusValueHandle { get; protected set; }

    public float HDRAnimDelay = 3;

    public List<MaterialSwitchEffect> MaterialSwitchEffects = new List<MaterialSwitchEffect>();

    /// <summary>
    /// Maximum recursion depth of the red walk.
    /// </summary>
    private int GraphDepth = 5;

    public void Awake()
    {
        HDRValueHandle = Shader.PropertyToID("_HDRPhase");
        BlackFocusValueHandle = Shader.PropertyToID("_BlackFocus");
    }
    public void StartSwitchEffect()
    {
        for (int i = 0; i < MaterialSwitchEffects.Count; i++)
        {
            MaterialSwitchEffects[i].SetMaterialToSrcMaterial();
            MaterialSwitchEffects[i].Reset();
        }
        switchToBlack = true;
        switchToRed = false;
    }

    public void SetMaterialToDstMaterial()
    {
        for (int i = 0; i < MaterialSwitchEffects.Count; i++)
        {
            MaterialSwitchEffects[i].SetMaterialToDstMaterial();
        }
    }
    public void StopSwitchEffect()
    {
		for (int i = 0; i < MaterialSwitchEffects.Count; i++)
		{
			MaterialSwitchEffects[i].SetMaterialToDstMaterial();
			MaterialSwitchEffects[i].Reset();
		}
		switchToRed = true;
        switchToBlack = false;
    }

    /// <summary>
    /// MaterialSwitchEffects needs at least one element while a direction is set, since element 0
    /// is indexed. Effects that cannot be reached from it through ConnectedEffects never advance.
    /// </summary>
    public void Update()
    {
        if (switchToRed)
        {
            MaterialSwitchEffects[0].SwitchToRedUpdate(0, GraphDepth, null);
        }
        else if (switchToBlack)
        {
            MaterialSwitchEffects[0].SwitchToBlackUpdate(null);
        }

        bool anyEffectIsRunning = false;
        for (int i = 0; i < MaterialSwitchEffects.Count; i++)
        {
            MaterialSwitchEffect materialSwitchEffect = MaterialSwitchEffects[i];
            if (materialSwitchEffect.Progress > 0 || materialSwitchEffect.HDRProgress > 0)
            {
                anyEffectIsRunning = true;
                break;
            }
        }

        if (anyEffectIsRunning)
        {
            IsSwitchingEffect = true;
        }
        else
        {
            IsSwitchingEffect = false;
        }
    }
}
