/*
 * One tech node in the tree view. SetData stores the tech, classifies it through TechTreeUIValues
 * and fills the header, description and icon either from its word or from its bonus description.
 * Pointer enter and exit are forwarded through onEnter and onExit, which the hover overlay uses to
 * read this node's texts, icon, banner and button. The node also keeps its incoming connection
 * lines so they can be recolored together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;
using System.Collections.Generic;

public class TechUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public enum TechType
    {
        None = -1,
        Word = 0,
        InsightMinor = 1,
        InsightMajor = 2,
    }

    /// <summary>
    /// Filled by SetData and read by the overlay rather than drawn directly.
    /// </summary>
    [HideInInspector] public string headerText;
    [HideInInspector] public string descriptionText;
    public Button unlockButton;
    public Image backgroundImage;
    public Image iconImage;
    public Image banner;
    public Text bannerText;

    /// <summary>
    /// The prefix plus the uppercased word name forms the localization key.
    /// </summary>
    private const string WordLocalizationKey = "BOL_DESCRIPTION_WORD_";

    public float ToOffset { get { return toOffset;  } }
    public float FromOffset { get { return fromOffset; } }

    [Header("Line offsets")]
    [SerializeField]
    private float toOffset;
    [SerializeField]
    private float fromOffset;

    public TechTree.Tech Tech { get; private set; }
    public TechType Type { get; private set; }

    public Action<TechUI> onEnter;
    public Action onExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter.SafeInvoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onExit.SafeInvoke();
    }

    public void SetData(TechTree.Tech tech)
    {
        Tech = tech;
        Type = TechTreeUIValues.GetTechType(tech);

        // Every type other than Word, including None, goes through SetBonus.
        if (Type == TechType.Word)
            SetWord();
        else
            SetBonus();
    }

    void SetWord()
    {
        string wordString = Tech.word.ToString();

        headerText = string.Format("Word: {0}", wordString.InsertWhitespaceBeforeUpper());
        iconImage.sprite = Values.commandment.WordSprite(Tech.word);
        // For example, a word named Abc looks up the key BOL_DESCRIPTION_WORD_ABC.
        descriptionText = LocalizationUtility.GetTextValue(string.Format("{0}{1}", WordLocalizationKey, wordString.ToUpper()));

        bannerText.text = headerText;
    }

    void SetBonus()
    {
        iconImage.sprite = Values.TechTreeUI.GetSprite(Tech.bonus);
        headerText = Tech.BonusDescription.name;
        descriptionText = Tech.BonusDescription.descriptionText;

        // Bonus nodes allow the banner text to be left unassigned.
        if (bannerText != null)
        {
            bannerText.text = headerText;
        }
    }

    public void SetMaterial(Material material)
    {
        backgroundImage.material = material;
        // Each image is marked dirty so the new material is applied on the next UI update.
        backgroundImage.SetMaterialDirty();
        iconImage.material = material;
        iconImage.SetMaterialDirty();
    }

    public void Unlock()
    {
        // Runs every listener on the unlock button as if it had been clicked.
        unlockButton.onClick.Invoke();
    }

    /// <summary>
    /// Created on the first AddFromLine. Both color methods do nothing until a line has been added.
    /// </summary>
    List<TechLine> fromLines;
    public void AddFromLine(TechLine line)
    {
        if (fromLines == null)
            fromLines = new List<TechLine>();

        fromLines.Add(line);
    }

    public void SetTechLineColor(Color color)
    {
        if (fromLines == null)
            return;

        foreach (TechLine line in fromLines)
        {
            line.SetLineColor(color);
        }
    }

    public void SetFromLineColor(Color color, TechTree.Tech parentTech)
    {
        if (fromLines == null)
            return;

        foreach (TechLine line in fromLines)
        {
            // Passes parentTech along to each line with the color.
            line.SetLineColor(color, parentTech);
        }
    }
}
