/*
 * Builds and drives the tasks ("teachings") panel. On its first enable, a coroutine wires the tab
 * toggles, spawns a TaskUI entry for each task the tech tree manager already holds, and subscribes
 * so that tasks added later get entries too. Each entry goes under one of four category
 * containers. Completing a task raises its tab's notifier count; collecting it grants the reward,
 * moves the entry to the container's last section and lowers the count. Callbacks queued on
 * OnInitialized run only after one end-of-frame wait, and the collected/total points text is
 * refreshed from then on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TechTree;
using SmartLocalization;
using System.Collections;
using System.Linq;

public class TechTreeTaskUI : MonoBehaviour
{
    public TechTreeManager techTree;
    public FeedbackControls feedbackControls;

    public Toggle tasksMenubarToggle;

    [Space]
    public ToggleGroup toggleGroup;
    public ScrollRect tasksScrollRect;
    public TaskUI taskUIPrefab;

    [SerializeField] string _infoPageName = "Teachings";

    [Space]
    public RectTransform tasksContent;
    public RectTransform practicalContent;
    public RectTransform spiritualContent;
    public RectTransform dedicationContent;
    public RectTransform ascendanceContent;

    [Header("Notifiers")]
    public Notifier practicalNotifier;
    public Notifier spiritualNotifier;
    public Notifier dedicationNotifier;
    public Notifier ascendanceNotifier;
    
    private Toggle[] tabToggles;

    /// <summary>
    /// Stops re-enabling the panel from spawning every task entry again. It becomes true only after
    /// the coroutine's frame wait.
    /// </summary>
    private bool hasInitialized = false;
    /// <summary>
    /// Filled by TaskUI for tasks that are already collected, and raised once at the end of
    /// Initialize.
    /// </summary>
    private event Action OnInitialized;

    [Header("Toggle Tabs")]
    [SerializeField] [Range(0, 1)] float alphaUnselected = 120 / 255f;
    [SerializeField] Vector2 isOnToggleSize = new Vector2(210, 75);
    [SerializeField] Vector2 isOffToggleSize = new Vector2(185, 60);

    [Header("Info Page")]
    [SerializeField] Button _infoButton;

    void OnEnable()
    {
        if (hasInitialized == false)
            StartCoroutine(Initialize());

        // Added on each enable and removed with RemoveAllListeners in OnDisable, so the listener
        // count stays at one.
        _infoButton.onClick.AddListener(() =>
        {
            InformationPanel.instance.OpenPage(_infoPageName);
        });

        // The flag is set while the panel is enabled and cleared again in OnDisable.
        TutorialFlags.Set(TutorialFlags.Flag.TeachingsShown);
    }

    void OnDisable()
    {
        _infoButton.onClick.RemoveAllListeners();

        TutorialFlags.Clear(TutorialFlags.Flag.TeachingsShown);
    }

    void OnDestroy()
    {
        if (tabToggles != null)
        {
            tabToggles.ForEach(t => t.onValueChanged.RemoveAllListeners());
        }
    }

    [SerializeField] Text aquiredPointsText = default;
    int collectedPoints;
    IEnumerator Initialize()
    {
        gameObject.SetActive(true);
        // Every Toggle below the toggle group becomes a tab. Each tab is styled right away from
        // its current isOn state, so the sizes and alpha match before any click.
        tabToggles = toggleGroup.GetComponentsInChildren<Toggle>();
        tabToggles.ForEach(t =>
        {
            t.onValueChanged.AddListener(isOn => TaskTabsToggle(isOn, t));
            TaskTabsToggle(t.isOn, t);
        });
        // The three non-practical containers are switched on only while the existing tasks are
        // spawned under them, then hidden again. The practical container is left as it is.
        spiritualContent.gameObject.SetActive(true);
        dedicationContent.gameObject.SetActive(true);
        ascendanceContent.gameObject.SetActive(true);
        techTree.Tasks.ForEach(TaskUI);
        spiritualContent.gameObject.SetActive(false);
        dedicationContent.gameObject.SetActive(false);
        ascendanceContent.gameObject.SetActive(false);

        techTree.OnTaskAdded += TaskUI;
        // Waiting for the end of the frame lets the first layout pass finish before the content is
        // resized and the queued callbacks move collected entries.
        yield return new WaitForEndOfFrame();

        hasInitialized = true;
        ResizeContentRect();
        // Starts from the manager's total and is then raised locally by each Collect click.
        collectedPoints = techTree.totalPoints;
        UpdatePointText();
        if (OnInitialized != null)
            OnInitialized();
    }

    bool suitableTutorialButtonFound = false;
    /// <summary>
    /// Each category container has child 0 for Permanent and Temporary tasks and child 1 for every
    /// other difficulty. For example, a Temporary Spiritual task is spawned under
    /// spiritualContent.GetChild(0) and reports to spiritualNotifier.
    /// </summary>
    void TaskUI(Task task)
    {
        Transform parentToSpawnTaskUI = null;
        // True only for Permanent tasks. These entries are moved to the top of their section and
        // can become the tutorial target.
        bool isOneTimeTask = task.Difficulty == TaskDifficulty.Permanent;
        int indexOfArraySpawnTaskIn = (task.Difficulty == TaskDifficulty.Permanent ||
                                      task.Difficulty == TaskDifficulty.Temporary) ? 0 : 1;
        Notifier notification = null;

        switch (task.TaskType)
        {
            case TaskType.Practical:
                parentToSpawnTaskUI = practicalContent.GetChild(indexOfArraySpawnTaskIn);
                notification = practicalNotifier;
                break;
            case TaskType.Spiritual:
                parentToSpawnTaskUI = spiritualContent.GetChild(indexOfArraySpawnTaskIn);
                notification = spiritualNotifier;
                break;
            case TaskType.Dedication:
                parentToSpawnTaskUI = dedicationContent.GetChild(indexOfArraySpawnTaskIn);
                notification = dedicationNotifier;
                break;
            case TaskType.Ascendance:
                parentToSpawnTaskUI = ascendanceContent.GetChild(indexOfArraySpawnTaskIn);
                notification = ascendanceNotifier;
                break;
        }

        TaskUI taskUI = Instantiate(taskUIPrefab, parentToSpawnTaskUI);
        taskUI.Initialize(task);

        // Already-collected tasks get no completion or collect hooks. They are only queued to move
        // to the last section once initialization finishes.
        if (task.collected)
        {
            OnInitialized += () => SetLastInScrollView(taskUI);
            return;
        }

        if (isOneTimeTask == true)
        {
            taskUI.transform.SetAsFirstSibling();
        }

        // The handler removes itself through the captured variable, so the notifier is raised at
        // most once per entry. When the task is already complete, the handler is called directly,
        // and that call also unsubscribes it.
        Action onComplete = null;
        task.OnCompleted += (onComplete = () =>
        {
            task.OnCompleted -= onComplete;
            notification.Notifications++;
            if (task.TaskType == TaskType.Practical)
            {
                DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.PracticalTeachingButton,taskUI.TutorialCollectFocus);
            }
        });
        if (task.Completed.Value == true)
        {
            onComplete();
        }

        // On collect, the last tab becomes interactable, the manager is given the task, and the
        // entry moves to the final section. collectedPoints grows by the task's reward, and the
        // notifier count is lowered to undo the rise made on completion.
        taskUI.Collect.onClick.AddListener(() =>
        {
            tabToggles[tabToggles.Length - 1].interactable = true;
            techTree.CollectTechPointsFromCompletedTask(task);
            taskUI.Collect.gameObject.SetActive(false);
            task.collected = true;
            SetLastInScrollView(taskUI);
            collectedPoints += task.PointReward;
            UpdatePointText();
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.teachingsCollect);
            notification.Notifications--;
        });

        // Only the first Permanent practical task spawned becomes the tutorial target. The flag
        // stays true for the rest of the component's life.
        if (suitableTutorialButtonFound == false && task.TaskType == TaskType.Practical && isOneTimeTask == true)
        {
            DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.PracticalTeachingButton, taskUI.Collect.gameObject);
            suitableTutorialButtonFound = true;
        }
    }

    void SetLastInScrollView(TaskUI taskUI)
    {
        // Goes from the entry's section up to its category container, then reparents the entry
        // into the container's last child. For example, with sections 0, 1 and 2, the entry ends
        // up at the end of section 2. The entry must sit two levels below a container.
        var parent = taskUI.transform.parent.parent;
        int lastInScrollViewIndex = parent.childCount - 1;
        Transform lastInScrollView = parent.GetChild(lastInScrollViewIndex);

        taskUI.transform.SetParent(lastInScrollView);
        taskUI.transform.SetAsLastSibling();
    }

    void UpdatePointText()
    {
        int totalPoints = 0;
        // The total is the sum of IndexCount over all tech trees. With 3 collected and a sum of
        // 12, the text reads "3/12".
        totalPoints = techTree.TechTrees.Sum(t => t.IndexCount);
        aquiredPointsText.text = collectedPoints.ToString() + "/" + totalPoints;
    }

    void TaskTabsToggle(bool isOn, Toggle toggle)
    {
        RectTransform rectTransform = toggle.transform as RectTransform;
        // A selected tab gets the larger size and full alpha, and an unselected tab gets the
        // smaller size and alphaUnselected.
        rectTransform.sizeDelta = isOn ? isOnToggleSize : isOffToggleSize;
        var colors = toggle.colors;
        colors.normalColor = isOn ? new Color(1,1,1,1) : new Color(1,1,1,alphaUnselected); 
        toggle.colors = colors;

        // The click sound plays only while the panel is active in the hierarchy.
        if(gameObject.activeInHierarchy)
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.pressCityOverlayButton);

        ResizeContentRect();
    }

    void ResizeContentRect()
    {
        // Each active child of tasksContent is rebuilt immediately, and its size is then copied to
        // tasksContent. If several children are active, the last one's size wins.
        int[] indices = Enumerable.Range(0, tasksContent.childCount).ToArray();

        foreach (int i in indices)
        {
            var child = tasksContent.GetChild(i) as RectTransform;
            bool activeInHierarchy = child.gameObject.activeInHierarchy;
            if (activeInHierarchy)
            {
                LayoutRebuilder.MarkLayoutForRebuild(child);
                LayoutRebuilder.ForceRebuildLayoutImmediate(child);
                tasksContent.sizeDelta = new Vector2(child.sizeDelta.x, child.sizeDelta.y);
            }
        }

        // In ScrollRect, a vertical normalized position of 1 is the top, so every resize scrolls
        // back to the start.
        tasksScrollRect.verticalNormalizedPosition = 1;
    }

    void CloseWindow()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The layer masks are combined with OR. A click that hits any of these layers leaves the
        // panel open, and a click that hits none of them turns the menubar toggle off.
        int hitLayers = feedbackControls.cityLayer | feedbackControls.followerLayer | feedbackControls.hutLayer | feedbackControls.mainBuildingLayer | feedbackControls.selectionLayer;
        if (Physics.Raycast(ray, Mathf.Infinity, hitLayers) == false)
        {
            tasksMenubarToggle.isOn = false;
        }
    }
}
