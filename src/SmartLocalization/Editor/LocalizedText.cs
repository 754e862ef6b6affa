/*
 * Keeps a UI Text filled with the localized string for localizedKey, setting it in Start and again
 * on each language change.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
namespace SmartLocalization.Editor
{
	[RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        private Text textObject;

        public string localizedKey = "INSERT_KEY_HERE";

        private void Start()
        {
            textObject = GetComponent<Text>();
            LanguageManager languageManager = LanguageManager.Instance;
            // Subscribing before the first manual call keeps later language switches updating this
            // label.
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            // Unsubscribes only while a manager exists, so a destroyed label is not called back.
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            // Reads the value for localizedKey through the global LocalizationUtility helper.
            textObject.text = global::LocalizationUtility.GetTextValue(localizedKey);
        }
    }
}
