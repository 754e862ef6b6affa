using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws attention to objects (mostly UI), as the tutorial and the votes do: a highlighted object
/// gets a copy of the highlight prefab as its child, stretched over it, until it is unhighlighted.
/// </summary>
public class ObjectHighlighter : MonoBehaviour
{
    public const string TAG = "ObjectHighlighter";

    [SerializeField]
    private GameObject highlightPrefab;

    private readonly Dictionary<GameObject, GameObject> highlights = new Dictionary<GameObject, GameObject>();

    public static ObjectHighlighter GetInstance()
    {
        return Tag.GetComponent<ObjectHighlighter>(TAG);
    }

    /// <summary>
    /// Highlighting an object twice keeps one highlight; unhighlighting one that has none does
    /// nothing.
    /// </summary>
    public void HighlightObject(GameObject target, bool highlight = true)
    {
        GameObject current;
        bool has = highlights.TryGetValue(target, out current) && current != null;

        if (highlight && !has)
        {
            GameObject instance = Instantiate(highlightPrefab, target.transform);
            var rect = instance.transform as RectTransform;
            if (rect != null)
            {
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
            highlights[target] = instance;
        }
        else if (!highlight && has)
        {
            Destroy(current);
            highlights.Remove(target);
        }
    }
}
