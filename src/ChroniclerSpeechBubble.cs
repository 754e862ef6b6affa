/*
 * Shows one chronicler message at a time in a fading canvas, with either a click-to-continue area
 * or up to two option buttons. Messages passed to Queue wait first-in first-out. Update shows the
 * next one only when no bubble is shown or fading, so each queued message appears after the
 * previous one has been hidden and faded. Show replaces the current message at once, and the
 * onHide it stores runs when Hide is called with runOnHideEvent true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ChroniclerSpeechBubble : MonoBehaviour
{
	private bool IsFading
	{
		get
		{
			return this._canvasController.IsFadeActive;
		}
	}

	public bool IsShown
	{
		get
		{
			return this._canvasController.IsShown && !this._canvasController.IsFadeActive;
		}
	}

	private void Awake()
	{
		this._messageQueue = new Queue<ChroniclerMessage>();
	}

	/// <summary>
	/// At most one message is dequeued per frame.
	/// </summary>
	private void Update()
	{
		if (!this.IsFading && !this.IsShown && this._messageQueue.Count > 0)
		{
			this.Show(this._messageQueue.Dequeue());
		}
	}

	public void Queue(string text, bool removable = true, Action onShow = null, Action onHide = null, string optionTextLeft = "", string optionTextRight = "", Action onLeft = null, Action onRight = null)
	{
		this.Queue(new ChroniclerMessage(text, removable, onShow, onHide, optionTextLeft, optionTextRight, onLeft, onRight));
	}

	public void Queue(ChroniclerMessage message)
	{
		this._messageQueue.Enqueue(message);
	}

	public void ClearQueue()
	{
		// The null check covers a call made before Awake has created the queue.
		if (this._messageQueue != null)
		{
			this._messageQueue.Clear();
		}
	}

	public void Show(ChroniclerMessage message)
	{
		this.Show(message.Text, message.Removable, message.OnShow, message.OnHide, message.OptionTextLeft, message.OptionTextRight, message.OnLeft, message.OnRight);
	}

	public void Show(string text, bool removable = true, Action onShow = null, Action onHide = null, string optionTextLeft = "", string optionTextRight = "", Action onLeft = null, Action onRight = null)
	{
		this._generalText.text = text;
		bool hasLeftOption = !string.IsNullOrEmpty(optionTextLeft);
		bool hasRightOption = !string.IsNullOrEmpty(optionTextRight);
		if (onLeft != null && !hasLeftOption)
		{
			Debug.LogWarning("onLeft has an action but the text string is empty.");
		}
		if (onRight != null && !hasRightOption)
		{
			Debug.LogWarning("onRight has an action but the text string is empty.");
		}
		if (hasLeftOption)
		{
			this._optionTextLeft.text = optionTextLeft;
		}
		if (hasRightOption)
		{
			this._optionTextRight.text = optionTextRight;
		}
		this._optionButtonLeft.gameObject.SetActive(hasLeftOption);
		this._optionButtonRight.gameObject.SetActive(hasRightOption);
		// Listeners are reset so a previous message's callbacks cannot fire. Hide is added before
		// onLeft and onRight, so the bubble closes, running onHide, before the option's action,
		// which may queue further messages.
		this._optionButtonLeft.onClick.RemoveAllListeners();
		this._optionButtonRight.onClick.RemoveAllListeners();
		this._optionButtonLeft.onClick.AddListener(delegate
		{
			this.Hide();
		});
		this._optionButtonRight.onClick.AddListener(delegate
		{
			this.Hide();
		});
		if (onLeft != null)
		{
			this._optionButtonLeft.onClick.AddListener(delegate
			{
				onLeft();
			});
		}
		if (onRight != null)
		{
			this._optionButtonRight.onClick.AddListener(delegate
			{
				onRight();
			});
		}
		bool hasOptions = hasLeftOption || hasRightOption;
		this._optionsParent.SetActive(hasOptions);
		// Closing by click needs a removable message with no options; for example, a removable
		// message with a Yes option shows buttons and no continue marker.
		bool clickToClose = removable && !hasOptions;
		this._speechBubbleButton.enabled = false;
		this._speechBubbleButton.enabled = clickToClose;
		this._speechBubbleButton.gameObject.SetActive(clickToClose);
		this._continueParent.SetActive(clickToClose);
		this._canvasController.Show(this._fadeTime);
		// Replaces any earlier onHide; onShow runs after the fade-in has started.
		this._onHide = onHide;
		if (onShow != null)
		{
			onShow();
		}
	}

	/// <summary>
	/// instant skips the fade; runOnHideEvent false closes without the stored callback.
	/// </summary>
	public void Hide(bool instant = false, bool runOnHideEvent = true)
	{
		if (runOnHideEvent && this._onHide != null)
		{
			this._onHide();
		}
		this._canvasController.Hide((!instant) ? this._fadeTime : 0f);
	}

	public void Hide()
	{
		this.Hide(false, true);
	}

	/// <summary>
	/// Closes with onHide and plays the page-turn sound.
	/// </summary>
	public void OnClicked()
	{
		this.Hide();
		SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.tutorialPageTurn, 1f);
	}

	[SerializeField]
	private float _fadeTime = 0.5f;

	[SerializeField]
	private Text _generalText;

	[SerializeField]
	private Button _speechBubbleButton;

	[SerializeField]
	private CanvasGroupController _canvasController;

	[Header("Continue"), SerializeField]
	private GameObject _continueParent;

	[Header("Options"), SerializeField]
	private GameObject _optionsParent;

	[SerializeField]
	private Button _optionButtonLeft;

	[SerializeField]
	private Button _optionButtonRight;

	[SerializeField]
	private Text _optionTextLeft;

	[SerializeField]
	private Text _optionTextRight;

	private Action _onHide;

	private Queue<ChroniclerMessage> _messageQueue;
}
