/*
 * Adds string shortcuts: T returns the localized text for a key, and ListT splits that text on
 * ":::", keeping empty parts.
 */
using System.Linq;
using System.Collections.Generic;

public static class LocalizationAccessHelperExtensions
{
    public static string T(this string s)
    {
        return LocalizationManager.Instance.GetLocalized(s);
    }

    public static List<string> ListT(this string s)
    {
        return s.T().Split(new string[] { ":::" }, System.StringSplitOptions.None).ToList<string>();
    }
}
