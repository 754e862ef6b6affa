using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One commandment on the tablet: its text, its remaining life force, a highlight, and buttons to
/// condemn it, to show its history and to list the cities following it.
/// </summary>
public class TabletItem : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private Image energyBar;
    [SerializeField]
    private GameObject highlight;
    [SerializeField]
    private Button condemnButton;
    [SerializeField]
    private Button historyButton;

    public Button followingCitiesPopupButton;

    [Header("Tutorial focus")]
    public Transform generalFocus;
    public Transform energyBarFocus;
    public Transform historyFocus;
    public Transform condemnFocus;

    public Commandment currentCommandment { get; private set; }

    private void Awake()
    {
        if (condemnButton) condemnButton.onClick.AddListener(Condemn);
        if (historyButton) historyButton.onClick.AddListener(ShowHistory);
        if (highlight) highlight.SetActive(false);
    }

    public void Set(Commandment commandment)
    {
        currentCommandment = commandment;
        Refresh();
    }

    public void Refresh()
    {
        if (currentCommandment == null) return;

        if (text) text.text = currentCommandment.Description;
        if (energyBar)
        {
            energyBar.fillAmount = currentCommandment.maxLifeForce > 0 ? (float)currentCommandment.lifeForce / currentCommandment.maxLifeForce : 0f;
        }
        currentCommandment.SetVisualsDirty(false);
    }

    public void SetHighlight(bool on)
    {
        if (highlight) highlight.SetActive(on);
    }

    /// <summary>
    /// Condemning costs influence; without enough of it nothing happens.
    /// </summary>
    private void Condemn()
    {
        if (GodCurrency.instance.HasCurrency(Values.influenceValues.condemnationCost))
        {
            currentCommandment.CondemnCommandment();
            Refresh();
        }
    }

    private void ShowHistory()
    {
        CommandmentHistoryTreeUI.instance.Toggle(currentCommandment);
    }
}
