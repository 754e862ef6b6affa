/*
 * Shows a localized prefix and suffix around a fixed version string, and refreshes it whenever the
 * language changes.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
    public string prefixKey;
    public string suffixKey;

    Text textObject;

    void Start()
    {
        textObject = GetComponent<Text>();
        LanguageManager lm = LanguageManager.Instance;
        lm.OnChangeLanguage += OnChangeLanguage;
        // Called once directly so the text is filled before any language change fires.
        OnChangeLanguage(lm);
    }

	void OnDestroy ()
    {
		// Unsubscribes only if the manager still exists.
		if (LanguageManager.HasInstance)
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
	}

    void OnChangeLanguage(LanguageManager languageManager)
    {
        string prefix = LocalizationUtility.GetTextValue(prefixKey);
        string suffix = LocalizationUtility.GetTextValue(suffixKey);
        textObject.text = string.Format("{0}{1}{2}", prefix, "1.12", suffix);
    }
}
