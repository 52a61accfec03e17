/*
 * Holds game settings as an SHConfiguration, created lazily through the static Instance property.
 * The constructor tries Load and falls back to default settings when it returns false. Save writes
 * the settings as UTF-8 JSON into the persistent data folder.
 */
using System.IO;
using System.Text;

using Newtonsoft.Json;

using UnityEngine;

public class ConfigurationManager
{
    #region Constants

    public const string fileName = "/config.json";

    #endregion

    #region Subclasses

    public class SHConfiguration
    {
        #region Public Members

        public int      speedrun_timer = 0;
        public int      fps_limit      = 60;
        public float    MusicVolume = 1f;
        public float    SFXVolume = 1f;

        #endregion
    }

    #endregion

    #region Public Members

    public SHConfiguration Config;

    #endregion

    #region Private Members

    private static ConfigurationManager _configurationManager;

    #endregion

    #region Public Properties

    public static ConfigurationManager Instance
    {
        get
        {
            if (_configurationManager == null)
            {
                _configurationManager = new ConfigurationManager();
            }
            return _configurationManager;
        }
    }

    #endregion

    #region Public Methods

    public ConfigurationManager()
    {
        if (!Load())
        {
            Config = new SHConfiguration();
        }
    }

    public virtual void Save()
    {
        string jsonConfig = JsonConvert.SerializeObject(Config);
        // fileName begins with a slash, so the path is persistentDataPath followed by
        // /config.json; each save overwrites the file.
        File.WriteAllText(Application.persistentDataPath + fileName, jsonConfig, Encoding.UTF8);
    }

    /// <summary>
    /// Returning false makes the constructor build default settings.
    /// </summary>
    public virtual bool Load()
    {
        return false;
    }

    #endregion
}
