using UnityEngine.UI;

/// <summary>
/// A scrollbar whose value can also be set without raising onValueChanged.
/// </summary>
public class ScrollbarCustom : Scrollbar
{
    public float valueNoCallback
    {
        set { SetValueWithoutNotify(value); }
    }
}
