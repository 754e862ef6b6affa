/*
 * Base for the pages hosted by SelectPopup. The popup calls Init once, calls OpenPage when GetMode
 * matches the requested mode, calls UpdatePage each frame while it is open, and calls ClosePage on
 * close.
 */
using UnityEngine;

public abstract class SelectPage : MonoBehaviour {
    [SerializeField] private string informationPageName;

    protected SelectPopup popup;

    public void Init(SelectPopup popup) {
        this.popup = popup;
    }

    public abstract void OpenPage();
    public abstract void ClosePage();

    public abstract void UpdatePage();
    public abstract SelectPopup.Mode GetMode { get; }

    public virtual string InformationPageName {
        get { return informationPageName; }
    }

    /// <summary>
    /// When no info page name is set, a warning naming the popup is logged instead.
    /// </summary>
    public void OpenInformationPage() {
        if (!string.IsNullOrEmpty(InformationPageName)) {
            InformationPanel.instance.Open(InformationPageName, true);
        }
        else {
            Debug.LogWarningFormat("Info page missing. Popup page: {0} ", popup.name);
        }
    }
}
