using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tablet in the history view; highlights the part a change altered and fades the tablet when
/// forgotten.
/// </summary>
public class HistoryTabletItem : MonoBehaviour
{
    #region UnityEditor public fields
    [Header("General")]
    [SerializeField]    //How see through the tablet should become when forgotten
    private float deadAlpha = 0.6f;
    #endregion

    #region UnityEditor private fields
    [SerializeField]
    private CommandmentGUI cmdGUI;
    [SerializeField]
    private CanvasGroup canvasGroup;

    [Header("Parts")]
    [SerializeField]
    private GameObject condemnedObject;
    [SerializeField]
    private GameObject forgottenObject;

    [Header("Backgrounds")]
    [SerializeField]
    private Image tabletBackground;
    [SerializeField]
    private Sprite standardTabletBackground;
    [SerializeField]
    private Sprite associatedTabletBackground;
    [SerializeField]
    private Image conditionBackground;
    [SerializeField]
    private Image actionBackground;
    [SerializeField]
    private Image targetBackground;

    [SerializeField]
    private Sprite standardWordBackground;
    [SerializeField]
    private Sprite associatedWordBackground;
    [SerializeField]
    private Sprite standardVerbBackground;
    [SerializeField]
    private Sprite associatedVerbBackground;
    #endregion

    #region Methods
    /// <summary>
    /// Sets the tablet to display the given change.
    /// </summary>
    /// <param name="change"></param>
    /// <param name="isAssociation">
    /// Whether this change represents the associated version of the commandment.
    /// If true, sets the background of the item to associated color.
    /// </param>
    /// <param name="isAlive">
    /// Whether this is what the player is currently carrying. If false, sets
    /// the background alpha to the deadAlpha field.
    /// </param>
    public void SetToChange(Commandment.CommandmentChange change, bool isAssociation, bool isAlive)
    {
        cmdGUI.Set(change.foundation, false, false);
        tabletBackground.sprite = isAssociation ? associatedTabletBackground : standardTabletBackground;
        // Condition and target share the word sprites; only the action uses the verb sprites.
        conditionBackground.sprite = change.changedPart == CommandmentFoundation.Part.Condition ? associatedWordBackground : standardWordBackground;
        actionBackground.sprite = change.changedPart == CommandmentFoundation.Part.Action ? associatedVerbBackground : standardVerbBackground;
        targetBackground.sprite = change.changedPart == CommandmentFoundation.Part.Target ? associatedWordBackground : standardWordBackground;
        condemnedObject.SetActive(change.wasCondemned);
        // Forgotten marker and faded alpha both follow isAlive, so they always appear together.
        forgottenObject.SetActive(!isAlive);
        SetAlphaAmount(isAlive ? 1f : deadAlpha);
    }
    #endregion

    private void SetAlphaAmount(float amount)
    {
        canvasGroup.alpha = amount;
    }

}
