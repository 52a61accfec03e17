/*
 * ScriptableObject asset holding a list of scene names.
 */
using UnityEngine;

public class ScenesList : ScriptableObject
{
    public string[] scenesNames;
}
