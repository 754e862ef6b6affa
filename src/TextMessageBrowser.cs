/*
 * Pages through a set of Text objects, showing one at a time, with next and previous buttons that
 * either stop at the ends or wrap around. Its window, the first child, opens once. The first
 * change of any listed toggle, the first click of any listed button, or a call to OpenFirstCheck
 * activates it at page zero and then drops those trigger listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMessageBrowser : MonoBehaviour
{
    public Text[] texts;
    public Button previousButton;
    public Button nextButton;

    [Header("Once Triggers")]
    public Toggle[] toggles;
    public Button[] buttons;

    [Space]
    public bool loopBrowsingTexts;

    int currentIndex;
    bool hasBeenOpened;

    void Awake()
    {
        nextButton.onClick.AddListener(SetNextPage);
        previousButton.onClick.AddListener(SetPreviousPage);

        // At this point currentIndex is still zero, so previous starts enabled only when looping
        // over more than one page.
        previousButton.interactable = (loopBrowsingTexts && texts.Length > 1) || currentIndex > 0;
        nextButton.interactable = currentIndex < texts.Length - 1;

        foreach (Toggle toggle in toggles)
            toggle.onValueChanged.AddListener(EnableWindow);
        foreach (Button button in buttons)
            button.onClick.AddListener(EnableWindowButton);
    }

    void OnEnable()
    {
        // Removing before adding keeps the listener from being registered twice, since Awake
        // already added it before the first OnEnable.
        nextButton.onClick.RemoveListener(SetNextPage);
        nextButton.onClick.AddListener(SetNextPage);
        previousButton.onClick.RemoveListener(SetPreviousPage);
        previousButton.onClick.AddListener(SetPreviousPage);

        // Trigger listeners come back only while the window has never been opened; removing them
        // first avoids duplicates.
        if (!hasBeenOpened)
        {
            RemoveTriggerListeners();
            foreach (Toggle toggle in toggles)
                toggle.onValueChanged.AddListener(EnableWindow);
            foreach (Button button in buttons)
                button.onClick.AddListener(EnableWindowButton);
        }
    }

    void OnDisable()
    {
        nextButton.onClick.RemoveAllListeners();
        previousButton.onClick.RemoveAllListeners();
        RemoveTriggerListeners();
    }

    public void SetPage(int index)
    {
        texts[currentIndex].gameObject.SetActive(false);

        if (loopBrowsingTexts)
        {
            // Wraps by one step: with three texts, index 3 becomes 0 and index -1 becomes 2.
            currentIndex = index < 0 ? texts.Length - 1 : index;
            currentIndex = currentIndex >= texts.Length ? 0 : currentIndex;
        }
        else
        {
            // Without looping, the index is clamped to the valid range and the buttons are
            // disabled at either end.
            currentIndex = Mathf.Max(0, index);
            currentIndex = Mathf.Min(currentIndex, texts.Length - 1);

            previousButton.interactable = currentIndex > 0;
            nextButton.interactable = currentIndex < texts.Length - 1;
        }

        texts[currentIndex].gameObject.SetActive(true);
    }

    public void SetNextPage()
    {
        SetPage(currentIndex + 1);
    }

    public void SetPreviousPage()
    {
        SetPage(currentIndex - 1);
    }

    public void EnableWindow(bool enable)
    {
        // The argument is not read, so a toggle opens the window whether it turned on or off.
        transform.GetChild(0).gameObject.SetActive(true);
        RemoveTriggerListeners();
        SetPage(0);
        hasBeenOpened = true;
    }

    public void EnableWindowButton()
    {
        EnableWindow(true);
    }

    public void OpenFirstCheck()
    {
        if (!hasBeenOpened)
            EnableWindow(true);
    }

    void RemoveTriggerListeners()
    {
        foreach (Toggle toggle in toggles)
            toggle.onValueChanged.RemoveListener(EnableWindow);
        foreach (Button button in buttons)
            button.onClick.RemoveListener(EnableWindowButton);
    }
}
