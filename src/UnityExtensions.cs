using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Extension methods on engine types that the game's scripts call as if they were the engine's.
/// </summary>
public static class UnityExtensions
{
    /// <summary>
    /// Puts the transform at its parent's origin with no rotation and unit scale.
    /// </summary>
    public static void ResetLocalTransform(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Sets the layer of the object and of every object below it.
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }

    /// <summary>
    /// Adds a component of the same type as the given one and copies its fields into the new one.
    /// </summary>
    public static T AddComponent<T>(this GameObject gameObject, T toCopy) where T : Component
    {
        T copy = gameObject.AddComponent<T>();
        for (Type type = toCopy.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                field.SetValue(copy, field.GetValue(toCopy));
            }
        }
        return copy;
    }
}
