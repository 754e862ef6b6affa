/*
 * Fills the changelog screen from a text asset. The first line becomes the current title, and the
 * text after it up to the first separator becomes the current log. Everything after the separator
 * is split into lines, grouped with Group(100), and each group is shown in its own copy of the
 * history prefab.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Changelog : MonoBehaviour
{
    public const string SEPARATOR = "----------\r\n";
    public TextAsset changelog;
    public Text currentTitle, currentLog;
    public Transform historyLogParent;
    public Text historyLogPrefab;
    public float heightMargin;

    private void Awake()
    {
        string fullText = changelog.text;

        int seperatorIndex = fullText.IndexOf(SEPARATOR, 0);

        // The search only reaches as far as the separator, so the title line must come before it.
        int firstLineBreak = fullText.IndexOf('\n', 0, seperatorIndex + 1);

        currentTitle.text = fullText.Substring(0, firstLineBreak);

        UpdateHorizontalSize(currentTitle);

        // The length leaves out the title's line break and stops just before the separator.
        currentLog.text = fullText.Substring(firstLineBreak + 1, seperatorIndex - firstLineBreak - 1);


        var lines = fullText.Substring(seperatorIndex + SEPARATOR.Length).Lines().Group(100).Select(x => x.Unlines());
        foreach (var line in lines)
        {
            var newLog = Instantiate(historyLogPrefab, historyLogParent);
            newLog.gameObject.SetActive(true);
            newLog.text = line;
        }
    }

    private void Start()
    {
        // Rebuilds the layout at once, so the history entries created in Awake are sized right
        // away.
        LayoutRebuilder.ForceRebuildLayoutImmediate(historyLogParent as RectTransform);
    }

    /// <summary>
    /// Prevent pixel inaccuracies by just resizing a bit.
    /// This should fix some problems with text spill-out.
    /// </summary>
    private void UpdateHorizontalSize(Text text)
    {
        RectTransform rt = text.rectTransform;

        Vector2 sizeDelta = rt.sizeDelta;
        sizeDelta.x = text.preferredWidth;
        rt.sizeDelta = sizeDelta;
    }
}
