using SmartLocalization;

/// <summary>
/// The game's access to its translated texts. Made on first use, it loads the language chosen in
/// the settings; later changes of language go through the LanguageManager.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager instance;

    public static LocalizationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    private LocalizationManager()
    {
        LanguageManager.Instance.ChangeLanguage(LocalizationLanguageSelector.GetLanguageCode());
    }

    /// <summary>
    /// The key's text in the current language, or the key itself when the language has no text for
    /// it.
    /// </summary>
    public string GetLocalized(string key)
    {
        return LanguageManager.Instance.HasKey(key) ? LanguageManager.Instance.GetTextValue(key) : key;
    }
}
