using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The balloon over a follower: its name as title and, while it walks on a commandment's errand,
/// the commandments it follows. It turns to face the camera.
/// </summary>
public class CommandmentBalloon : MonoBehaviour
{
    [SerializeField]
    private TextMesh titleText;
    [SerializeField]
    private TextMesh commandmentText;
    [Tooltip("The balloon's highest point, above which other follower UI is placed.")]
    [SerializeField]
    private Transform top;

    private CommandmentManager cmdManager;
    private new Camera camera;
    private readonly StringBuilder builder = new StringBuilder();

    public bool IsActive => gameObject.activeSelf;

    public Vector3 HeighestWorldPosition => top != null ? top.position : transform.position;

    public void Init(CommandmentManager cmdManager)
    {
        this.cmdManager = cmdManager;
        camera = Camera.main;
        gameObject.SetActive(false);
    }

    public void SetTitleText(string title)
    {
        if (titleText) titleText.text = title;
    }

    public Transform GetTextTransform()
    {
        return commandmentText != null ? commandmentText.transform : transform;
    }

    /// <summary>
    /// Shows the commandments the follower acts on, one a line; with none it hides.
    /// </summary>
    public void Show(List<CommandmentFoundation> affectedBy)
    {
        if (affectedBy == null || affectedBy.Count == 0)
        {
            Hide();
            return;
        }

        builder.Length = 0;
        foreach (var foundation in affectedBy)
        {
            if (builder.Length > 0) builder.Append('\n');
            builder.Append(TabletGUI.CreateTextFromCommandment(foundation.condition, foundation.action, foundation.target));
        }
        if (commandmentText) commandmentText.text = builder.ToString();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        if (camera == null) camera = Camera.main;
        if (camera != null) transform.rotation = camera.transform.rotation;
    }
}
