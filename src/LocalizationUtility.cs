using SmartLocalization;

/// <summary>
/// The game's way to the localized texts of the current language.
/// </summary>
public static class LocalizationUtility
{
    public static string GetTextValue(string key)
    {
        return LanguageManager.Instance.GetTextValue(key);
    }
}
