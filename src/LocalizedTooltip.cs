using SmartLocalization;
using UnityEngine;

/// <summary>
/// Fills the Tooltip beside it with the text of localizedKey in the current language, again on
/// every language change and whenever SetKey gives a new key.
/// </summary>
[RequireComponent(typeof(Tooltip))]
public class LocalizedTooltip : MonoBehaviour
{
    public string localizedKey;

    private bool subscribed;

    private void Start()
    {
        LanguageManager languageManager = LanguageManager.Instance;
        languageManager.OnChangeLanguage += OnChangeLanguage;
        subscribed = true;
        OnChangeLanguage(languageManager);
    }

    private void OnDestroy()
    {
        if (subscribed && LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    public void SetKey(string key)
    {
        localizedKey = key;
        UpdateText();
    }

    private void OnChangeLanguage(LanguageManager languageManager)
    {
        UpdateText();
    }

    private void UpdateText()
    {
        GetComponent<Tooltip>().text = string.IsNullOrEmpty(localizedKey) ? string.Empty : LocalizationUtility.GetTextValue(localizedKey);
    }
}
