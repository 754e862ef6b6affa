/*
 * Runs a bug-report form. Submit asks for confirmation, sends the input text through
 * BugReport.Send, then shows a success or failure message. Input and submit stay locked from the
 * request until cancel, failure or success unlocks them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class BugReportBehavior : MonoBehaviour
{
	public InputField input;

	public Button submit;

	public Button back;

	public Text header;

	public Dialog dialog;

	public Dialog messageBox;

	public UnityEvent onSent;

	public void SendReport()
	{
		submit.interactable = false;
		input.interactable = false;
		dialog.Show(LocalizationUtility.GetTextValue("DIALOG_SENDREPORT"), DoSend, CancelSend);
	}

	private void DoSend()
	{
		string text = input.text;
		if (BugReport.Send(text))
		{
			messageBox.Show(LocalizationUtility.GetTextValue("DIALOG_SENDREPORT_SUCCESS"), FinishSend);
		}
		else
		{
			messageBox.Show(LocalizationUtility.GetTextValue("DIALOG_SENDREPORT_FAIL"), CancelSend);
		}
	}

	/// <summary>
	/// Submit stays disabled because the input has just been cleared.
	/// </summary>
	private void FinishSend()
	{
		input.text = string.Empty;
		submit.interactable = false;
		input.interactable = true;
		onSent.Invoke();
	}

	private void CancelSend()
	{
		submit.interactable = true;
		input.interactable = true;
	}

	private void Awake()
	{
		input.onValueChanged.AddListener(OnInputChange);
	}

	private void OnInputChange(string text)
	{
		submit.interactable = !string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// Clears unsent text whenever the form is hidden.
	/// </summary>
	private void OnDisable()
	{
		input.text = string.Empty;
	}
}
