/*
 * Holds one chronicler message: its text, whether it may be removed, show and hide callbacks, and
 * labels plus callbacks for a left and a right option. Every value is set once in the constructor
 * and exposed read-only. Omitted callbacks are null and omitted labels are empty, so readers
 * should null-check a callback before invoking it.
 */
using UnityEngine;

public class ChroniclerMessage
{
    string _text = string.Empty;
    bool _removable = true;

    System.Action _onShow;
    System.Action _onHide;
    System.Action _onLeft;
    System.Action _onRight;

    string _optionTextLeft = string.Empty;
    string _optionTextRight = string.Empty;

    public ChroniclerMessage(string text, bool removable = true, System.Action onShow = null, System.Action onHide = null, string optionTextLeft = "", string optionTextRight = "", System.Action onLeft = null, System.Action onRight = null)
    {
        _text = text;
        _removable = removable;
        _onShow = onShow;
        _onHide = onHide;
        _optionTextLeft = optionTextLeft;
        _optionTextRight = optionTextRight;
        _onLeft = onLeft;
        _onRight = onRight;
    }

    public string Text { get { return _text; } }
    public bool Removable { get { return _removable; } }

    public System.Action OnShow { get { return _onShow; } }
    public System.Action OnHide { get { return _onHide; } }

    public string OptionTextLeft { get { return _optionTextLeft; } }
    public string OptionTextRight { get { return _optionTextRight; } }

    public System.Action OnLeft { get { return _onLeft; } }
    public System.Action OnRight { get { return _onRight; } }
}
