using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen whose renderer shows a custom material; its shader properties are reached by name.
/// </summary>
public class CustomMaterialOnScreen : MonoBehaviour
{
    private readonly Dictionary<string, CustomMaterialProperty> properties = new Dictionary<string, CustomMaterialProperty>();

    public CustomMaterialProperty GetMaterialProperty(string propertyName)
    {
        CustomMaterialProperty property;
        if (!properties.TryGetValue(propertyName, out property))
        {
            property = new CustomMaterialProperty(GetComponent<Renderer>().material, propertyName);
            properties.Add(propertyName, property);
        }
        return property;
    }
}
