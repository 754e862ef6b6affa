using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the teachings window: a task's title, description, progress and reward, and the
/// button to collect its points once it is completed.
/// </summary>
public class TaskUI : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private Text rewardText;
    [SerializeField]
    private Button collect;
    [SerializeField]
    private GameObject tutorialCollectFocus;

    private TechTree.Task task;

    public Button Collect { get { return collect; } }

    public GameObject TutorialCollectFocus { get { return tutorialCollectFocus; } }

    public void Initialize(TechTree.Task task)
    {
        this.task = task;
        titleText.text = task.Title;
        descriptionText.text = task.Description;
        rewardText.text = task.PointReward.ToString();

        task.Progress.OnValueChanged += OnProgressChanged;
        task.Completed.OnValueChanged += OnCompletedChanged;
        OnProgressChanged(task.Progress.Value);
        OnCompletedChanged(task.Completed.Value);
    }

    void OnDestroy()
    {
        if(task != null)
        {
            task.Progress.OnValueChanged -= OnProgressChanged;
            task.Completed.OnValueChanged -= OnCompletedChanged;
        }
    }

    void OnProgressChanged(int progress)
    {
        progressText.text = task.showAsPercentage
            ? string.Format("{0}%", Mathf.RoundToInt(100f * progress / task.Goal))
            : string.Format("{0}/{1}", progress, task.Goal);
    }

    /// <summary>
    /// The collect button shows once the task is completed, and not for a task already collected.
    /// </summary>
    void OnCompletedChanged(bool completed)
    {
        collect.gameObject.SetActive(completed && !task.collected);
    }
}
