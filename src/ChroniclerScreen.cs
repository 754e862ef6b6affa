/*
 * Runs the chronicler screen. Each time the object is enabled, it reads the current State and
 * starts one delayed coroutine. That coroutine salutes and plays a scripted run of messages
 * through the shared speech bubble, which shows queued messages one at a time as each closes. The
 * time map and history events are available only in the Standard state. Several sequences end in a
 * message callback that calls SetState, so the next enable plays the follow-up: Introduction leads
 * to ReturnToTutorial or Standard, FinishIntroduction to TimeSpiralIntro, TimeSpiralIntro to
 * Standard, and Loaded back to the state stored by SetSavedState.
 */
using Smooth.Algebraics;
using Smooth.Pools;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class ChroniclerScreen : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static ChroniclerScreen instance { get; private set; }

	/// <summary>
	/// Event whose text is currently in the bubble, or null when none; it is cleared on each show,
	/// on close and on a language change.
	/// </summary>
	public HistoryEvents.HistoryEvent CurrentHistoryEvent { get; private set; }

	public ChroniclerScreen.State CurrentState
	{
		get
		{
			return this._currentState;
		}
	}

	/// <summary>
	/// Registers OnExit on both buttons before Start adds the AncestorScreen handlers, so a click
	/// first closes the bubble and sends the chronicler off, then switches screens. It also
	/// captures the exit text's colour so ActivateTransitionButtons can restore it.
	/// </summary>
	private void Awake()
	{
		ChroniclerScreen.instance = this;
		this.switchUnderworldButton.onClick.AddListener(new UnityAction(this.OnExit));
		this.exitUnderworldButton.onClick.AddListener(new UnityAction(this.OnExit));
		this._buttonTextOriginalColor = this.exitUnderworldButtonText.color;
	}

	/// <summary>
	/// Runs after Awake, so AncestorScreen.Instance and LanguageManager.Instance must exist by the
	/// first frame this object is active.
	/// </summary>
	private void Start()
	{
		this.exitUnderworldButton.onClick.AddListener(new UnityAction(AncestorScreen.Instance.GoToOverworldScreen));
		this.switchUnderworldButton.onClick.AddListener(new UnityAction(AncestorScreen.Instance.SwitchUnderworldScreen));
		LanguageManager.Instance.OnChangeLanguage += new ChangeLanguageEventHandler(this.OnChangeLanguage);
	}

	/// <summary>
	/// Enabling the object, for example through Show(true), is what replays the greeting sequence
	/// for the current state.
	/// </summary>
	private void OnEnable()
	{
		this.OnCroniclerScreenShown();
		this.timeMapGUI.OnSelectedButtonChanged += new Action<Maybe<HistoryEventButton>>(this.OnSelectedButtonChanged);
	}

	private void OnDisable()
	{
		this.timeMapGUI.OnSelectedButtonChanged -= new Action<Maybe<HistoryEventButton>>(this.OnSelectedButtonChanged);
	}

	/// <summary>
	/// Activates or deactivates the object first, then fades the canvas over 0.5 seconds, or 0 when
	/// instant.
	/// </summary>
	public void Show(bool show = true, bool instant = false)
	{
		base.gameObject.SetActive(show);
		if (show)
		{
			this._canvasController.Show((!instant) ? 0.5f : 0f);
		}
		else
		{
			this._canvasController.Hide((!instant) ? 0.5f : 0f);
		}
	}

	public void Hide(bool instant = false)
	{
		this.Show(false, instant);
	}

	/// <summary>
	/// True only once the object is active and the canvas has finished fading in.
	/// </summary>
	public bool IsShown
	{
		get
		{
			return base.gameObject.activeSelf && this._canvasController.IsShown && !this._canvasController.IsFadeActive;
		}
	}

	/// <summary>
	/// Changes what the next enable plays and starts no sequence itself. Entering Introduction
	/// records whether the player has never played, which selects the first-time or returning intro
	/// text.
	/// </summary>
	public void SetState(ChroniclerScreen.State state)
	{
		this._currentState = state;
		if (state == ChroniclerScreen.State.Introduction)
		{
			this._firstIntro = !GlobalPersistantData.HasPlayed;
		}
	}

	/// <summary>
	/// Stored for LoadedAfterDelay, which restores it once its messages finish.
	/// </summary>
	public void SetSavedState(ChroniclerScreen.State state)
	{
		this._savedState = state;
	}

	public void ActivateTransitionButtons()
	{
		this.switchUnderworldButton.interactable = true;
		this.exitUnderworldButton.interactable = true;
		this.exitUnderworldButtonText.color = this._buttonTextOriginalColor;
	}

	public void DisableTransitionButtons()
	{
		this.switchUnderworldButton.interactable = false;
		this.exitUnderworldButton.interactable = false;
		this.exitUnderworldButtonText.color = this.buttonTextDisableColor;
	}

	/// <summary>
	/// Runs on every enable.
	/// </summary>
	private void OnCroniclerScreenShown()
	{
		// The time map is initialized on the first show, not in Awake.
		if (!this._initialized)
		{
			this.Initialize();
		}
		// The switch button becomes clickable only after the first follower has died, overriding
		// whatever ActivateTransitionButtons set.
		this.switchUnderworldButton.interactable = Map.current.firstFollowerDied;
		this.CurrentHistoryEvent = null;
		// Drops messages left from the previous visit and hides the bubble instantly without its
		// onHide, so no earlier sequence's callback fires.
		this.speechBubble.ClearQueue();
		this.CloseSpeechBubble(true, false);
		// Each state starts its own coroutine after saluteDelay; KnightTutorial has no branch and
		// starts none.
		if (this._currentState == ChroniclerScreen.State.Standard)
		{
			this.OrderSalute(this.saluteDelay);
		}
		else if (this._currentState == ChroniclerScreen.State.Introduction)
		{
			this.OrderIntroduction(this.saluteDelay);
		}
		else if (this._currentState == ChroniclerScreen.State.ReturnToTutorial)
		{
			this.OrderReturnToTutorial(this.saluteDelay);
		}
		else if (this._currentState == ChroniclerScreen.State.FinishIntroduction)
		{
			this.OrderFinishIntroduction(this.saluteDelay);
		}
		else if (this._currentState == ChroniclerScreen.State.TimeSpiralIntro)
		{
			this.OrderTimeSpiralExplained(this.saluteDelay);
		}
		else if (this._currentState == ChroniclerScreen.State.Loaded)
		{
			this.OrderLoaded(this.saluteDelay);
		}
		// Screen-switch buttons are visible only in Standard, ReturnToTutorial and
		// TimeSpiralIntro.
		this.transitionButtonsParent.SetActive(this._currentState == ChroniclerScreen.State.Standard || this._currentState == ChroniclerScreen.State.ReturnToTutorial || this._currentState == ChroniclerScreen.State.TimeSpiralIntro);
		bool isStandard = this._currentState == ChroniclerScreen.State.Standard;
		this.ShowTimeMap(isStandard);
		// Outside Standard the time map is hidden, and DisplayHistoryEvent ignores calls until
		// TimeSpiralExplainedAfterDelay lifts the block.
		this._blockHistoryEvents = !isStandard;
	}

	/// <summary>
	/// Showing also refreshes the time map and writes the save's name into worldName, or an empty
	/// string when there is no SaveDataContext.
	/// </summary>
	private void ShowTimeMap(bool show = true)
	{
		this.timeMapUIParent.SetActive(show);
		this.timeMapSpiralParent.SetActive(show);
		if (show)
		{
			this.timeMapController.OnShow();
			if (this.worldName != null)
			{
				Option<SaveDataContext> option = SaveDataContext.Get().ToOption();
				this.worldName.text = option.SelectMany<string>((SaveDataContext c) => c.name).ValueOr(string.Empty);
			}
		}
	}

	/// <summary>
	/// The chronicler idles when the time map selection clears and talks when a button is selected.
	/// </summary>
	private void OnSelectedButtonChanged(Maybe<HistoryEventButton> button)
	{
		button.Do(delegate
		{
			this.chroniclerBehavior.Idle();
		}, delegate(HistoryEventButton b)
		{
			this.chroniclerBehavior.Talk();
		});
	}

	private void Initialize()
	{
		this.timeMapController.Initialize();
		this.timeMapGUI.Initialize();
		this._initialized = true;
	}

	/// <summary>
	/// Skips unsubscribing when no LanguageManager exists, so LanguageManager.Instance is not
	/// touched after the manager is gone.
	/// </summary>
	private void OnDestroy()
	{
		if (LanguageManager.HasInstance)
		{
			LanguageManager.Instance.OnChangeLanguage -= new ChangeLanguageEventHandler(this.OnChangeLanguage);
		}
		ChroniclerScreen.instance = null;
	}

	private void OrderSalute(float delay)
	{
		base.StartCoroutine(this.SaluteAfterDelay(delay));
	}

	/// <summary>
	/// Counts down in unscaled time, so the wait runs even with Time.timeScale at 0; for example,
	/// 2.5 s at 60 fps takes about 150 frames. Salute-complete stays false until the greeting
	/// bubble is hidden.
	/// </summary>
	private IEnumerator SaluteAfterDelay(float delay)
	{
		this.chroniclerBehavior.SetSaluteCompelte(false);
		float time = delay;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		this.chroniclerBehavior.Salute();
		// Shown directly rather than queued, replacing any current bubble.
		this.speechBubble.Show(this.BuildGreetingString(), true, null, delegate
		{
			this.chroniclerBehavior.SetSaluteCompelte(true);
		}, string.Empty, string.Empty, null, null);
		yield break;
	}

	private void OrderIntroduction(float delay)
	{
		base.StartCoroutine(this.IntroductionAfterDelay(delay));
	}

	/// <summary>
	/// Queues the whole introduction up front; the bubble plays each message after the previous one
	/// closes.
	/// </summary>
	private IEnumerator IntroductionAfterDelay(float delay)
	{
		this.chroniclerBehavior.SetSaluteCompelte(false);
		float time = delay;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		this.chroniclerBehavior.Salute();
		// First-time players get two messages and returning players get one; in both cases, hiding
		// the first message marks the salute complete.
		if (this._firstIntro)
		{
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_FIRSTTIME_1"), true, null, delegate
			{
				this.chroniclerBehavior.SetSaluteCompelte(true);
			}, string.Empty, string.Empty, null, null));
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_FIRSTTIME_2"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, null, string.Empty, string.Empty, null, null));
		}
		else
		{
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_NOTFIRSTTIME"), true, null, delegate
			{
				this.chroniclerBehavior.SetSaluteCompelte(true);
			}, string.Empty, string.Empty, null, null));
		}
		string helpText = LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_HELP");
		Action onShow = delegate
		{
			this.chroniclerBehavior.Talk();
		};
		string noText = LocalizationUtility.GetTextValue("DIALOG_NO");
		// Yes/No question. The chosen button hides the bubble, then sets Options.Tutorial and
		// queues the closing lines, which appear once this bubble has faded.
		this.speechBubble.Queue(new ChroniclerMessage(helpText, true, onShow, null, LocalizationUtility.GetTextValue("DIALOG_YES"), noText, delegate
		{
			Options.Tutorial = true;
			this.QueueLastIntroductionMessage(true);
		}, delegate
		{
			Options.Tutorial = false;
			this.QueueLastIntroductionMessage(false);
		}));
		yield break;
	}

	/// <summary>
	/// Only the last message's onHide leaves the screen. The accepted branch reads Options.Tutorial
	/// again at that moment, so if it changed while the messages played, the next state is Standard
	/// instead of ReturnToTutorial.
	/// </summary>
	private void QueueLastIntroductionMessage(bool acceptedTutorial)
	{
		if (acceptedTutorial)
		{
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_ACCEPTTUTORIAL_1"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, null, string.Empty, string.Empty, null, null));
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_ACCEPTTUTORIAL_2"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, null, string.Empty, string.Empty, null, null));
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_ACCEPTTUTORIAL_3"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, null, string.Empty, string.Empty, null, null));
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_ACCEPTTUTORIAL_4"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, null, string.Empty, string.Empty, null, null));
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_ACCEPTTUTORIAL_5"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, null, string.Empty, string.Empty, null, null));
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_ACCEPTTUTORIAL_6"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, delegate
			{
				AncestorScreen.Instance.GoToOverworldScreen(true);
				this.chroniclerBehavior.Exit();
				if (Options.Tutorial)
				{
					this.SetState(ChroniclerScreen.State.ReturnToTutorial);
				}
				else
				{
					this.SetState(ChroniclerScreen.State.Standard);
				}
			}, string.Empty, string.Empty, null, null));
		}
		else
		{
			this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_DECLINETUTORIAL"), true, delegate
			{
				this.chroniclerBehavior.Talk();
			}, delegate
			{
				AncestorScreen.Instance.GoToOverworldScreen(true);
				this.chroniclerBehavior.Exit();
				this.SetState(ChroniclerScreen.State.Standard);
			}, string.Empty, string.Empty, null, null));
		}
	}

	private void OrderFinishIntroduction(float delay)
	{
		base.StartCoroutine(this.FinishIntroductionAfterDelay(delay));
	}

	/// <summary>
	/// Four messages; hiding the last one sets TimeSpiralIntro so the next visit explains the time
	/// spiral.
	/// </summary>
	private IEnumerator FinishIntroductionAfterDelay(float delay)
	{
		this.chroniclerBehavior.SetSaluteCompelte(false);
		float time = delay;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		this.chroniclerBehavior.Salute();
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_FINISHINTRODUCTION_1"), true, delegate
		{
			this.chroniclerBehavior.Talk();
		}, null, string.Empty, string.Empty, null, null));
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_FINISHINTRODUCTION_2"), true, delegate
		{
			this.chroniclerBehavior.Talk();
		}, null, string.Empty, string.Empty, null, null));
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_FINISHINTRODUCTION_3"), true, delegate
		{
			this.chroniclerBehavior.Talk();
		}, null, string.Empty, string.Empty, null, null));
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_FINISHINTRODUCTION_4"), true, delegate
		{
			this.chroniclerBehavior.Talk();
		}, delegate
		{
			this.chroniclerBehavior.Exit();
			this.SetState(ChroniclerScreen.State.TimeSpiralIntro);
			AncestorScreen.Instance.GoToOverworldScreen();
		}, string.Empty, string.Empty, null, null));
		yield break;
	}

	private void OrderReturnToTutorial(float delay)
	{
		base.StartCoroutine(this.ReturnToTutorialAfterDelay(delay));
	}

	/// <summary>
	/// A single message shown with removable false and no options, so it cannot be clicked away and
	/// stays until OnExit or another Hide closes it.
	/// </summary>
	private IEnumerator ReturnToTutorialAfterDelay(float delay)
	{
		this.chroniclerBehavior.SetSaluteCompelte(false);
		float time = delay;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		this.chroniclerBehavior.Salute();
		this.speechBubble.Show(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_RETURNTOOVERWORLD"), false, null, null, string.Empty, string.Empty, null, null));
		yield break;
	}

	private void OrderTimeSpiralExplained(float delay)
	{
		base.StartCoroutine(this.TimeSpiralExplainedAfterDelay(delay));
	}

	/// <summary>
	/// The time map appears when the first message shows. When the second shows, history events are
	/// unblocked and the state becomes Standard, so the map is usable at once and later visits use
	/// the standard greeting.
	/// </summary>
	private IEnumerator TimeSpiralExplainedAfterDelay(float delay)
	{
		this.chroniclerBehavior.SetSaluteCompelte(false);
		float time = delay;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		this.chroniclerBehavior.Salute();
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_TIMESPIRAL_1"), true, delegate
		{
			this.ShowTimeMap(true);
			this.chroniclerBehavior.Talk();
		}, null, string.Empty, string.Empty, null, null));
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_TIMESPIRAL_2"), true, delegate
		{
			this._blockHistoryEvents = false;
			this.chroniclerBehavior.Talk();
			this.SetState(ChroniclerScreen.State.Standard);
		}, null, string.Empty, string.Empty, null, null));
		yield break;
	}

	private void OrderLoaded(float delay)
	{
		base.StartCoroutine(this.LoadedAfterDelay(delay));
	}

	/// <summary>
	/// After two messages the screen leaves for the overworld and restores the state stored by
	/// SetSavedState.
	/// </summary>
	private IEnumerator LoadedAfterDelay(float delay)
	{
		this.chroniclerBehavior.SetSaluteCompelte(false);
		float time = delay;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		this.chroniclerBehavior.Salute();
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_LOADGAME_1"), true, delegate
		{
			this.chroniclerBehavior.Talk();
		}, null, string.Empty, string.Empty, null, null));
		this.speechBubble.Queue(new ChroniclerMessage(LocalizationUtility.GetTextValue("CHRONICLER_LOADGAME_2"), true, delegate
		{
			this.chroniclerBehavior.Talk();
		}, delegate
		{
			AncestorScreen.Instance.GoToOverworldScreen(true);
			this.chroniclerBehavior.Exit();
			this.SetState(this._savedState);
		}, string.Empty, string.Empty, null, null));
		yield break;
	}

	/// <summary>
	/// Ignored while history events are blocked, which covers any visit that did not start in
	/// Standard until the time-spiral sequence ends. The text is shown directly and cannot be
	/// clicked away, replacing any bubble. Unless moveTimeMap is false, the time map scrolls to the
	/// event's hotspot with a sound.
	/// </summary>
	public void DisplayHistoryEvent(HistoryEvents.HistoryEvent historyEvent, bool moveTimeMap = true)
	{
		if (this._blockHistoryEvents)
		{
			return;
		}
		this.CurrentHistoryEvent = historyEvent;
		this.speechBubble.Show(historyEvent.text, false, null, null, string.Empty, string.Empty, null, null);
		this.timeMapGUI.ShowHistoryEvent(historyEvent);
		if (moveTimeMap)
		{
			this.timeMapController.MoveToHotspotByEvent(this.CurrentHistoryEvent, false);
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldSpiralScroll, 1f);
		}
	}

	/// <summary>
	/// Fades the bubble out and runs its onHide.
	/// </summary>
	public void CloseCurrentHistoryEvent()
	{
		this.CurrentHistoryEvent = null;
		this.CloseSpeechBubble(false, true);
	}

	public void CloseSpeechBubble(bool instant = false, bool runOnHideEvent = true)
	{
		this.speechBubble.Hide(instant, runOnHideEvent);
	}

	/// <summary>
	/// On a language change, closes an open history-event bubble instantly; scripted messages are
	/// left as they are.
	/// </summary>
	private void OnChangeLanguage(LanguageManager p_manager)
	{
		if (this.CurrentHistoryEvent != null)
		{
			this.CurrentHistoryEvent = null;
			this.CloseSpeechBubble(true, true);
		}
	}

	/// <summary>
	/// Builds "salute, [pre-title] god-of.\n\npeople-faith." from localization keys. Random.Range
	/// excludes its upper bound, so the variants run 1-3, 1-4 and 1-2. For example, feeling Cursed
	/// with salute variant 2, and title UNITED with variant 3, give keys
	/// CHRONICLER_GREET_SALUTE_CURSED_V2 and CHRONICLER_GREET_GOD_OF_UNITED_V3, with no pre-title.
	/// </summary>
	private string BuildGreetingString()
	{
		int saluteVariants = 3;
		int peopleFaithVariants = 2;
		int godOfVariants = 4;
		int saluteVariant = UnityEngine.Random.Range(0, saluteVariants) + 1;
		int godOfVariant = UnityEngine.Random.Range(0, godOfVariants) + 1;
		int peopleFaithVariant = UnityEngine.Random.Range(0, peopleFaithVariants) + 1;
		GlobalFaithFeeling globalFaithFeeling = GlobalFaith.instance.GetGlobalFaithFeeling();
		// Cursed and Indifference skip the pre-title; every other feeling adds one keyed by the
		// feeling name.
		bool hasGodPreTitle = globalFaithFeeling != GlobalFaithFeeling.Cursed && globalFaithFeeling != GlobalFaithFeeling.Indifference;
		string[] godTitles = new string[]
		{
			"MAINTAINERS",
			"UNITED",
			"PROFITEERS",
			"PRESERVERS",
			"FLEXIBLE"
		};
		string godTitle = godTitles.RandomElement<string>();
		string feelingKey = globalFaithFeeling.ToString().ToUpper();
		string salute = LocalizationUtility.GetTextValue(ChroniclerScreen.SaluteKey + feelingKey + ChroniclerScreen.VariationKey + saluteVariant.ToString());
		string godOf = LocalizationUtility.GetTextValue(ChroniclerScreen.GodOfKey + godTitle + ChroniclerScreen.VariationKey + godOfVariant.ToString());
		string peopleFaith = LocalizationUtility.GetTextValue(ChroniclerScreen.PeopleFaithKey + feelingKey + ChroniclerScreen.VariationKey + peopleFaithVariant.ToString());
		// The pooled builder is released right after ToString and must not be used past that
		// point.
		StringBuilder stringBuilder = StringBuilderPool.Instance.Borrow();
		stringBuilder.Append(salute);
		stringBuilder.Append(", ");
		if (hasGodPreTitle)
		{
			string godPreTitle = LocalizationUtility.GetTextValue(ChroniclerScreen.GodPreTitleKey + feelingKey);
			stringBuilder.Append(godPreTitle);
		}
		stringBuilder.Append(" ");
		stringBuilder.Append(godOf);
		stringBuilder.Append(".\n\n");
		stringBuilder.Append(peopleFaith);
		stringBuilder.Append(".");
		string result = stringBuilder.ToString();
		StringBuilderPool.Instance.Release(stringBuilder);
		return result;
	}

	/// <summary>
	/// Acts only while the screen is active in the hierarchy. It closes the bubble with its onHide,
	/// clears the time map selection and sends the chronicler off before the AncestorScreen handler
	/// switches screens.
	/// </summary>
	private void OnExit()
	{
		if (base.gameObject.activeInHierarchy)
		{
			if (this.speechBubble.IsShown)
			{
				this.CloseSpeechBubble(false, true);
			}
			this.timeMapGUI.SelectedButton = Maybe.Nothing;
			this.chroniclerBehavior.Exit();
		}
	}

	[SerializeField]
	private UnityEngine.UI.Button switchUnderworldButton;

	[SerializeField]
	private UnityEngine.UI.Button exitUnderworldButton;

	[SerializeField]
	private UnityEngine.UI.Text exitUnderworldButtonText;

	[SerializeField]
	private UnityEngine.UI.Text worldName;

	[SerializeField]
	private Color buttonTextDisableColor;

	[SerializeField]
	private ChroniclerAnimator chroniclerBehavior;

	[SerializeField]
	private GameObject timeMapUIParent;

	[SerializeField]
	private GameObject timeMapSpiralParent;

	[SerializeField]
	private TimeMapController timeMapController;

	[SerializeField]
	private TimeMapGUI timeMapGUI;

	[SerializeField]
	private GameObject transitionButtonsParent;

	[SerializeField]
	private CanvasGroupController _canvasController;

	[Header("Chronicler Speech Bubble"), SerializeField]
	private ChroniclerSpeechBubble speechBubble;

	/// <summary>
	/// Seconds of unscaled time before each sequence's salute.
	/// </summary>
	[SerializeField]
	private float saluteDelay = 2.5f;

	private ChroniclerScreen.State _currentState = ChroniclerScreen.State.Standard;

	private ChroniclerScreen.State _savedState = ChroniclerScreen.State.Standard;

	private Color _buttonTextOriginalColor;

	private bool _initialized;

	/// <summary>
	/// Set on each show outside Standard and cleared by TimeSpiralExplainedAfterDelay.
	/// </summary>
	private bool _blockHistoryEvents;

	/// <summary>
	/// Chosen in SetState(Introduction) from GlobalPersistantData.HasPlayed.
	/// </summary>
	private bool _firstIntro;

	private const string SaluteKey = "CHRONICLER_GREET_SALUTE_";

	private const string PeopleFaithKey = "CHRONICLER_GREET_PEOPLEFAITH_";

	private const string GodPreTitleKey = "CHRONICLER_GREET_GOD_PRETITLE_";

	private const string GodOfKey = "CHRONICLER_GREET_GOD_OF_";

	private const string VariationKey = "_V";

	/// <summary>
	/// Selects which scripted sequence OnCroniclerScreenShown plays next.
	/// </summary>
	public enum State
	{
		Introduction,
		ReturnToTutorial,
		FinishIntroduction,
		TimeSpiralIntro,
		Loaded,
		Standard,
		KnightTutorial
	}
}
