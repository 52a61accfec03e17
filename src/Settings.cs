/*
 * Holds the player's options as one shared Settings object, saved and loaded as JSON through
 * VRSaveManager. Instance creates the object on first use, and LoadSettings swaps it for the
 * deserialized copy. Clone, Compare and RevertChanges all work on the same twelve fields. Clone
 * snapshots the shared object into a new one, Compare checks the shared object against a snapshot,
 * and RevertChanges writes a snapshot back.
 */
using System;

using UnityEngine;
using Newtonsoft.Json;
using Assets.Scripts;

public class Settings {
    private static Settings instance;
    public static Settings Instance { get { if (instance == null) {
                instance = new Settings();
            } return instance; } }
    /// <summary>
    /// Static, so JsonConvert leaves it out of the saved data, and Clone does not copy it.
    /// </summary>
    public static bool GoToSettings;
    public bool Vsync;
    public LocalizationLanguageSelector.AvailableLanguage CurrentLanguage;
    public bool Invert;
    public bool LockPhysicsFramerate;
    public float Gamma = 1;
    public bool AAEffect = true;
    public bool ChromaticAberrationEffect = true;
    public SHQualitySettings.QualityLevelID SavedQualitySettings = SHQualitySettings.QualityLevelID.Undefined;
    public float Sensitivity = 1;
    public float MasterVolume = -1;
    public float AmbientVolume = -1;
    public float SFXVolume = -1;

    /// <summary>
    /// Serializes the shared instance, not the object it is called on, and stores it under
    /// string.Empty, the same key LoadSettings reads back.
    /// </summary>
    public void SaveSettigs() {
        string data = JsonConvert.SerializeObject(instance);
        VRSaveManager.Instance.SaveData[string.Empty] = data;
        VRSaveManager.Instance.Save();
    }

    /// <summary>
    /// When nothing is stored, the current instance stays. On success the shared object is replaced
    /// rather than updated, so any reference taken from Instance earlier still holds the old
    /// values.
    /// </summary>
    public void LoadSettings() {
        System.Object value = VRSaveManager.Instance.GetValue(string.Empty);
        if (value != null) {
            string json = value as string;
            Settings loaded = JsonConvert.DeserializeObject<Settings>(json);
            instance = loaded;
        }
    }

    /// <summary>
    /// Always reads from the shared instance and overwrites the caller's variable with a fresh
    /// object, whatever that variable held before.
    /// </summary>
    public void Clone(ref Settings copy) {
        copy = new Settings();
        copy.Gamma = instance.Gamma;
        copy.AAEffect = instance.AAEffect;
        copy.ChromaticAberrationEffect = instance.ChromaticAberrationEffect;
        copy.SavedQualitySettings = instance.SavedQualitySettings;
        copy.CurrentLanguage = instance.CurrentLanguage;
        copy.Sensitivity = instance.Sensitivity;
        copy.Invert = instance.Invert;
        copy.Vsync = instance.Vsync;
        copy.AmbientVolume = instance.AmbientVolume;
        copy.MasterVolume = instance.MasterVolume;
        copy.SFXVolume = instance.SFXVolume;
        copy.LockPhysicsFramerate = instance.LockPhysicsFramerate;
    }

    public void RevertChanges(Settings copy) {
        instance.Gamma = copy.Gamma;
        instance.AAEffect = copy.AAEffect;
        instance.ChromaticAberrationEffect = copy.ChromaticAberrationEffect;
        instance.SavedQualitySettings = copy.SavedQualitySettings;
        instance.CurrentLanguage = copy.CurrentLanguage;
        instance.Sensitivity = copy.Sensitivity;
        instance.Invert = copy.Invert;
        instance.Vsync = copy.Vsync;
        instance.AmbientVolume = copy.AmbientVolume;
        instance.MasterVolume = copy.MasterVolume;
        instance.SFXVolume = copy.SFXVolume;
        instance.LockPhysicsFramerate = copy.LockPhysicsFramerate;

        // Only Vsync is pushed to Unity here: true sets vSyncCount to 2 and false sets it to 0.
        // The other restored values are only stored.
        QualitySettings.vSyncCount = Instance.Vsync ? 2 : 0;
    }

    /// <summary>
    /// Returns false at the first field that differs. Floats are compared exactly, so a change of
    /// any size counts.
    /// </summary>
    public bool Compare(Settings copy) {
        if (copy.Gamma != instance.Gamma)
            return false;
        if (copy.AAEffect != instance.AAEffect)
            return false;
        if (copy.ChromaticAberrationEffect != instance.ChromaticAberrationEffect)
            return false;
        if (copy.SavedQualitySettings != instance.SavedQualitySettings)
            return false;
        if (copy.CurrentLanguage != instance.CurrentLanguage)
            return false;
        if (copy.Sensitivity != instance.Sensitivity)
            return false;
        if (copy.Invert != instance.Invert)
            return false;
        if (copy.Vsync != instance.Vsync)
            return false;
        if (copy.AmbientVolume != instance.AmbientVolume)
            return false;
        if (copy.MasterVolume != instance.MasterVolume)
            return false;
        if (copy.SFXVolume != instance.SFXVolume)
            return false;
        if (copy.LockPhysicsFramerate != instance.LockPhysicsFramerate)
            return false;
        return true;
    }
}
