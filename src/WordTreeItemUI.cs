/*
 * One word entry in the word tree. Initialize sets its icon, cost label and tooltip, Set switches
 * it between locked and unlocked looks, and a button press asks WordTreeUI to unlock the word at
 * its cost.
 */
using UnityEngine;
using UnityEngine.UI;
using Smooth.Algebraics;

public class WordTreeItemUI : MonoBehaviour
{
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private GameObject costObject;
    [SerializeField]
    private Text costText;
    [SerializeField]
    private GameObject unlockedObject;
    [SerializeField]
    private Tooltip tooltip;

    private Word word;
    private WordTreeUI treeUI;
    private int cost;
    [SerializeField]
    private float lockedAlpha = 0.5f;

    public Word Word { get { return this.word; } }

    public void Initialize(Word word, int cost, WordTreeUI treeUI)
    {
        this.word = word;
        this.treeUI = treeUI;

        // The icon comes from the first entry in Values.commandment.wordSprites whose word
        // matches.
        var sp = Values.commandment.wordSprites.Find(kvp => kvp.word == word);
        this.icon.sprite = sp.sprite;

        this.cost = cost;
        // A cost of 5 reads "5 cost".
        this.costText.text = string.Format("{0} cost", cost);

        UpdateTooltip();
    }

    void UpdateTooltip()
    {
        // The localization key uses the word's enum name in upper case, and the result gets an
        // upper-case first letter.
        var word = StringExtension.ToUpperFirstLetter(LocalizationUtility.GetTextValue($"WORDTABLET_WORD_TOOLTIP_{this.word.ToString().ToUpper()}"));
        this.tooltip._text = (WordDiscovery.instance.IsWordDiscovered(this.word)) ? word : $"Unlock {word}";
    }

    /// <summary>
    /// Sets the visual appearence of this item based on whether it's unlocked or not
    /// </summary>
    /// <param name="unlocked">True representing the item is unlocked, false representing it's inaccessable</param>
    public void Set( bool unlocked )
    {
        costObject.SetActive( !unlocked );
        unlockedObject.SetActive( unlocked );

        // Locked items fade both images to lockedAlpha, which is 0.5 by default.
        SetAlpha(unlocked ? 1 : lockedAlpha);

        UpdateTooltip();
    }

    void SetAlpha(float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back for the change to take
        // effect.
        var iconColor = this.icon.color;
        iconColor.a = alpha;
        this.icon.color = iconColor;

        var bgColor = this.backgroundImage.color;
        bgColor.a = alpha;
        this.backgroundImage.color = bgColor;
    }

    // Called in inspector on the button
    public void OnButtonPress()
    {
        this.treeUI.RequestUnlockOfWord(this.word, this.cost);
    }
}
