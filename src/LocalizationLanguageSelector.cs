/*
 * Keeps the active localization language in step with the saved setting. Each enum value maps to a
 * short code used for command-line selection and a language tag passed to LanguageManager. Update
 * polls Settings every frame; when the setting differs from LanguageToUse, it switches language,
 * saves and reloads the SHMenu scene.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class LocalizationLanguageSelector : MonoBehaviour
{
    #region Private Fields

    public enum AvailableLanguage
    {
        ENG,
        POL,
        FRA,
        DEU,
        RUS,
        PRT,
        ITA,
        CZE,
        HUN,
        SPA
    }
    
    public class LanguageRecord
    {
        public string CultureCode { get; set; }
        public string LanguageCode { get; set; }
    }

    /// <summary>
    /// Each of the ten enum values has an entry, so the lookups below find any defined value.
    /// </summary>
    static Dictionary<AvailableLanguage, LanguageRecord> _cultureCode = new Dictionary<AvailableLanguage, LanguageRecord>()
    {
        { AvailableLanguage.ENG, new LanguageRecord { CultureCode = "EN", LanguageCode = "en-US" } },
        { AvailableLanguage.POL, new LanguageRecord { CultureCode = "PL", LanguageCode = "pl-PL" } },
        { AvailableLanguage.FRA, new LanguageRecord { CultureCode = "FR", LanguageCode = "fr-FR" } },
        { AvailableLanguage.DEU, new LanguageRecord { CultureCode = "DE", LanguageCode = "de-DE" } },
        { AvailableLanguage.RUS, new LanguageRecord { CultureCode = "RU", LanguageCode = "ru-RU" } },
        { AvailableLanguage.PRT, new LanguageRecord { CultureCode = "PT", LanguageCode = "pt-BR" } },
        { AvailableLanguage.ITA, new LanguageRecord { CultureCode = "IT", LanguageCode = "it-IT" } },
        { AvailableLanguage.CZE, new LanguageRecord { CultureCode = "CZ", LanguageCode = "cs-CZ" } },
        { AvailableLanguage.HUN, new LanguageRecord { CultureCode = "HU", LanguageCode = "hu-HU" } },
        { AvailableLanguage.SPA, new LanguageRecord { CultureCode = "SP", LanguageCode = "es-ES" } }
    };

    #endregion

    #region Public Fields

    public static AvailableLanguage LanguageToUse;

    #endregion

    #region Public Methods

    /// <summary>
    /// Case-insensitive match on the short code, e.g. "pl" selects POL and "es" matches nothing
    /// because Spanish is "SP". LanguageToUse is set to the same value as the setting Update
    /// compares it with. An unknown code changes nothing.
    /// </summary>
    public static void CommandLineLanguage(string cultureCode)
    {
        foreach (var item in _cultureCode)
        {
            if(item.Value.CultureCode.ToLower() == cultureCode.ToLower())
            {
                LanguageToUse = item.Key;
                Settings.Instance.CurrentLanguage = item.Key;
                Settings.Instance.SaveSettigs();
                break;
            }
        }
    }

    public static string GetCultureCode()
    {
        return _cultureCode[Settings.Instance.CurrentLanguage].CultureCode;
    }

    public static string GetLanguageCode()
    {
        return _cultureCode[Settings.Instance.CurrentLanguage].LanguageCode;
    }

    #endregion

    #region Event Functions

    /// <summary>
    /// Syncing at start stops the first Update from treating the saved language as a change.
    /// </summary>
    private void Start()
    {
        LanguageToUse = Settings.Instance.CurrentLanguage;
    }

    private void Update()
    {
        if (LanguageToUse != Settings.Instance.CurrentLanguage)
        {
            LanguageToUse = Settings.Instance.CurrentLanguage;
            // The language tag, not the short code, is what LanguageManager receives, e.g. "pt-BR"
            // for PRT.
            LanguageManager.Instance.ChangeLanguage(_cultureCode[LanguageToUse].LanguageCode);
            Settings.Instance.SaveSettigs();
            SceneManager.LoadScene("SHMenu");
        }
    }

    #endregion
}
