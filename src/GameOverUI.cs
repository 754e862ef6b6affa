/*
 * Ends a run either when the map reports zero followers or when the player confirms giving up, and
 * keeps influence totals in PlayerPrefs while playing. Influence changes add to used, received and
 * highest totals. ToGameOverRoutine sends those totals to analytics, resets them, waits, swaps the
 * game-over objects in, pauses time and waits for the continue button. After that it obtains a
 * save name if none exists, writes a chronicler record, deletes the save files and fades to the
 * end screen with the record's path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{
    public Map map;
    public GameTimeSpeeds gameTime;
    [Space]
    public Button continueButton;
    public ScreenFade screenFade;
    [Space]
    public GameObject pausMenu;
    public Dialog giveUpDialog;
    [Space]
    public float gameOverDelay = 1f;
    [Space]
    public List<GameObject> enableList = Memory.New<List<GameObject>>();
    public List<GameObject> disableList = Memory.New<List<GameObject>>();

    public readonly UnityEvent OnGameOver = Memory.New<UnityEvent>();

    readonly string usedInfluenceKey = string.Format("gameplay/influence/{0}", "used");
    readonly string receivedInfluenceKey = string.Format("gameplay/influence/{0}", "received");
    readonly string highestInfluenceKey = string.Format("gameplay/influence/{0}", "highest");

    /// <summary>
    /// Static, so other code can tell that the game-over screen is up: true from the end of the
    /// delay until the record has been written.
    /// </summary>
    static bool _isActive = false;
    public static bool IsActive
    {
        get { return _isActive; }
    }

    int UsedInfluence
    {
        get { return PlayerPrefs.GetInt(this.usedInfluenceKey, 0); }
        set { PlayerPrefs.SetInt(this.usedInfluenceKey, value); }
    }

    int ReceivedInfluence
    {
        get { return PlayerPrefs.GetInt(this.receivedInfluenceKey, 0); }
        set { PlayerPrefs.SetInt(this.receivedInfluenceKey, value); }
    }

    int HighestInfluence
    {
        get { return PlayerPrefs.GetInt(this.highestInfluenceKey, 0); }
        set { PlayerPrefs.SetInt(this.highestInfluenceKey, value); }
    }

    void Start()
    {
        map.OnZeroFollowers.AddListener(OnZeroFollowers);
        GodCurrency.instance.OnInfluenceChanged += OnInfluenceChanged;
        Map.current.OnWorldFinishedLoading += OnWorldFinishedLoading;
    }

    void OnDestroy()
    {
        // Careful: the destructors OnDestroy may be called in the same frame
        // so "instance" may be already destroyed
        if (GodCurrency.instance != null)
        {
            GodCurrency.instance.OnInfluenceChanged -= OnInfluenceChanged;
        }

        if (Map.current != null)
        {
            Map.current.OnWorldFinishedLoading -= OnWorldFinishedLoading;
        }
    }

    /// <summary>
    /// Resets the used and received totals on the first world load only, since the handler
    /// unsubscribes itself; the highest total is kept.
    /// </summary>
    void OnWorldFinishedLoading()
    {
        UsedInfluence = ReceivedInfluence = 0;
        Map.current.OnWorldFinishedLoading -= OnWorldFinishedLoading;
    }

    /// <summary>
    /// Decreases count as used and increases as received: 10 to 7 adds 3 to used, and 7 to 12 adds
    /// 5 to received and raises highest to 12 if it was lower. An increase is not counted as
    /// received when before is -1.
    /// </summary>
    void OnInfluenceChanged(int before, int after)
    {
        UsedInfluence += (after < before) ? (before - after) : 0;
        HighestInfluence = Mathf.Max(HighestInfluence, after);

        if (before != -1)
        {
            ReceivedInfluence += (after > before) ? (after - before) : 0;
        }
    }

    void OnZeroFollowers()
    {
        OnGameOver.Invoke();
        // Removing the listener keeps a later zero-follower event from starting the routine a
        // second time.
        map.OnZeroFollowers.RemoveListener(OnZeroFollowers);
        StartCoroutine(ToGameOverRoutine());
    }

    public void GiveUp()
    {
        giveUpDialog.Show("Are you sure?", OnGiveUp);
    }

    void OnGiveUp()
    {
        pausMenu.SetActive(false);

        OnGameOver.Invoke();
        map.OnZeroFollowers.RemoveListener(OnZeroFollowers);
        SaveDataContext.Get().statistics.Data.gaveUp = true;

        StartCoroutine(ToGameOverRoutine());
    }

    IEnumerator ToGameOverRoutine()
    {
        // A missing Playthrough key reads as 0, so the first game over stores 1.
        int previousValue = PlayerPrefs.GetInt("Playthrough");
        PlayerPrefs.SetInt("Playthrough", previousValue + 1);

        SaveDataContext context = SaveDataContext.Get();

        // Set highest cause-of-death
        context.statistics.Data.mostCommonCauseOfDeath = FollowerDeathTracker.instance.GetHighestCauseOfDeathAll();

        AnalyticHelper.GameOver(context); // Note: Make sure this is the first api call 

        AnalyticHelper.Influence(this.UsedInfluence, this.ReceivedInfluence, this.HighestInfluence);
        this.UsedInfluence = this.ReceivedInfluence = this.HighestInfluence = 0;

        // A realtime wait, so the delay does not depend on the game's time scale.
        yield return new WaitForSecondsRealtime(gameOverDelay);

        _isActive = true;
        enableList.AddRange(UnderworldGameOverEnableDisableList.EnableList);
        disableList.AddRange(UnderworldGameOverEnableDisableList.DisableList);

        enableList.ForEach(go => go.SetActive(true));
        disableList.ForEach(go => go.SetActive(false));

        if (GlobalSFXStore.Store.eventGameOver != null)
        {
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.eventGameOver);
        }

        gameTime.PushOverrideSpeed(GameTimeSpeeds.Index.FULLPAUSE);

        // The loop repeats only when no save name was obtained, and then shows the continue button
        // again.
        while (true)
        {
            bool @continue = false;
            continueButton.gameObject.SetActive(true);
            // Each pass captures a fresh flag, and RemoveAllListeners below clears this handler
            // before another pass adds one.
            continueButton.onClick.AddListener(() => { @continue = true; });

            while (!@continue)
            {
                yield return null;
            }

            continueButton.onClick.RemoveAllListeners();
            continueButton.gameObject.SetActive(false);

            if (context.name.isNone)
            {
                Future<string>.Owner saveName = Future<string>.Create();

                yield return StartCoroutine(context.GetSaveName(saveName));

                if (!saveName.HasValue)
                {
                    continue;
                }

                context.name = Smooth.Algebraics.Option.Some(saveName.GetValue(string.Empty));
            }

            ChroniclerSaveData.Data data = ChroniclerSaveData.CreateData(context);
            // The record's file name comes from the current local time, from year down to seconds.
            string filePath = ChroniclerSaveData.GetPath(DateTime.Now.ToString("yyyyMMddHHmmss"));
            SaveFile save = SaveFile.Get();
            // Every file that SaveFile lists is deleted before the chronicler record is written.
            save.GetAll().ForEach(i => save.Delete(i.fullPath));
            ChroniclerSaveData.Save(filePath, data);

            screenFade.StartFadeOut(() => GameInitializer.SwitchGameOverEndScreen(filePath));
            continueButton.interactable = false;
            _isActive = false;
            break;
        }
    }
}
