/*
 * Single popup that shows the details of a selected object through one of several pages. Open
 * activates only the page whose GetMode matches the requested mode and opens it, and Update
 * forwards each frame to that page. Close hides the popup, closes the page, deselects the object
 * and resets the state. Header text is kept as key strings and rendered again whenever the
 * language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectPopup : Initializable {


    /// <summary>
    /// Set by Initialize and cleared by DeInitialize.
    /// </summary>
    public static SelectPopup instance { get; private set; }

    [Header("Header")]
    [SerializeField] private Image headerImage;
    [SerializeField] private Text headerText;
    [Header("Pages")]
    [SerializeField] private SelectPage[] pages;


    [Header("Buttons")]
    [SerializeField] private Button _infoButton;

    [Header("References")]
    [SerializeField] private RightWindows rightWindows;

    /// <summary>
    /// Kept so the header can be localized again in OnLanguageChange.
    /// </summary>
    private KeyString[] headerKeyStrings;

    private Mode currentMode;
    private SelectPage currentPage;
    private SelectableObject currentObject;
    public SelectableObject CurrentObject {
        get { return currentObject; }
    }

    public bool isOpen { get; private set; }

    public enum Mode {
        Unassigned,
        Monument,
        ExpertiseBuilding,
        Animal,
        Ore,
        Farm,
        Child,
        Berries,
        FishSchools,
        TradeCow,
        HutConstruction
    }


    private bool initialized;

    public override void Initialize() {
        // This guard turns repeated Initialize calls into no-ops, so each page's Init runs once.
        if (!initialized) {
            instance = this;
            initialized = true;

            foreach (SelectPage pg in pages) {
                pg.Init(this);
            }
        }
    }

    public override void DeInitialize() {
        instance = null;
    }

    private void OnEnable() {
        SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnLanguageChange;

        _infoButton.onClick.AddListener(OnInfoButtonClicked);

    }

    private void OnDisable() {
        if (SmartLocalization.LanguageManager.HasInstance) {
            SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnLanguageChange;
        }

        _infoButton.onClick.RemoveListener(OnInfoButtonClicked);
    }


    public void SetHeader(Sprite symbolSprite, KeyString[] keyStrings) {
        headerImage.sprite = symbolSprite;
        headerKeyStrings = keyStrings;

        UpdateHeaderText();
    }

    public void Open(SelectableObject obj, SelectPopup.Mode mode) {
        gameObject.SetActive(true);
        isOpen = true;

        currentMode = mode;
        currentObject = obj;


        if (mode == Mode.ExpertiseBuilding) {
            TutorialFlags.Set(TutorialFlags.Flag.ExpertisePopupShown);
		} else {
            TutorialFlags.Clear(TutorialFlags.Flag.ExpertisePopupShown);
        }

        foreach (SelectPage pg in pages) {

            // If no page matches the mode, all pages are hidden and currentPage keeps its previous
            // value.
            bool pageActive = pg.GetMode == currentMode;
            pg.gameObject.SetActive(pageActive);

            if (pageActive) {
                pg.OpenPage();
                currentPage = pg;
            }
        }

        rightWindows.OnRightWindowOpened();
    }

    public void Close() {
        // The isOpen guard makes repeated Close calls do nothing.
        if (isOpen) {
            gameObject.SetActive(false);

            if (currentPage) {
                currentPage.ClosePage();
            }

            isOpen = false;

            currentMode = Mode.Unassigned;
            currentPage = null;

            // Deselect lets the object hide its selection notifier.
            if (currentObject != null) {
                currentObject.Deselect();
                currentObject = null;
            }

            TutorialFlags.Clear(TutorialFlags.Flag.ExpertisePopupShown);
        }
    }

    void Update() {
        if (isOpen && currentPage != null) {
            currentPage.UpdatePage();
        }
    }

    private void OnLanguageChange(SmartLocalization.LanguageManager manager) {
        UpdateHeaderText();
    }

    void UpdateHeaderText() {
        headerText.text = KeyString.ToString(headerKeyStrings);
    }

    public void OnInfoButtonClicked() {
        // Requires an open page, because currentPage is null after Close.
        currentPage.OpenInformationPage();
    }

    public void ShowCurrentPageInfo() {
        // Unlike OnInfoButtonClicked, this picks pages by which page object is active rather than
        // by currentPage.
        foreach (SelectPage page in pages) {
            if (page.gameObject.activeSelf) {
                page.OpenInformationPage();
            }
        }
    }
}
