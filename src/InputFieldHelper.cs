/*
 * Steps and clamps the integer shown in an InputField. ChangeIntValue adds an amount to the parsed
 * text. On an integer field with forceIntegerToPositive set, every end of edit calls it with 0, so
 * a typed negative becomes 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldHelper : MonoBehaviour
{
    [SerializeField] private InputField inputField;
    [SerializeField] private bool forceIntegerToPositive;

    private void OnEnable()
    {
        // OnDisable tests the same condition, so it removes the listener that was added here,
        // provided neither setting changes while the component is enabled.
        if (inputField.contentType == InputField.ContentType.IntegerNumber && forceIntegerToPositive)
        {
            inputField.onEndEdit.AddListener(OnEndEdit);
        }
    }

    private void OnDisable()
    {
        if (inputField.contentType == InputField.ContentType.IntegerNumber && forceIntegerToPositive)
        {
            inputField.onEndEdit.RemoveListener(OnEndEdit);
        }
    }

    public void ChangeIntValue(int amount)
    {
        if (inputField.contentType == InputField.ContentType.IntegerNumber)
        {
            int v = 0;
            // Empty or unparsable text counts as 0, because TryParse sets v to 0 when it fails.
            int.TryParse(inputField.text, out v);

            // Never below 0 when forceIntegerToPositive is set, e.g. "3" with -5 gives "0".
            v = forceIntegerToPositive ? Mathf.Max(0, v + amount) : v + amount;
            inputField.text = v.ToString();
        }
    }

    private void OnEndEdit(string value)
    {
        ChangeIntValue(0);
    }
}
