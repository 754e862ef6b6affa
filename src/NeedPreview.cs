/*
 * Fills one need row: a localized label whose key ends in the need's enum name in upper case, the
 * given text color, and a like sprite for Positive alignment or a dislike sprite for any other
 * alignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedPreview : MonoBehaviour
{
    [SerializeField] private Text needText;
    [SerializeField] private Image alignmentImage;

    public void Set(Need need, TraitAlignment alignment, Color color)
    {
        needText.text = LocalizationUtility.GetTextValue(
            string.Format("POPUP_CITYNEEDS_TEXT_{0}", need.ToString().ToUpper())
        );

        needText.color = color;
        alignmentImage.sprite = alignment == TraitAlignment.Positive ? 
            Values.commandment.likeSprite : 
            Values.commandment.dislikeSprite;
    }
}
