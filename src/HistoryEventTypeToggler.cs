using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A filter toggle for the history event types that share one icon.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class HistoryEventTypeToggler : MonoBehaviour
{
    [SerializeField] private Image icon;

    public Toggle Toggle { get; private set; }

    public Sprite Sprite
    {
        get { return icon.sprite; }
        set { icon.sprite = value; }
    }

    private void Awake()
    {
        Toggle = GetComponent<Toggle>();
    }
}
