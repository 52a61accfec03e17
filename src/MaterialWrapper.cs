/*
 * Wraps the material of one renderer. Reads use the definition's shared material until a value is
 * set, and a private copy after that. The first setter call creates the copy via
 * GetMaterialInstance and flags the RendererWrapper for update; Reset and OnDestroy destroy it.
 * Custom properties listed in the MaterialDefinition are also kept as C# values, which getters
 * return instead of the material's value, and Init rebuilds them with their defaults. SetMaterial
 * or Init must run before any getter or setter, because those use MaterialDefinition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialWrapper
{
    public RendererWrapper RendererWrapper;
    public MaterialDefinition MaterialDefinition;
    public Material MaterialInstance;

    /// <summary>
    /// Keyed by shader ID; holds only the current definition's custom properties.
    /// </summary>
    protected Dictionary<int, CustomMaterialProperty> customMaterialProperties = new Dictionary<int, CustomMaterialProperty>();

    public MaterialWrapper(RendererWrapper rendererWrapper)
    {
        this.RendererWrapper = rendererWrapper;
    }

    public Material GetCurrentMaterial()
    {
        if (MaterialInstance == null)
        {
            return this.MaterialDefinition.Material;
        }
        else
        {
            return this.MaterialInstance;
        }
    }

    public bool IsDefault
    {
        get
        {
            return MaterialInstance == null;
        }
    }

    /// <summary>
    /// When the registry returns null, which happens when IgnoreNoMaterialDefinitionError is set
    /// and the material is unknown, the wrapper keeps its previous definition.
    /// </summary>
    public void SetMaterial(Material material)
    {
        MaterialDefinition materialDefinition = MaterialDefinitions.Instance.GetDefinition(material);

        if (materialDefinition != null)
        {
            Init(materialDefinition);
        }
    }

    /// <summary>
    /// Custom IDs must be unique, since Add throws on a repeat. Reset runs last so that any
    /// instance copied from the previous definition's material is destroyed.
    /// </summary>
    public void Init(MaterialDefinition materialDefinition)
    {
        MaterialDefinition = materialDefinition;
		customMaterialProperties.Clear();
        List<MaterialDefinition.CustomMaterialPropertyDefinition> customProperties = materialDefinition.GetCustomProperties();
        int count = customProperties.Count;
        for (int i = 0; i < count; i++)
        {
            customMaterialProperties.Add(customProperties[i].ID, new CustomMaterialProperty(customProperties[i]));
        }
        ResetCustomProperties();
        Reset();
    }

    /// <summary>
    /// Destroys the instance with asset destruction allowed, flags the renderer wrapper so it picks
    /// up the shared material again, and restores custom values. With no instance, nothing changes,
    /// custom values included.
    /// </summary>
    public void Reset()
    {
        if (!IsDefault)
        {
            if (this.MaterialInstance != null)
            {
                GameObject.DestroyImmediate(MaterialInstance, true);
                MaterialInstance = null;
                RendererWrapper.RequiresUpdate = true;
            }
            ResetCustomProperties();
        }
    }

    protected void ResetCustomProperties()
    {
        foreach (KeyValuePair<int, CustomMaterialProperty> pair in customMaterialProperties)
        {
            pair.Value.ResetToDefault();
        }
    }

    public void OnDestroy()
    {
        if (MaterialInstance != null)
        {
            GameObject.DestroyImmediate(MaterialInstance, true);
            MaterialInstance = null;
        }
    }

    /// <summary>
    /// new Material(source) copies the definition material's shader and values, so later edits
    /// affect only this renderer.
    /// </summary>
    protected Material GetMaterialInstance()
    {
        if (this.MaterialInstance == null)
        {
            MaterialInstance = new Material(MaterialDefinition.Material);
            MaterialInstance.name += " (MW Instance)";
            RendererWrapper.RequiresUpdate = true;
        }
        return this.MaterialInstance;
    }

    /// <summary>
    /// An unknown name yields ID -1, which is passed on unchanged.
    /// </summary>
    public float GetFloat(string propertyName)
    {
        return GetFloat(MaterialDefinition.GetPropertyID(propertyName));
    }

    public float GetFloat(int propertyID)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            return customMaterialProperties[propertyID].GetFloat();
        }
        return GetCurrentMaterial().GetFloat(propertyID);
    }

    public void SetFloat(string propertyName, float value)
    {
        SetFloat(MaterialDefinition.GetPropertyID(propertyName), value);
    }

    /// <summary>
    /// A custom property is written both to its stored value and to the instance, so the shader
    /// sees it too. Any set, even of an unchanged value, creates the instance.
    /// </summary>
    public void SetFloat(int propertyID, float value)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            customMaterialProperties[propertyID].SetFloat(value);
        }
        GetMaterialInstance().SetFloat(propertyID, value);
    }

    public Color GetColor(string propertyName)
    {
        return GetColor(MaterialDefinition.GetPropertyID(propertyName));
    }

    public Color GetColor(int propertyID)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            return customMaterialProperties[propertyID].GetColor();
        }
        return GetCurrentMaterial().GetColor(propertyID);
    }

    public void SetColor(string propertyName, Color value)
    {
        SetColor(MaterialDefinition.GetPropertyID(propertyName), value);
    }

    public void SetColor(int propertyID, Color value)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            customMaterialProperties[propertyID].SetColor(value);
        }
        GetMaterialInstance().SetColor(propertyID, value);
    }
    
    public Vector4 GetVector(string propertyName)
    {
        return GetVector(MaterialDefinition.GetPropertyID(propertyName));
    }

    public Vector4 GetVector(int propertyID)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            return customMaterialProperties[propertyID].GetVector();
        }
        return GetCurrentMaterial().GetVector(propertyID);
    }

    public void SetVector(string propertyName, Vector4 value)
    {
        SetVector(MaterialDefinition.GetPropertyID(propertyName), value);
    }

    public void SetVector(int propertyID, Vector4 value)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            customMaterialProperties[propertyID].SetVector(value);
        }
        GetMaterialInstance().SetVector(propertyID, value);
    }

    /// <summary>
    /// Textures have no custom storage, so they always come from the current material.
    /// </summary>
    public Texture GetTexture(string propertyName)
    {
        return GetCurrentMaterial().GetTexture(MaterialDefinition.GetPropertyID(propertyName));
    }

    public Texture GetTexture(int propertyID)
    {
        return GetCurrentMaterial().GetTexture(propertyID);
    }

    public void SetTexture(string propertyName, Texture value)
    {
        SetTexture(MaterialDefinition.GetPropertyID(propertyName), value);
    }

    public void SetTexture(int propertyID, Texture value)
    {
        GetMaterialInstance().SetTexture(propertyID, value);
    }
    
    public Matrix4x4 GetMatrix(string propertyName)
    {
        return GetMatrix(MaterialDefinition.GetPropertyID(propertyName));
    }

    public Matrix4x4 GetMatrix(int propertyID)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            return customMaterialProperties[propertyID].GetMatrix();
        }
        return GetCurrentMaterial().GetMatrix(propertyID);
    }

    public void SetMatrix(string propertyName, Matrix4x4 value)
    {
        SetMatrix(MaterialDefinition.GetPropertyID(propertyName), value);
    }

    public void SetMatrix(int propertyID, Matrix4x4 value)
    {
        if (customMaterialProperties.ContainsKey(propertyID))
        {
            customMaterialProperties[propertyID].SetMatrix(value);
        }
        GetMaterialInstance().SetMatrix(propertyID, value);
    }

    /// <summary>
    /// Per-wrapper values for one custom property. Texture properties are not stored here.
    /// </summary>
    public class CustomMaterialProperty
    {
        public MaterialDefinition.CustomMaterialPropertyDefinition Definition;

        protected float floatValue;
        protected Color colorValue = Color.black;
        protected Vector4 vectorValue = Vector4.zero;
        /// <summary>
        /// Zero until ResetToDefault copies the default, unlike DefaultValue, whose fallback is
        /// identity.
        /// </summary>
        protected Matrix4x4 matrixValue = Matrix4x4.zero;

        public CustomMaterialProperty(MaterialDefinition.CustomMaterialPropertyDefinition definition)
        {
            Definition = definition;
        }

        /// <summary>
        /// Copies the default field for Definition.Type; Texture and Undefined leave every field
        /// unchanged.
        /// </summary>
        public void ResetToDefault()
        {
            switch (Definition.Type)
            {
                case MaterialDefinition.MaterialPropertyType.Float:
                    floatValue = Definition.DefaultValue.GetFloat();
                    break;
                case MaterialDefinition.MaterialPropertyType.Color:
                    colorValue = Definition.DefaultValue.GetColor();
                    break;
                case MaterialDefinition.MaterialPropertyType.Vector:
                    vectorValue = Definition.DefaultValue.GetVector();
                    break;
                case MaterialDefinition.MaterialPropertyType.Matrix:
                    matrixValue = Definition.DefaultValue.GetMatrix();
                    break;
                default:
                    break;
            }
        }

        public Matrix4x4 GetMatrix()
        {
            return matrixValue;
        }
        public void SetMatrix(Matrix4x4 value)
        {
            matrixValue = value;
        }

        public float GetFloat()
        {
            return floatValue;
        }
        public void SetFloat(float value)
        {
            floatValue = value;
        }

        public Color GetColor()
        {
            return colorValue;
        }
        public void SetColor(Color value)
        {
            colorValue = value;
        }

        public Vector4 GetVector()
        {
            return vectorValue;
        }
        public void SetVector(Vector4 value)
        {
            vectorValue = value;
        }
    }
}
