/*
 * Displays one BulletinMessage as a bulletin entry: a localized title and description, an optional
 * icon scaled inside its background, an action button, and an optional remove button and fade. The
 * language-change subscription made in Start re-runs UpdateText, so the text follows the current
 * language. The subscription is removed on destroy only while the language manager still exists.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BulletinMessageUI : MonoBehaviour
{
    [SerializeField] private Text titleText, descriptionText;
    [SerializeField] private GameObject iconBackground;
    [SerializeField] private Image iconImage;
    [SerializeField] private Button actionButton;

    [Header("Optional")]
    [SerializeField] private CanvasGroupController newFadeCanvas;
    [SerializeField] private Button removeButton;

    private BulletinMessage currentMessage;

    private void Start()
    {
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    }

    private void OnDestroy()
    {
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    public void StartNewFade()
    {
        if (newFadeCanvas)
        {
            newFadeCanvas.Hide(4);
        }
    }

    public void SetToMessage(BulletinMessage message, bool showRemoveButton, bool fade)
    {
        // Assigning the same message again does nothing, so the fade and the button listeners are
        // not restarted.
        if (message == currentMessage)
        {
            return;
        }

        currentMessage = message;
        UpdateText();

        bool hasIcon = message.iconSprite != null;
        iconBackground.SetActive(hasIcon);
        iconImage.enabled = hasIcon;

        if (hasIcon)
        {
            // With spriteSize 0.8, anchorMin becomes (0.2, 0.2) and anchorMax (0.8, 0.8). With
            // spriteSize 1 or more, the icon stretches over the whole container.
            float spriteSize = Mathf.Max(1 - message.spriteSize, 0);
            float spriteSize2 = Mathf.Min(message.spriteSize, 1);
            iconImage.rectTransform.anchorMin = new Vector2(spriteSize, spriteSize);
            iconImage.rectTransform.anchorMax = new Vector2(spriteSize2, spriteSize2);
            iconImage.rectTransform.anchoredPosition = Vector2.zero;

            iconImage.sprite = message.iconSprite;
        }

        if (actionButton != null)
        {
            // Old listeners are cleared first, so a reused entry does not also fire the previous
            // message's action.
            actionButton.onClick.RemoveAllListeners();
            actionButton.onClick.AddListener(message.OnClick);
        }

        if (removeButton != null)
        {
            removeButton.gameObject.SetActive(showRemoveButton);
        }

        if (fade)
            StartNewFade();
    }

    private void UpdateText()
    {
        if (currentMessage != null)
        {
            titleText.text = KeyString.ToString(currentMessage.titleKeys);
            descriptionText.text = KeyString.ToString(currentMessage.descriptionKeys);

            // Only the first letter of the title is raised, and only when it is lowercase.
            if (!string.IsNullOrEmpty(titleText.text) && char.IsLower(titleText.text, 0))
            {
                titleText.text = titleText.text.ToUpperFirstLetter();
            }
        }
    }

    public void OnRemoveButtonClick()
    {
        if (currentMessage != null)
            BulletinBoard.instance.RemoveMessage(currentMessage);
    }

    private void OnChangeLanguage(LanguageManager mngr)
    {
        UpdateText();
    }

    public float GetDescriptionTextWidth()
    {
        return (descriptionText.gameObject.transform as RectTransform).rect.width;
    }
}
