/*
 * Wraps a Unity Renderer with one MaterialWrapper per shared material slot, each built from a
 * definition in the MaterialDefinitions singleton. Its Renderer-like properties tolerate a null
 * Renderer. Awake runs Init, but Init stops, leaving IsInitialized false, while any slot has no
 * definition, so it can be called again later. AddRecordableProperty turns a property name into
 * records of material index, ID and type, and the Get* methods read values back through the
 * matching wrapper.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class RendererWrapper : MonoBehaviour
{
    public delegate void OnDisableDelegate();
    public delegate void OnEnableDelegate();

    public struct RecordableProperty
    {
        public int ID;
        public int MaterialIndex;
        public MaterialDefinition.MaterialPropertyType Type;
    }

    public OnDisableDelegate OnDisableRenderer;
    public OnEnableDelegate OnEnableRenderer;

    public bool RequiresUpdate { get; set; }
    public Renderer Renderer;
    public bool IsDestroyed { get; private set; }
    public bool IsInitialized { get { return initialized; } }
    public MaterialWrapper[] materials;
    /// <summary>
    /// Slot 0 only; it needs Init to have succeeded and the renderer to have at least one material.
    /// </summary>
    public MaterialWrapper material { get { return materials[0]; } }
    public Material sharedMaterial { get { return material.MaterialDefinition.Material; } }
    protected Material[] sharedMaterials;
    public List<RecordableProperty> RecordableProperties = new List<RecordableProperty>(); 
    protected bool initialized;

    public bool enabled
    {
        get { return Renderer != null && Renderer.enabled; }
        set
        {
            if (Renderer != null)
                Renderer.enabled = value;

            // The callbacks fire on every assignment, even when the value is unchanged.
            // Renderer.enabled is written again afterwards, so it ends equal to value even if a
            // callback changed it.
            if (value == false && OnDisableRenderer != null)
                OnDisableRenderer();
            else if (value == true && OnEnableRenderer != null)
                OnEnableRenderer();
            
            if (Renderer != null)
                Renderer.enabled = value;
        }
    }
    /// <summary>
    /// With no Renderer, reads return false or ShadowCastingMode.Off and writes are ignored.
    /// </summary>
    public bool castShadows { get { return Renderer != null && Renderer.castShadows; } set { if(Renderer != null)Renderer.castShadows = value; } }
    public ShadowCastingMode shadowCastingMode { get { return Renderer != null ? Renderer.shadowCastingMode : ShadowCastingMode.Off; } set { if (Renderer != null)Renderer.shadowCastingMode = value; } }
    public bool isVisible { get { return Renderer != null && Renderer.isVisible; } }

    public void Awake()
    {
        Init();
    }

    public void Init()
    {
        // A second call after success does nothing, and so does a call with no Renderer assigned.
        if (initialized || Renderer == null)
            return;

        // initialize all shared materials into material classes.
        Material[] sharedRendererMaterials = Renderer.sharedMaterials;
        // We need to make sure the required materials exist first before continuing.
        for(int i = 0; i < sharedRendererMaterials.Length; i++)
            if (MonoBehaviourSingleton<MaterialDefinitions>.Instance.GetDefinition(sharedRendererMaterials[i]) == null)
                return;

        // Both arrays match the slot count; sharedMaterials[i] caches the material that wrapper i
        // currently uses.
        sharedMaterials = new Material[Renderer.sharedMaterials.Length];
        materials = new MaterialWrapper[Renderer.sharedMaterials.Length];

        for (int i = 0; i < sharedRendererMaterials.Length; i++)
        {
            materials[i] = new MaterialWrapper(this);
            materials[i].Init(MonoBehaviourSingleton<MaterialDefinitions>.Instance.GetDefinition(sharedRendererMaterials[i]));
            sharedMaterials[i] = materials[i].GetCurrentMaterial();
        }

        initialized = true;
    }

    public void Destroy()
    {
        // The flag is set first so holders of this reference can see it. Unity removes the
        // component only at the end of the frame.
        IsDestroyed = true;
        Destroy(this);
    }

    public void OnEnable()
    {
        // Flags an update on re-enable only if Init has built the wrappers.
        if (materials != null)
            RequiresUpdate = true;
    }

    /// <summary>
    /// Needs a successful Init, since materials is null before it. A name found in several slots
    /// adds one record per slot, and calling twice adds duplicates.
    /// </summary>
    public void AddRecordableProperty(string name)
    {
        // Go through materials.
        for(int i = 0; i < materials.Length; i++)
        {
            // Get corresponding material properties.
            MaterialDefinition.MaterialPropertyDefinition property = materials[i].MaterialDefinition.GetProperty(name);

            if (property != null)
                RecordableProperties.Add(new RecordableProperty() { ID = property.ID, MaterialIndex = i, Type = property.Type });
        }
    }

    /// <summary>
    /// The record is passed by ref to avoid copying the struct; its Type is not checked against the
    /// getter used.
    /// </summary>
    public float GetFloat(ref RecordableProperty recordableProperty)
    {
        return materials[recordableProperty.MaterialIndex].GetFloat(recordableProperty.ID);
    }

    public Color GetColor(ref RecordableProperty recordableProperty)
    {
        return materials[recordableProperty.MaterialIndex].GetColor(recordableProperty.ID);
    }

    public Vector4 GetVector(ref RecordableProperty recordableProperty)
    {
        return materials[recordableProperty.MaterialIndex].GetVector(recordableProperty.ID);
    }

    public Texture GetTexture(ref RecordableProperty recordableProperty)
    {
        return materials[recordableProperty.MaterialIndex].GetTexture(recordableProperty.ID);
    }

    public Matrix4x4 GetMatrix(ref RecordableProperty recordableProperty)
    {
        return materials[recordableProperty.MaterialIndex].GetMatrix(recordableProperty.ID);
    }
}
