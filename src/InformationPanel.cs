/*
 * Shows named information pages, which are children of pageRoot, in a panel and remembers by name
 * which pages have been seen so each is shown once. InitPages builds the name-to-page map after
 * either Init for a new game or OnDeserialized after loading, and Open needs that map. Requested
 * pages wait in a queue: only the head is displayed, and Close moves on to the next. Each
 * displayed page pushes a full-pause game speed, and closing it pops that speed again.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[ProtoContract]
public class InformationPanel : MonoBehaviour
{
    [SerializeField]
    private FullscreenWindowManager fullscreenWindowManager;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Transform pageRoot;

    [SerializeField]
    private Button prevButton;

    [SerializeField]
    private Button nextButton;

    [SerializeField]
    private GameTimeSpeeds gameTimeSpeeds;

    /// <summary>
    /// Persisted through protobuf. The in-memory isSeen flags are restored from these names in
    /// InitPages.
    /// </summary>
    [ProtoMember(1)]
    private List<string> seenInformationPages;
    
    [NonSerialized]
    public bool popupsEnabled = false;

    private Dictionary<string, InformationPage> panelPages;
    private Queue<InformationPage> currentlyActive;
    private CanvasGroup cachedCanvasGroup;

    public bool isOpen
    {
        get
        {
            return panel.activeSelf;
        }
    }
    
    public static InformationPanel instance { get; private set; }

    /// <summary>
    /// Deserialization can leave the list null, so an empty one is created before the pages are
    /// mapped.
    /// </summary>
    public void OnDeserialized()
    {
        if (seenInformationPages == null)
        {
            seenInformationPages = Memory.New<List<string>>();
        }

        InitPages();
    }

    private void Awake()
    {
        instance = this;

        panel.SetActive(false);
        currentlyActive = new Queue<InformationPage>(2);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Init()
    {
        seenInformationPages = Memory.New<List<string>>();
        InitPages();
    }

    private void InitPages()
    {
        panelPages = new Dictionary<string, InformationPage>();
        int childCount = pageRoot.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = pageRoot.GetChild(i);
            var page = child.GetComponent<InformationPage>();
            if (!page)
            {
                Debug.LogWarning("No pre-existing InformationPage component on child", child);
                page = child.gameObject.AddComponent<InformationPage>();
            }

            // Pages are matched to saved names by the child object's name, so renaming a child
            // makes it look unseen again.
            if (seenInformationPages.Contains(child.name))
            {
                page.isSeen = true;
            }

            // Child names must be unique, because Dictionary.Add throws on a duplicate key.
            panelPages.Add(child.name, page);
        }
    }

    private void CanvasGroupCheck()
    {
        if (!cachedCanvasGroup) cachedCanvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Hides the panel and makes it ignore input through the CanvasGroup without deactivating it,
    /// so isOpen and the page queue stay unchanged. Passing false restores it.
    /// </summary>
    public void BlockPanel(bool p_block = true)
    {
        CanvasGroupCheck();

        cachedCanvasGroup.alpha = p_block ? 0 : 1;

        cachedCanvasGroup.blocksRaycasts = cachedCanvasGroup.interactable = !p_block;
    }

    public void ResetPagesSeenToFalse()
    {
        foreach (var pagePair in panelPages)
        {
            pagePair.Value.isSeen = false;
        }
    }

    /// <summary>
    /// Without the bypass, popups must be enabled and the page unseen, and the page is then marked
    /// and recorded as seen. With the bypass, the page is queued every time and not recorded. An
    /// unknown name only logs, because page stays null.
    /// </summary>
    public void Open(string name, bool bypassTutorial = false)
    {
        if (!bypassTutorial)
        {
            if (!popupsEnabled || string.IsNullOrEmpty(name))
            {
                return;
            }
        }

        InformationPage page;
        if (!panelPages.TryGetValue(name, out page))
        {
            Debug.LogErrorFormat("Page {0} not found", name);
        }

        if (page)
        {
            if (!page.isSeen || bypassTutorial)
            {
                if (!bypassTutorial)
                {
                    page.isSeen = true;
                    seenInformationPages.Add(name);
                }

                currentlyActive.Enqueue(page);

                // A page queued while another is displayed waits here and is shown when Close
                // reaches it.
                if (!panel.activeSelf)
                {
                    Open(page);
                }
            }
        }
    }
    
    /// <summary>
    /// Behaves like Open with the bypass set: the page is queued even if already seen, and it is
    /// not recorded as seen.
    /// </summary>
    public void OpenPage(string name)
    {
        var bypassTutorial = true;

        if (!bypassTutorial)
        {
            if (!popupsEnabled || string.IsNullOrEmpty(name))
            {
                return;
            }
        }

        InformationPage page;
        if (!panelPages.TryGetValue(name, out page))
        {
            Debug.LogErrorFormat("Page {0} not found", name);
        }

        if (page)
        {
            if (!page.isSeen || bypassTutorial)
            {
                if (!bypassTutorial)
                {
                    page.isSeen = true;
                    seenInformationPages.Add(name);
                }

                currentlyActive.Enqueue(page);

                if (!panel.activeSelf)
                {
                    Open(page);
                }
            }
        }
    }

    public void Close()
    {
        // Requires a queued page, because Queue.Dequeue throws when the queue is empty. The pause
        // pushed for the closed page is popped before the next page is displayed, and that page
        // pushes its own pause.
        InformationPage closingPage = currentlyActive.Dequeue();

        if (closingPage)
        {
            closingPage.gameObject.SetActive(false);
            gameTimeSpeeds.PopOverrideSpeed();
        }

        if (currentlyActive.Count > 0)
        {
            Open(currentlyActive.Peek());
        }
        else
        {
            ClosePanel();
        }
    }

    public void CloseAll()
    {
        if (currentlyActive.Count > 0)
        {
            // Only the head page has been displayed and has pushed a pause, so one pop balances it
            // even if more pages were waiting.
            InformationPage closingPage = currentlyActive.Dequeue();
            if (closingPage)
            {
                closingPage.gameObject.SetActive(false);
            }

            currentlyActive.Clear();
            gameTimeSpeeds.PopOverrideSpeed();
        }

        ClosePanel();
    }

    private void ClosePanel()
    {
        panel.SetActive(false);
        fullscreenWindowManager.OnWindowClosed(gameObject);
    }

    public bool IsAnyPageOpen
    {
        get { return currentlyActive.Count > 0; }
    }

    public void NextPage()
    {
        InformationPage page = currentlyActive.Peek();
        if (page)
        {
            page.activePage++;
            UpdateNextPrev(page);
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.tutorialPageTurn, 1);
        }
    }

    public void PrevPage()
    {
        InformationPage page = currentlyActive.Peek();
        if (page)
        {
            page.activePage--;
            UpdateNextPrev(page);
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.tutorialPageTurn, 1);
        }
    }

    private void Open(InformationPage page)
    {
        // This push is paired with the single pop in Close or CloseAll for the same page.
        gameTimeSpeeds.PushOverrideSpeed(GameTimeSpeeds.Index.FULLPAUSE);
        page.gameObject.SetActive(true);
        panel.SetActive(true);

        if (page.subPageCount > 1)
        {
            nextButton.gameObject.SetActive(true);
            prevButton.gameObject.SetActive(true);
            UpdateNextPrev(page);
        }
        else
        {
            nextButton.gameObject.SetActive(false);
            prevButton.gameObject.SetActive(false);
        }

        fullscreenWindowManager.OnWindowOpened(gameObject);
    }

    /// <summary>
    /// For example, with three sub-pages and activePage 2, Next is disabled and Prev is enabled.
    /// </summary>
    private void UpdateNextPrev(InformationPage page)
    {
        nextButton.SetInteractable(page.activePage < page.subPageCount - 1);
        prevButton.SetInteractable(page.activePage > 0);
    }
}
