/*
 * Reusable message or yes/no box: every Show overload funnels into the four-argument version,
 * which stores the callbacks and activates the dialog and its optional modal blocker. A button
 * press hides the dialog and then runs the stored callback once. Being switched off any other way
 * counts as a No.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
    [SerializeField]
    Text title;

    [SerializeField]
    Text label;

    [SerializeField]
    GameObject modal;

    public delegate void Trigger();

    Trigger onYes;
    Trigger onNo;

    /// <summary>
    /// Set only while Hide runs, so OnDisable can tell a deliberate hide from being switched off by
    /// something else.
    /// </summary>
    bool isHiding = false;

    public bool IsShowing { get { return !isHiding; } }

    public void Show(string title, string text, Trigger onYes, Trigger onNo)
    {
        // Unity's null check, so the title text is optional.
        if (this.title)
        {
            this.title.text = title;
        }
        label.text = text;
        this.onYes = onYes;
        this.onNo = onNo;
        gameObject.SetActive(true);
        if (modal != null) modal.SetActive(true);
    }

    public void Show(string text, Trigger onYes, Trigger onNo)
    {
        Show(null, text, onYes, onNo);
    }

    public void Show(string text, Trigger onOk)
    {
        Show(null, text, onOk, null);
    }

    public void Show(string title, string text, Trigger onOk)
    {
        Show(title, text, onOk, null);
    }

    public void Show(string text)
    {
        Show(null, text, null, null);
    }

    public void Show(string title, string text)
    {
        Show(title, text, null, null);
    }

    void Hide()
    {
        isHiding = true;
        gameObject.SetActive(false);
        if (modal != null) modal.SetActive(false);
        isHiding = false;
    }

    void Done()
    {
        onYes = null;
        onNo = null;
    }

    public void OnYesClicked()
    {
        Hide();
        // Copy and clear the callbacks before invoking, so a callback that calls Show again keeps
        // its new callbacks.
        var onYesRef = onYes;
        Done();

        if (onYesRef != null) onYesRef();

    }

    public void OnNoClicked()
    {
        Hide();
        var onNoRef = onNo;
        Done();

        if (onNoRef != null) onNoRef();
    }

    void OnDisable()
    {
        // Deactivation from outside, such as a parent being hidden, runs the No path.
        if (!isHiding)
        {
            OnNoClicked();
        }
    }

    public void ClearAndHide()
    {
        Done();
        Hide();
    }

    public void SetLabel(string text)
    {
        label.text = text;
    }

}
