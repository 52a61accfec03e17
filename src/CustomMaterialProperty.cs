using UnityEngine;

/// <summary>
/// One named shader property of a material; SetValue writes it as the kind of value given.
/// </summary>
public class CustomMaterialProperty
{
    public readonly Material Material;
    public readonly int ID;

    public CustomMaterialProperty(Material material, string propertyName)
    {
        Material = material;
        ID = Shader.PropertyToID(propertyName);
    }

    public void SetValue(object value)
    {
        if (value is float)
        {
            Material.SetFloat(ID, (float)value);
        }
        else if (value is Color)
        {
            Material.SetColor(ID, (Color)value);
        }
        else if (value is Vector4)
        {
            Material.SetVector(ID, (Vector4)value);
        }
        else if (value is Matrix4x4)
        {
            Material.SetMatrix(ID, (Matrix4x4)value);
        }
        else
        {
            Material.SetTexture(ID, (Texture)value);
        }
    }
}
