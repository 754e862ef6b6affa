/*
 * A UI entry for one commandment that exposes its GUI, tooltip and canvas group, and shows a like,
 * neutral or dislike symbol.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaithCommandment : MonoBehaviour {
    public CommandmentGUI cmdGUI;
    public Tooltip tooltip;
    public CanvasGroup canvasGroup;
    [SerializeField]
    private Image judementSymbol;
    [SerializeField]
    private Sprite likeImage;
    [SerializeField]
    private Sprite neutralImage;
    [SerializeField]
    private Sprite dislikeImage;

    /// <summary>
    /// Chooses the symbol sprite from the like state. A value outside the three listed cases leaves
    /// the current sprite in place.
    /// </summary>
    public void SetLikeImageByCommandmentLikeState(CityFaith.CommandmentLikeState p_likeState) {
        switch (p_likeState) {
            case CityFaith.CommandmentLikeState.Liked:
                judementSymbol.sprite = likeImage;
                break;
            case CityFaith.CommandmentLikeState.Neutral:
                judementSymbol.sprite = neutralImage;
                break;
            case CityFaith.CommandmentLikeState.Disliked:
                judementSymbol.sprite = dislikeImage;
                break;
        }
    }

}
