/*
 * Drives the commandment tablet window: it switches between an active and a forgotten tab,
 * restyles the tab buttons, and each frame refreshes both the placeholder shown when no
 * commandment is active and the active tab's label. While enabled it publishes IsOpen and a
 * tutorial flag, and on enable it closes the commandment history tree UI. Commandment data comes
 * from the CommandmentManager singleton, which it fetches on the first enable; until then the
 * per-frame updates return early.
 */
using UnityEngine;
using UnityEngine.UI;
using Manager = CommandmentManager;

public class CommandmentTablet : MonoBehaviour
{
    [SerializeField] private GameObject noCommandmentTextObject;
    [SerializeField] private Text noCommandmentText;
    [SerializeField] private Text activeButtonText;
    [SerializeField] private GameObject activeTabletParent;
    [SerializeField] private GameObject forgottenTabletParent;
    [SerializeField] private Button activeButton;
    [SerializeField] private Button forgottenButton;

    [Header("TABS SETTINGS")]
    [SerializeField] private Color activeColor;
    [SerializeField] private Color inactiveColor;
    [SerializeField] private Color highlightColor;
    [SerializeField] private float activeScale;
    [SerializeField] private float inactiveScale;

    /// <summary>
    /// Static, so it reflects whichever tablet was last enabled or disabled; OnEnable sets it and
    /// OnDisable clears it.
    /// </summary>
    public static bool IsOpen { get; private set; }

    private Manager cmdManager;

    private void Awake()
    {
        // Each Open method styles only its own tab button, so calling both with opposite flags
        // puts the panels and both buttons into the active-tab state.
        OpenActiveTablet(true);
        OpenForgottenTablet(false);
    }

    private void OnEnable()
    {
        IsOpen = true;
        TutorialFlags.Set(TutorialFlags.Flag.CmdTabletOpen);

        // On the first enable cmdManager is still null here, so this call returns early and Update
        // sets the text afterwards.
        UpdateNoCommandmentText();

        if (cmdManager == null)
        {
            cmdManager = Manager.instance;
        }

        CommandmentHistoryTreeUI.instance.Close();
    }

    private void OnDisable()
    {
        IsOpen = false;
        TutorialFlags.Clear(TutorialFlags.Flag.CmdTabletOpen);

        UpdateNoCommandmentText();
    }

    private void Update()
    {
        UpdateNoCommandmentText();
        UpdateButtonTexts();
    }

    private void UpdateNoCommandmentText()
    {
        if (!cmdManager || !noCommandmentTextObject)
        {
            return;
        }

        var isZero = cmdManager.commandments.Count == 0;

        if (isZero)
        {
            noCommandmentTextObject.SetActive(true);
            noCommandmentText.text = cmdManager.FaithDecreasing ?
                LocalizationUtility.GetTextValue("NO_ACTIVE_COMMANDMENT_DECREASE") :
                LocalizationUtility.GetTextValue("NO_ACTIVE_COMMANDMENT_NO_DECREASE");
        }
        else if (cmdManager.commandments.Count > 0)
        {
            noCommandmentTextObject.SetActive(false);
        }
    }

    private void UpdateButtonTexts()
    {
        if (!cmdManager)
        {
            return;
        }

        // Builds the tab label from the live count: 3 commandments give "ACTIVE (3)", none gives
        // plain "ACTIVE".
        activeButtonText.text = string.Format("ACTIVE{0}", cmdManager.commandments.Count > 0 ? string.Format(" ({0})", cmdManager.commandments.Count.ToString()) : string.Empty);
    }

    private void SetWindowOffset(float xOffset)
    {
        transform.localPosition = new Vector3(xOffset, 0);
    }

    public void OpenActiveTablet(bool open)
    {
        // The panels are exclusive: showing the active panel hides the forgotten one, and the
        // reverse.
        activeTabletParent.SetActive(open);
        forgottenTabletParent.SetActive(!open);

        Graphic g = activeButton.image;
        g.color = open ? activeColor : inactiveColor;
        // A selected tab uses activeColor and activeScale and keeps activeColor when hovered; an
        // unselected tab uses inactiveColor, inactiveScale and highlightColor on hover.
        activeButton.transform.localScale = open ? Vector3.one * activeScale : Vector3.one * inactiveScale;
        ColorBlock color = activeButton.colors;
        color.normalColor = open ? activeColor : inactiveColor;
        color.highlightedColor = open ? activeColor : highlightColor;
        activeButton.colors = color;

        // Any open following-cities popup is hidden on a tab switch; the Unity null check skips
        // this when no instance exists.
        if (FollowingCitiesPopup.instance)
        {
            FollowingCitiesPopup.instance.Hide();
        }
    }

    public void OpenForgottenTablet(bool open)
    {
        activeTabletParent.SetActive(!open);
        forgottenTabletParent.SetActive(open);

        Graphic g = forgottenButton.image;
        g.color = open ? activeColor : inactiveColor;
        forgottenButton.transform.localScale = open ? Vector3.one * activeScale : Vector3.one * inactiveScale;
        ColorBlock color = forgottenButton.colors;
        color.normalColor = open ? activeColor : inactiveColor;
        color.highlightedColor = open ? activeColor : highlightColor;
        forgottenButton.colors = color;

        if (FollowingCitiesPopup.instance)
        {
            FollowingCitiesPopup.instance.Hide();
        }
    }
}
