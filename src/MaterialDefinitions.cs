/*
 * Describes each shader material as a list of typed shader properties with stored default values,
 * and maps materials to those descriptions through a scene-wide singleton. MaterialDefinition
 * keeps ordinary and custom properties in two serialized lists. After Init, it answers lookups by
 * name, shader ID or combined index through two dictionaries built from those lists.
 * MaterialDefinitions first builds every definition's dictionaries in its own Init, then maps each
 * material to its definition. It can also create an empty definition on demand for a material it
 * has not seen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MaterialDefinition
{
    public enum MaterialPropertyType
    {
        Undefined,
        Float,
        Color,
        Vector,
        Texture,
        Matrix,
    }

    /// <summary>
    /// Holds one value of every supported kind. Only the field matching Type is read by Get or
    /// written by Set; the typed getters ignore Type and return whatever their field holds.
    /// </summary>
    [Serializable]
    public class DefaultValue
    {
        [SerializeField]
        public MaterialPropertyType Type;
        [SerializeField]
        float floatValue;
        [SerializeField]
        Texture textureValue;
        [SerializeField]
        Color colorValue = Color.magenta;
        [SerializeField]
        Vector4 vectorValue = Vector4.zero;
        [SerializeField]
        Matrix4x4 matrixValue = Matrix4x4.identity;

        public DefaultValue(MaterialPropertyType type)
        {
            Type = type;
        }

        public float GetFloat()
        {
            return floatValue;
        }
        public Color GetColor()
        {
            return colorValue;
        }
        public Vector4 GetVector()
        {
            return vectorValue;
        }
        public Texture GetTexture()
        {
            return textureValue;
        }
        public Matrix4x4 GetMatrix()
        {
            return matrixValue;
        }

        /// <summary>
        /// Boxes the field matching Type; Undefined gives null.
        /// </summary>
        public object Get()
        {
            switch (Type)
            {
                case MaterialPropertyType.Float:
                    return floatValue;
                case MaterialPropertyType.Color:
                    return colorValue;
                case MaterialPropertyType.Vector:
                    return vectorValue;
                case MaterialPropertyType.Texture:
                    return textureValue;
                case MaterialPropertyType.Matrix:
                    return matrixValue;
                default:
                    return null;
            }
        }
        /// <summary>
        /// A non-null value must be a boxed value of exactly the matching type, because the casts
        /// are unboxing or reference casts and throw InvalidCastException otherwise, so a boxed int
        /// or double for a Float property fails. Null stores a per-type fallback: 0, black, a zero
        /// vector, no texture or identity. Undefined ignores the value.
        /// </summary>
        public void Set(object value)
        {
            switch (Type)
            {
                case MaterialPropertyType.Float:
                    floatValue = value == null ? 0 : ((float)value);
                    break;
                case MaterialPropertyType.Color:
                    colorValue = value == null ? Color.black : ((Color)value);
                    break;
                case MaterialPropertyType.Vector:
                    vectorValue = value == null ? Vector4.zero : ((Vector4)value);
                    break;
                case MaterialPropertyType.Texture:
                    textureValue = value == null ? null : ((Texture)value);
                    break;
                case MaterialPropertyType.Matrix:
                    matrixValue = value == null ? Matrix4x4.identity : ((Matrix4x4)value);
                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// One shader property: its kind, name, shader ID, stored default, and whether that default may
    /// be refreshed from a material.
    /// </summary>
    [Serializable]
    public class MaterialPropertyDefinition
    {
        public MaterialPropertyType Type;
        public DefaultValue DefaultValue;
        public string Name = string.Empty;
        /// <summary>
        /// Stays -1 until the name is hashed, either by the typed constructor or by
        /// MaterialDefinition.InitDictionaries.
        /// </summary>
        public int ID = -1;
        public bool Retrivable = true;

        public MaterialPropertyDefinition()
        {

        }

        /// <summary>
        /// Hashes the name into ID at once and stores defaultValue through DefaultValue.Set, so the
        /// null fallbacks and cast rules of Set apply here too.
        /// </summary>
        public MaterialPropertyDefinition(MaterialPropertyType type, string name, object defaultValue = null, bool retrivable = true)
        {
            this.Type = type;
            this.Name = name;
            this.ID = Shader.PropertyToID(name);
            this.DefaultValue = new DefaultValue(type);
            this.DefaultValue.Set(defaultValue);
            Retrivable = retrivable;
        }

        /// <summary>
        /// Overwrites the stored default with the material's current value for ID, read with the
        /// getter matching Type. Nothing happens when Retrivable is false or Type is Undefined.
        /// </summary>
        public void RetriveValue(Material material)
        {
            if (!Retrivable)
                return;

            switch (Type)
            {
                case MaterialPropertyType.Float:

                    DefaultValue.Set(material.GetFloat(ID));
                    break;
                case MaterialPropertyType.Color:

                    DefaultValue.Set(material.GetColor(ID));
                    break;
                case MaterialPropertyType.Vector:

                    DefaultValue.Set(material.GetVector(ID));
                    break;
                case MaterialPropertyType.Texture:

                    DefaultValue.Set(material.GetTexture(ID));
                    break;
                case MaterialPropertyType.Matrix:

                    DefaultValue.Set(material.GetMatrix(ID));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Blends two boxed values of this property's type. Mathf.Lerp, Color.Lerp and Vector4.Lerp
        /// clamp t to 0..1, so for Float 2 and 6 the result at t 0.25 is 3 and at t 1.5 is 6.
        /// Textures cannot blend, so v1 is returned unchanged.
        /// </summary>
        public object Lerp(object v1, object v2, float t)
        {
            switch (Type)
            {
                case MaterialPropertyType.Float:
                    return Mathf.Lerp((float)v1, (float)v2, t);

                case MaterialPropertyType.Color:
                    return Color.Lerp((Color)v1, (Color)v2, t);

                case MaterialPropertyType.Vector:
                    return Vector4.Lerp((Vector4)v1, (Vector4)v2, t);

                case MaterialPropertyType.Texture:
                    return v1;

                // Matrices blend column by column, each element moving linearly on its own;
                // nothing renormalizes the result, so a blend of two rotations is in general not a
                // rotation.
                case MaterialPropertyType.Matrix:
                    Matrix4x4 matrix = default(Matrix4x4);

                    Matrix4x4 m1 = (Matrix4x4)v1;
                    Matrix4x4 m2 = (Matrix4x4)v2;

                    matrix.SetColumn(0, Vector4.Lerp(m1.GetColumn(0), m2.GetColumn(0), t));
                    matrix.SetColumn(1, Vector4.Lerp(m1.GetColumn(1), m2.GetColumn(1), t));
                    matrix.SetColumn(2, Vector4.Lerp(m1.GetColumn(2), m2.GetColumn(2), t));
                    matrix.SetColumn(3, Vector4.Lerp(m1.GetColumn(3), m2.GetColumn(3), t));
                    return matrix;
                
                default:
                    return null;
            }
        }
    }
    /// <summary>
    /// Starts with Retrivable off, so RetriveValue leaves its default alone; MaterialWrapper keeps
    /// per-instance values for these properties.
    /// </summary>
    [Serializable]
    public class CustomMaterialPropertyDefinition : MaterialPropertyDefinition
    {
        public CustomMaterialPropertyDefinition()
        {
            Retrivable = false;
        }
    }

    public Material Material;
    public int ID = -1;

    [SerializeField]
    protected List<MaterialPropertyDefinition> Properties = new List<MaterialPropertyDefinition>();
    [SerializeField]
    protected List<CustomMaterialPropertyDefinition> CustomProperties = new List<CustomMaterialPropertyDefinition>();
    /// <summary>
    /// nameToID maps Name to shader ID, and idToPropertyIndex maps that ID to the combined index,
    /// ordinary properties first and custom ones after; both stay empty until Init.
    /// </summary>
    protected Dictionary<string, int> nameToID = new Dictionary<string, int>();
    protected Dictionary<int, int> idToPropertyIndex = new Dictionary<int, int>();

    /// <summary>
    /// Indices 0..Properties.Count-1 select ordinary properties and the following ones select
    /// custom properties. With 3 ordinary and 2 custom, index 4 gives CustomProperties[1], while 5
    /// or any negative index gives null.
    /// </summary>
    public MaterialPropertyDefinition GetProperty(int index)
    {
        MaterialPropertyDefinition propertyDefinition = null;
        if (index < 0)
        {
            return null;
        }
        if (index < Properties.Count)
        {
            propertyDefinition = Properties[index];
        }
        else if (index < Properties.Count + CustomProperties.Count)
        {
            propertyDefinition = CustomProperties[index - Properties.Count];
        }
        return propertyDefinition;
    }

    public int GetPropertiesCount()
    {
        return Properties.Count + CustomProperties.Count;
    }

    public void Init()
    {
        InitDictionaries();
    }

    /// <summary>
    /// Names must be unique across both lists, since Dictionary.Add throws ArgumentException on a
    /// repeated name. The dictionaries are never cleared, so this should run only once per
    /// definition instance. Each ID is recomputed from Name, replacing any serialized ID.
    /// </summary>
    protected void InitDictionaries()
    {
        int index = 0;

        int count = Properties.Count;
        for (int i = 0; i < count; i++)
        {
			MaterialPropertyDefinition propertyDefinition = Properties[i];
            propertyDefinition.ID = Shader.PropertyToID(propertyDefinition.Name);
			nameToID.Add(propertyDefinition.Name, propertyDefinition.ID);
			idToPropertyIndex.Add(propertyDefinition.ID, index);
            index++;
        }

        count = CustomProperties.Count;
        for (int i = 0; i < count; i++)
        {
            CustomMaterialPropertyDefinition propertyDefinition = CustomProperties[i];
            propertyDefinition.ID = Shader.PropertyToID(propertyDefinition.Name);
            nameToID.Add(propertyDefinition.Name, propertyDefinition.ID);
            idToPropertyIndex.Add(propertyDefinition.ID, index);
            index++;
        }
    }

	/// <summary>
	/// Gives -1 for an unknown name, and also before Init has filled the dictionaries.
	/// </summary>
	public int GetPropertyIndex(string propertyName)
	{
		int index = -1;
		if (nameToID.ContainsKey(propertyName))
		{
			index = GetPropertyIndex(nameToID[propertyName]);
		}
		return index;
	}

    public int GetPropertyIndex(int propertyID)
    {
        int index = -1;
        if (idToPropertyIndex.ContainsKey(propertyID))
        {
            index = idToPropertyIndex[propertyID];
        }
        return index;
    }

	/// <summary>
	/// Goes from name to ID, then to combined index, then to the definition; an unknown name gives
	/// null.
	/// </summary>
	public MaterialPropertyDefinition GetProperty(string propertyName)
	{
		int propertyID = GetPropertyID(propertyName);
		if (propertyID != -1)
		{
			return GetProperty(idToPropertyIndex[propertyID]);
		}

		return null;
	}

    public int GetPropertyID(string propertyName)
    {
        if (nameToID.ContainsKey(propertyName))
        {
            return nameToID[propertyName];
        }
        return -1;
    }

	public List<CustomMaterialPropertyDefinition> GetCustomProperties()
	{
		return CustomProperties;
	}
}

public class MaterialDefinitions : MonoBehaviourSingleton<MaterialDefinitions>
{
    public bool IgnoreNoMaterialDefinitionError;
    public List<Material> Materials = new List<Material>();
    public List<MaterialDefinition> Definitions = new List<MaterialDefinition>();
    protected Dictionary<Material, MaterialDefinition> materialToDefinition = new Dictionary<Material, MaterialDefinition>();

    /// <summary>
    /// Builds every definition's lookup dictionaries before the material map, so definitions handed
    /// out by GetDefinition can answer lookups. It should run once, because a second call adds the
    /// same names again and Dictionary.Add throws.
    /// </summary>
    public override void Init()
    {
        foreach (MaterialDefinition definition in Definitions)
        {
            definition.Init();
        }
        InitDictionary();
    }

    /// <summary>
    /// Clears first, so rerunning it is fine. Two definitions sharing one Material make Add throw.
    /// </summary>
    public void InitDictionary()
    {
        materialToDefinition.Clear();
        foreach (MaterialDefinition definition in Definitions)
        {
            materialToDefinition.Add(definition.Material, definition);
        }
    }

    /// <summary>
    /// Returns the mapped definition. For an unknown material it returns null when
    /// IgnoreNoMaterialDefinitionError is set. Otherwise it registers an empty definition with no
    /// properties, whose ID is its position in Definitions, so later calls return that same one.
    /// </summary>
    public MaterialDefinition GetDefinition(Material material)
    {
        MaterialDefinition materialDefinition = null;

        if (materialToDefinition.ContainsKey(material))
        {
            materialDefinition = materialToDefinition[material];
        }

        if (!IgnoreNoMaterialDefinitionError && materialDefinition == null)
        {
            materialDefinition = new MaterialDefinition();
            materialDefinition.ID = Definitions.Count;
            Definitions.Add(materialDefinition);
            materialDefinition.Material = material;
            materialDefinition.Init();
            
            materialToDefinition.Add(material, materialDefinition);
        }

        return materialDefinition;
    }
}
