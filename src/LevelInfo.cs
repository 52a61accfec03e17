using System;

/// <summary>
/// A level's entry as kept in the save data.
/// </summary>
[Serializable]
public class LevelInfo
{
    public string SceneFileName;
}
