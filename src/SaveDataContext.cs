/*
 * Drives starting, loading, saving and leaving a game session for the scene's context objects. New
 * and loaded games run as coroutines that report to the loading screen, and a failed load waits on
 * a dialog and then returns to the menu. Saving hands this context to SaveFile, either directly
 * (on quit) or through a coroutine that first gets a save name, pauses time and input, then
 * switches to the menu or offers error dialogs. The name and savePath fields carry the session's
 * identity between load, save and delete.
 */
using UnityEngine;
using Smooth.Pools;
using System;
using UnityEngine.SceneManagement;
using TwitchUnity;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Smooth.Collections;
using Smooth.Slinq;
using Smooth.Delegates;
using Smooth.Algebraics;
using UnityEngine.U2D;
using UnityEngine.UI;

public class SaveDataContext : MonoBehaviour
{
	[SerializeField] private GameObject savingDialog;
	[SerializeField] private Dialog dialog;
	[Space]
	[SerializeField] private GameObject saveNamePopup;
	[SerializeField] private FilteredInputField saveNamePopupInputField;
	[SerializeField] private Button saveNamePopupEnter;
	[SerializeField] private Button saveNamePopupBack;
	[SerializeField] private GameObject[] disableOnSaving;
	[SerializeField] private ProgressBarAnimation progressBar;

	[Header("Context")]
	public GameTime gameTime;
	public GameTimeSpeeds gameTimeSpeeds;
	public World world;
	public Map map;
	public CommandmentManager cmdManager;
	public CameraTransform camera;
	public SeasonManager seasonManager;
	public Statistics statistics;
	public BulletinBoard bulletinBoard;
	public GameOverUI gameOver;

	[Space]
	public Option<string> name;
	[NonSerialized] public string savePath;

	/// <summary>
	/// Set by either button of the load-failure dialog; LoadGameCoroutine polls it each frame
	/// before switching to the menu.
	/// </summary>
	public bool _errorHandled = false;
	
	public const string TAG = "SaveDataContext";
	/// <summary>
	/// Holds the running save-and-switch coroutine; while it is non-null a second start is ignored,
	/// and it is reset when that coroutine ends or the name prompt is cancelled.
	/// </summary>
	private Coroutine switchCoroutine;
	public static SaveDataContext Get()
	{
		return Tag.GetComponent<SaveDataContext>(TAG);
	}

	void Awake()
	{

	}

	void OnApplicationQuit()
	{
		// Uses the non-coroutine save path; its result is ignored here.
		SaveCurrentGame();
	}

	public void NewGame()
	{
		StartCoroutine(NewGameCoroutine());
	}

