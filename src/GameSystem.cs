/*
 * Base class for scene systems, with a virtual OnGameInitialize hook, plus a serializable entry
 * that holds a system prefab's settings.
 */
using UnityEngine;

[System.Serializable]
public class GameSystemField
{
    public GameSystem prefab;
    public string name = "NewGameSystem";
    public bool includeInGame = true;
}

public class GameSystem:MonoBehaviour 
{
    public bool debugMode;

    public virtual void OnGameInitialize(VrPlayerAvatar avatar, PlatformSettings currentPlatformSettings)
    {

    }
}
