/*
 * Collects the materials of this object's renderers (plus those supplied by Referencer components)
 * and, each frame while active, pushes a chosen set of shader overrides onto them: fog, VR
 * loading, pass powers, skybox, ambient colours, vertex ripple, vertex flag and visibility. Each
 * effect has a bool that enables it and value fields that feed it. UpdateValues picks between
 * DependanceUpdate, which honours those bools, and ForceUpdate, which writes every requested group
 * regardless. The material list is filled only while playing, so in edit mode the update loops run
 * over an empty list unless materials were added by hand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class FogOverrider : MonoBehaviour
{
    /// <summary>
    /// Read only in Start; when set, each child renderer's materials are forced into instances
    /// before being collected.
    /// </summary>
    public bool forceMaterialInstantiate;
    /// <summary>
    /// Refreshed by Start and by ResetMaterialList; kept between calls but not used elsewhere in
    /// this class.
    /// </summary>
    protected Renderer[] renderers;

    public bool overrideFog;
    public bool overrideVRLoading;
    public float overrideVRLoadingProgress;
    public bool overridePass;
    public float overrideEightiesPassValue;
    public float overridePrototypePassValue;
    public float overrideRedvisionPassValue;
    public float overrideGoldenPassValue;
    public bool overrideSkybox;
    public bool overrideLocalAmbient;
    public bool overrideDynamicAmbient;
    public bool overrideVertexRipple;
    public float overrideVertexRipplePowerValue;
    public float overrideVertexRippleRadiusValue;
    public bool overrideVertexFlag;
    public float overrideVertexFlagPowerValue;
    public float overrideVertexFlagScaleValue;
    public bool overrideVisibility;
    public float overrideVisibilityValue;

    /// <summary>
    /// Target of every Apply call; duplicates are not filtered, so a material added twice just
    /// receives the same values twice.
    /// </summary>
    protected List<Material> materials = new List<Material>();
    /// <summary>
    /// Gates only the automatic per-frame update in Update; DependanceUpdate and ForceUpdate still
    /// work when called directly.
    /// </summary>
    public bool isOverriderActive = true;
    public Color overrideFogColor = Color.cyan;
    public float overrideFogPower = 1f;
    public float overrideFogScale = 200f;
    public float overrideRegularPassValue = 1f;
    public Color overrideSkyboxColor = Color.red;
    public Color overrideLocalAmbientColor = Color.black;
    public Color overrideDynamicAmbientColor = Color.black;
    public Vector3 overrideVertexRippleEpicentrumValue = Vector3.zero;

    public void ActivateOverrider(bool value)
    {
        isOverriderActive = value;
    }

    public void ResetMaterialList()
    {
        // Outside play mode the call leaves the list untouched, keeping the editor from filling it
        // with renderer material instances.
        if (Application.isPlaying)
        {
            // Clearing first makes this a full rebuild, so materials from renderers that were
            // removed drop out.
            materials.Clear();
            renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderer.materials hands back this renderer's own material instances, so the
                // overrides change only this object and not the shared assets.
                materials.AddRange(renderers[i].materials.ToList());
            }
            // Only components on this same object are searched, not its children, unlike the
            // renderer lookup above.
            Referencer[] referencers = transform.GetComponents<Referencer>();
            for (int i = 0; i < referencers.Length; i++)
            {
                materials.AddRange(referencers[i].GetMaterials());
            }
        }
    }

    public void AddMaterialToList(Material m)
    {
        materials.Add(m);
    }

    void Start()
    {
        // Instancing and list building happen only at runtime, matching ResetMaterialList.
        if (Application.isPlaying)
        {
            if (forceMaterialInstantiate)
            {
                renderers = GetComponentsInChildren<Renderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    MaterialUtils.ForceInstantiateMaterials(renderers[i]);
                }
            }
            // Runs after forced instancing so the list picks up the newly instanced materials.
            ResetMaterialList();
            // Starts with the skybox override off; ApplySkyboxOverride later switches it to 1, and
            // this class writes 0 again only here.
            Shader.SetGlobalFloat("_GlobalOverrideSkybox", 0f);
        }
    }

    /// <summary>
    /// Normal respects the per-effect bools, Force ignores them; any other mode value falls through
    /// without writing anything.
    /// </summary>
    public void UpdateValues(UpdateMode updateMode = UpdateMode.Normal)
    {
        if (updateMode == UpdateMode.Normal)
        {
            DependanceUpdate(FogOverriderEffectData.All);
        }
        else if (updateMode == UpdateMode.Force)
        {
            ForceUpdate(FogOverriderEffectData.All);
        }
    }

    public void ApplyFogOverride(Material mat)
    {
        mat.SetColor("_LocalFogColor", overrideFogColor);
        mat.SetFloat("_LocalFogPower", overrideFogPower);
        mat.SetFloat("_LocalFogScale", overrideFogScale);
    }

    public void ApplyVrLoadingOverride(Material mat)
    {
        mat.SetFloat("_GlobalVRLoadingProgress", overrideVRLoadingProgress);
    }

    public void ApplyClassicPassOverride(Material mat)
    {
        mat.SetFloat("_GlobalRegularPassPower", overrideRegularPassValue);
        mat.SetFloat("_GlobalEightiesPassPower", overrideEightiesPassValue);
        mat.SetFloat("_GlobalPrototypePassPower", overridePrototypePassValue);
        mat.SetFloat("_GlobalRedvisionPassPower", overrideRedvisionPassValue);
        mat.SetFloat("_GlobalGoldenPassPower", overrideGoldenPassValue);
    }

    /// <summary>
    /// Writes global shader values and ignores the material passed in, so it runs once per listed
    /// material with the same result, and not at all when the list is empty.
    /// </summary>
    public void ApplySkyboxOverride(Material mat)
    {
        Shader.SetGlobalColor("_GlobalOverrideSkyboxColor", overrideSkyboxColor);
        Shader.SetGlobalFloat("_GlobalOverrideSkybox", 1f);
    }

    public void ApplyLocalAmbientOverride(Material mat)
    {
        mat.SetColor("_LightLocalAmbient", overrideLocalAmbientColor);
    }

    public void ApplyDynamicAmbientOverride(Material mat)
    {
        mat.SetColor("_LocalDynamicConcreteAmbient", overrideDynamicAmbientColor);
    }

    public void ApplyVertexRippleOverride(Material mat)
    {
        mat.SetVector("_VertexRippleEpicentrum", overrideVertexRippleEpicentrumValue);
        mat.SetFloat("_VertexRipplePower", overrideVertexRipplePowerValue);
        mat.SetFloat("_VertexRippleRadius", overrideVertexRippleRadiusValue);
    }

    public void ApplyVertexFlagOverride(Material mat)
    {
        mat.SetFloat("_VertexFlagPower", overrideVertexFlagPowerValue);
        mat.SetFloat("_VertexFlagScale", overrideVertexFlagScaleValue);
    }

    public void ApplyVisibilityOverride(Material mat)
    {
        mat.SetFloat("_Visibility", overrideVisibilityValue);
    }

    /// <summary>
    /// An effect group is written only when its override bool is on and dataType is All or that
    /// group. Example: with overrideFog false, a call with Fog writes nothing, while one with
    /// VertexFlag and overrideVertexFlag true writes only the flag power and scale.
    /// </summary>
    public void DependanceUpdate(FogOverriderEffectData dataType)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            if (overrideFog && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.Fog))
            {
                ApplyFogOverride(materials[i]);
            }
            if (overrideVRLoading && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.VrLoading))
            {
                ApplyVrLoadingOverride(materials[i]);
            }
            if (overridePass && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.ClassicPass))
            {
                ApplyClassicPassOverride(materials[i]);
            }
            if (overrideSkybox && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.Skybox))
            {
                ApplySkyboxOverride(materials[i]);
            }
            if (overrideLocalAmbient && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.LocalAmbient))
            {
                ApplyLocalAmbientOverride(materials[i]);
            }
            if (overrideDynamicAmbient && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.DynamicAmbient))
            {
                ApplyDynamicAmbientOverride(materials[i]);
            }
            if (overrideVertexRipple && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.VertexRipple))
            {
                ApplyVertexRippleOverride(materials[i]);
            }
            if (overrideVertexFlag && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.VertexFlag))
            {
                ApplyVertexFlagOverride(materials[i]);
            }
            if (overrideVisibility && (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.Visibility))
            {
                ApplyVisibilityOverride(materials[i]);
            }
        }
    }

    /// <summary>
    /// Same dispatch as DependanceUpdate without the override bools. Example: with overrideFog
    /// false, a Fog call still writes the current fog colour, power and scale to every listed
    /// material.
    /// </summary>
    public void ForceUpdate(FogOverriderEffectData dataType)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.Fog)
            {
                ApplyFogOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.VrLoading)
            {
                ApplyVrLoadingOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.ClassicPass)
            {
                ApplyClassicPassOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.Skybox)
            {
                ApplySkyboxOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.LocalAmbient)
            {
                ApplyLocalAmbientOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.DynamicAmbient)
            {
                ApplyDynamicAmbientOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.VertexRipple)
            {
                ApplyVertexRippleOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.VertexFlag)
            {
                ApplyVertexFlagOverride(materials[i]);
            }
            if (dataType == FogOverriderEffectData.All || dataType == FogOverriderEffectData.Visibility)
            {
                ApplyVisibilityOverride(materials[i]);
            }
        }
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, where the list is normally empty.
    /// </summary>
    void Update()
    {
        if (isOverriderActive)
        {
            UpdateValues(UpdateMode.Normal);
        }
        // This ambient refresh runs every frame whether or not the overrider is active.
        if (SetLocalAmbient.Instance != null)
        {
            SetLocalAmbient.Instance.publicUpdate();
        }
    }

    /// <summary>
    /// Only stores the values; they reach the materials on the next Update if the overrider is
    /// active, or when an update method is called.
    /// </summary>
    public void SetVertexRippleEffect(bool isActive, Vector3 epicentrum, float power, float radius)
    {
        overrideVertexRipple = isActive;
        overrideVertexRippleEpicentrumValue = epicentrum;
        overrideVertexRipplePowerValue = power;
        overrideVertexRippleRadiusValue = radius;
    }
}