	public IEnumerator NewGameCoroutine()
	{
		// stepsDone starts at 1 and increments after each report, so the five calls show 0.2, 0.4,
		// 0.6, 0.8 and 1.0; nextStep returns null, so each of those yields waits one frame.
		var stepsDone = 1;
		Func<string, IEnumerator> nextStep = (text) => {
			LoadingScreen.SetProgress(stepsDone++ / 5f, text);
			return null;
		};
		yield return nextStep("Generating world");
		yield return world.Generate();
		yield return nextStep("Initializing map");
		// Ore counters are reset before the map is built, just as LoadGameCoroutine resets them
		// before loading.
		Ore.ResetCounters();
		yield return map.Initialize();
		yield return nextStep("Initializing time");
		gameTime.Init();
		gameTimeSpeeds.SetDefaultSpeed();
		yield return nextStep("Finishing up");
		seasonManager.Init();
		HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEvent(HistoryEvents.EventType.GameStart));
		yield return nextStep("Done");
	}

	public void LoadGame()
	{
		StartCoroutine(LoadGameCoroutine());
	}

	public IEnumerator LoadGameCoroutine()
	{
		LoadingScreen.SetProgress(0.5f, "Loading save file");

		yield return null;
		Ore.ResetCounters();
		// Any result other than SupportResult.Supported counts as a failed load.
		var result = SaveFile.Get().Load(this);
		if (result != SaveData.SupportResult.Supported)
		{
			// Both buttons set _errorHandled, which the loop below polls every frame before
			// returning to the menu; only the first button sends a bug report.
			dialog.Show("Failed to load game!\n send bug raport?", () => {
				BugReport.Send("Failed to load game");
				_errorHandled = true;
			}, () => {
				_errorHandled = true;
			});
			while (!_errorHandled) yield return null;
			GameInitializer.SwitchMenu();
			yield break;
		}
		gameTime.OnDeserialized();
		gameTimeSpeeds.OnDeserialized();
		LoadingScreen.SetProgress(1f, "Done");
		var saveHeader = SaveFile.Get().LoadHeader(savePath).ToOption();
		// name becomes Some only for a header with a non-null, non-empty name; otherwise it is
		// None, which makes the next save-and-switch ask for a name.
		name = saveHeader.Select(h => h.name).Where(s => s != null && !s.IsEmpty());
		yield return null;
	}

	public bool SaveCurrentGame()
	{
		// Reads the result without waiting any frames, so GetValue(false) gives false unless the
		// save routine has already set a value; an exception from the routine is logged and stored
		// as false.
		var result = Future<bool>.Create();
		var routine = this.StartCoroutineEx(SaveFile.Get().SaveCurrentGame(this, result));
		try
		{
			routine.ThrowIfException();
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			result.SetValue(false);
		}
		return result.GetValue(false);
	}

	public void SaveCurrentGameAndSwitchToMenu()
	{
		if (switchCoroutine == null)
			switchCoroutine = StartCoroutine(SaveCurrentGameAndSwitchToMenuCoroutine());
	}

	private IEnumerator SaveCurrentGameAndSwitchToMenuCoroutine()
	{
		// Don't show popup when we're standing in the same shot
		yield return null;

		// Cancelling the name prompt leaves name as None and clears switchCoroutine so the command
		// can be issued again.
		if (name.isNone)
		{
			var saveName = Future<string>.Create();
			yield return StartCoroutine(GetSaveName(saveName));
			if (saveName.HasValue)
				name = Option.Some(saveName.GetValue(string.Empty));
			else
			{
				switchCoroutine = null;
				yield break;
			}
		}

		savingDialog.SetActive(true);
		foreach (var obj in disableOnSaving)
			obj.SetActive(false);
		yield return null;
		CameraController.instance.enabled = false;
		// Only hotkeys that are enabled now are kept, so re-enabling later restores exactly those.
		var hotkeys = new List<Hotkeys>(FindObjectsOfType<Hotkeys>());
		hotkeys.RemoveAll((Hotkeys hk) => !hk.enabled);
		hotkeys.ForEach((Hotkeys hk) => hk.enabled = false);
		// The FULLPAUSE override pushed here is popped on success or in either branch of the error
		// dialog.
		gameTimeSpeeds.PushOverrideSpeed(GameTimeSpeeds.Index.FULLPAUSE);
		yield return null;
		var result = Future<bool>.Create();
		var routine = this.StartCoroutineEx(SaveFile.Get().SaveCurrentGame(this, result));
		yield return routine.coroutine;
		try
		{
			routine.ThrowIfException();
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			result.SetValue(false);
		}

		yield return progressBar.End();
		
		if (result.GetValue(false))
		{
			gameTimeSpeeds.PopOverrideSpeed();
			hotkeys.ForEach((Hotkeys hk) => hk.enabled = true);
			GameInitializer.SwitchMenu();
		}
		else
		{
			// On failure the first dialog offers a bug report; either answer leads to goToMenu,
			// whose second button keeps the player in the game and restores the hidden objects and
			// the camera.
			Dialog.Trigger goToMenu = () => dialog.Show(LocalizationUtility.GetTextValue("DIALOG_ERROR_GOTOMENU"), () => {
				gameTimeSpeeds.PopOverrideSpeed();
				hotkeys.ForEach((Hotkeys hk) => hk.enabled = true);
				GameInitializer.SwitchMenu();
			}, () => {
				gameTimeSpeeds.PopOverrideSpeed();
				hotkeys.ForEach((Hotkeys hk) => hk.enabled = true);
				foreach (var obj in disableOnSaving)
					obj.SetActive(true);
				CameraController.instance.enabled = true;
			});
			dialog.Show(LocalizationUtility.GetTextValue("DIALOG_ERROR_SAVEGAME"), () => {
				BugReport.Send("Failed to save game");
				goToMenu();
			}, goToMenu);
		}

		// These run right after the dialogs are shown, not after the player answers them.
		savingDialog.SetActive(false);
		switchCoroutine = null;
	}

	public void QuitWithoutSave()
	{
		dialog.Show(LocalizationUtility.GetTextValue("PAUSEMENU_LOOSE_SAVE_WARNING"), DeleteAndQuit);
	}

	private void DeleteAndQuit()
	{
		DeleteCurrentGame();
		GameInitializer.SwitchMenu();
	}

	public void DeleteCurrentGame()
	{
		// With no save path, nothing is deleted.
		if (!string.IsNullOrEmpty(savePath))
			SaveFile.Get().Delete(savePath);
	}

	public IEnumerator GetSaveName(Future<string>.Owner result)
	{
		saveNamePopup.SetActive(true);
		saveNamePopupInputField.Text = string.Empty;
		// Enter stays disabled while the text is empty, both here at the start and later via
		// onChangeText.
		saveNamePopupEnter.interactable = !saveNamePopupInputField.Text.IsEmpty();

		var continue_ = false;

		Action<string> onChangeText = (s) => saveNamePopupEnter.interactable = !s.IsEmpty();

		UnityEngine.Events.UnityAction onClickEnter = () => result.SetValue(saveNamePopupInputField.Text);
		UnityEngine.Events.UnityAction onClickCancel = () => continue_ = true;

		saveNamePopupInputField.OnTextChanged += onChangeText;
		saveNamePopupEnter.onClick.AddListener(onClickEnter);
		// Enter gets both listeners, so it stores the text and ends the wait; Back only ends the
		// wait and leaves result unset, so the caller sees no value.
		saveNamePopupEnter.onClick.AddListener(onClickCancel);
		saveNamePopupBack.onClick.AddListener(onClickCancel);
		while (!continue_)
			yield return null;
		saveNamePopupInputField.OnTextChanged -= onChangeText;
		saveNamePopupEnter.onClick.RemoveListener(onClickEnter);
		saveNamePopupEnter.onClick.RemoveListener(onClickCancel);
		saveNamePopupBack.onClick.RemoveListener(onClickCancel);
		saveNamePopup.SetActive(false);
	}
}
