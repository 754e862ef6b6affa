/*
 * Replaces the plain label with a coloured list of reasons. Each character of the text passed to
 * SetLabel is read as a Reasons code and becomes that reason's configured line. Lines before a
 * Separator code use positiveColor and lines after it use negativeColor, both as rich-text color
 * tags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;


public class TooltipGraphicHappiness : TooltipGraphic
{
    [Header("Labels")]
    [SerializeField]
    private LabelIcon food;
    [SerializeField]
    private LabelIcon foodOver;
    [SerializeField]
    private LabelIcon metal;
    [SerializeField]
    private LabelIcon metalOver;
    [SerializeField]
    private LabelIcon sex;
    [SerializeField]
    private LabelIcon offspring;
    [SerializeField]
    private LabelIcon continuation;
    [SerializeField]
    private LabelIcon exploration;
    [SerializeField]
    private LabelIcon mineJobs;
    [SerializeField]
    private LabelIcon farmJobs;
    [SerializeField]
    private LabelIcon move;
    [Header("Colors")]
    [SerializeField]
    private Color32 positiveColor;
    [SerializeField]
    private Color32 negativeColor;

    /// <summary>
    /// Values are compared against character codes, so Food is the character with code 0 and
    /// Separator the one with code 11.
    /// </summary>
    public enum Reasons : byte
    {
        Food,
        FoodOver,
        Metal,
        MetalOver,
        Sex,
        Offspring,
        Continuation,
        Exploration,
        MineJobs,
        FarmJobs,
        Move,
        Separator
    }

    [System.Serializable]
    private struct LabelIcon
    {
        public string text;
        public Sprite icon;
    }

    /// <summary>
    /// The builder is reused across calls; setting Length to zero empties it without a new
    /// allocation.
    /// </summary>
    private StringBuilder builder = Memory.New<StringBuilder>();

    public override void SetLabel(string text)
    {
        builder.Length = 0;
        builder.Append("<color=#").Append(positiveColor.ToHexStringRGB()).Append(">");

        // Characters with codes 12 to 255 match no case and add nothing.
        for (int i = 0, l = text.Length; i < l; i++)
            switch ((Reasons)text[i])
            {
                case Reasons.Food:
                    builder.AppendLine(food.text);
                    break;
                case Reasons.FoodOver:
                    builder.AppendLine(foodOver.text);
                    break;
                case Reasons.Metal:
                    builder.AppendLine(metal.text);
                    break;
                case Reasons.MetalOver:
                    builder.AppendLine(metalOver.text);
                    break;
                case Reasons.Sex:
                    builder.AppendLine(sex.text);
                    break;
                case Reasons.Offspring:
                    builder.AppendLine(offspring.text);
                    break;
                case Reasons.Continuation:
                    builder.AppendLine(continuation.text);
                    break;
                case Reasons.Exploration:
                    builder.AppendLine(exploration.text);
                    break;
                case Reasons.MineJobs:
                    builder.AppendLine(mineJobs.text);
                    break;
                case Reasons.FarmJobs:
                    builder.AppendLine(farmJobs.text);
                    break;
                case Reasons.Move:
                    builder.AppendLine(move.text);
                    break;
                case Reasons.Separator:
                    // Closes the positive colour span and opens a negative one, so every reason
                    // after it is drawn in negativeColor.
                    builder.Append("</color>");
                    builder.Append("<color=#").Append(negativeColor.ToHexStringRGB()).Append(">");
                    break;
            }

        // Trims the line break left by the last AppendLine. For example, codes 0, 11, 4 give the
        // food line in positive colour, then the sex line in negative colour, with no trailing
        // break.
        builder.Remove(builder.Length - System.Environment.NewLine.Length, System.Environment.NewLine.Length);

        builder.Append("</color>");
        label.text = builder.ToString();
    }
}
