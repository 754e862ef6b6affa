/*
 * Fills in one row of a history list. Set writes the dialogue text, picks the plus or minus sprite
 * and tint, and labels the cycle and period. It then resizes the row to fit the text and flags the
 * enclosing layout group so the other rows move to match.
 */
namespace DiplomacyUI
{
  using UnityEngine;
  using UnityEngine.Serialization;
  using UnityEngine.UI;

  public class HistoryEntry : MonoBehaviour
  {
    public enum SymbolType
    {
      Plus,
      Minus
    }

    #region fields
    [SerializeField]
    private RectTransform parentTrans;

    [SerializeField]
    private Image symbol;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Text cycleText;
    [SerializeField]
    private Text periodText;

    [SerializeField]
    private Sprite plusSprite;
    [SerializeField]
    private Sprite minusSprite;
    [SerializeField]
    private Color plusColor;
    [SerializeField]
    private Color minusColor;

    [SerializeField]
    private float heightExceptText;
    #endregion

    #region methods

    /// <summary>
    /// Sets the basic history entry values.
    /// </summary>
    /// <param name="symbol">Symbol shown.</param>
    /// <param name="text">Text for dialogue.</param>
    /// <param name="cycle">Cycle of the history entry.</param>
    /// <param name="period">Trade period of the history entry.</param>
    public void Set(SymbolType symbol, string text, int cycle, int period)
    {
      this.text.text = text;
      this.symbol.sprite = this.GetSprite(symbol);
      this.symbol.color = this.GetColor(symbol);

      this.cycleText.text = string.Format("Cycle {0}", cycle);
      this.periodText.text = string.Format("Period {0}", period);

      // Runs after every field is written, so the height is taken from the text as just assigned.
      this.UpdateHeight();
    }

    /// <summary>
    /// Updates the frame height to fit the text height.
    /// </summary>
    private void UpdateHeight()
    {
      RectTransform trans = this.text.transform as RectTransform;

      float scale = trans.localScale.x;

      // For example, heightExceptText 40 with a text rect 60 high at scale 0.5 gives 40 + 60 * 0.5
      // = 70.
      float newHeight = this.heightExceptText + trans.rect.height*scale;

      this.parentTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

      // Needs a LayoutGroup on this object or a parent; marking it for rebuild makes the group lay
      // out the rows again using the new height.
      LayoutRebuilder.MarkLayoutForRebuild(this.GetComponentInParent<LayoutGroup>().transform as RectTransform);
    }

    private Sprite GetSprite(SymbolType symbol)
    {
      switch (symbol)
      {
        case SymbolType.Plus:
          return this.plusSprite;
        case SymbolType.Minus:
          return this.minusSprite;
      }

      // Reached only for a value that is neither Plus nor Minus, such as a cast integer; the image
      // then gets no sprite.
      return null;
    }

    private Color GetColor(SymbolType symbol)
    {
      switch (symbol)
      {
        case SymbolType.Plus:
          return this.plusColor;
        case SymbolType.Minus:
          return this.minusColor;
      }

      // Same fallback as GetSprite: any value other than Plus or Minus tints the symbol white.
      return Color.white;
    }
    #endregion
  }
}
