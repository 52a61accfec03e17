using System.Reflection;

/// <summary>
/// Gameplay modifiers of the VR challenges. Every public field is read from the save under its own
/// name when the modifiers are first used; a missing key keeps the field's default.
/// </summary>
public class VRModifiers
{
    private static VRModifiers instance;

    public bool MindWaveOn;
    public bool MindWaveOff;
    public bool Endless;
    public bool SpeedrunGT;
    public bool SpeedrunRT;
    public bool TenMinRun;
    public bool HeadshotOnly;
    public bool NoAmmo;
    public bool OneShoot;
    public bool DestroyableWeapons;
    public bool FasterTimescale;
    /// <summary>
    /// Factor on the time shifts of attacks and punches while FasterTimescale is on.
    /// </summary>
    public float TimeShiftModifier = 1.5f;

    public static VRModifiers Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new VRModifiers();
                instance.Load();
            }
            return instance;
        }
    }

    private void Load()
    {
        foreach (FieldInfo field in typeof(VRModifiers).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            field.SetValue(this, VRSaveManager.Instance.GetValue(field.Name, field.GetValue(this)));
        }
    }

    /// <summary>
    /// Speedrun and endless challenges let the player pick the level in the hub room.
    /// </summary>
    public bool LevelSelection()
    {
        return SpeedrunGT || SpeedrunRT || Endless;
    }
}
