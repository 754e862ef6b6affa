/*
 * Moves the player between the overworld and an additively loaded underworld scene, which has two
 * views, Chronicler and Advisor. It keeps the camera, lighting, audio, tutorial flags and object
 * visibility in step with the current view. Initialize starts the asynchronous scene load, and a
 * coroutine polls it; InitLevel then collects the underworld camera, its animator and the object
 * groups, and enters the Chronicler view instantly. Every later change goes through GoToScreen,
 * which runs one Transition coroutine at a time. Transition dispatches to a dive in, a climb out
 * or a switch inside the underworld, and records the new mode only when that routine ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ProtoContract]
public partial class AncestorScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
    /// is destroyed.
    /// </summary>
    static private AncestorScreen instance;
    static public AncestorScreen Instance { get { return instance; } }

    public enum ScreenMode
    {
        Overworld,
        Advisor,
        Chronicler
    }

    #region SerializeFields

    /// <summary>
    /// Maps the 0 to 1 time fraction of a dive to the interpolation weight for both rotation and
    /// position, on the way in and on the way out.
    /// </summary>
    [Header("Transition")]
    [Tooltip("The line on which we interpolate the dive angle and position")]
    [SerializeField]
    private UnityEngine.AnimationCurve _diveCurve;

    /// <summary>
    /// Used four times per round trip: the dive in, the hold at the dive target, the wait before
    /// the climb out, and the climb out itself.
    /// </summary>
    [Tooltip("This governs the overworld camera dive time.")]
    [SerializeField]
    private float _transitionTime = 2f;

    [Tooltip("The angle at which the target position for the dive is chosen. (90 is straight down, 0 is straight ahead)")]
    [SerializeField]
    private float _travelLineDiveAngle = 35f;

    [Tooltip("The target Pitch Angle during the dive, should be same as first frame of underworld camera animation.")]
    [SerializeField]
    private float _diveTargetPitch = 70;

    /// <summary>
    /// Initialize adds the GameObject of every Light found at that moment, before the underworld
    /// scene loads. Those overworld lights are switched off in the underworld and back on when
    /// returning.
    /// </summary>
    [Tooltip("The objects that are activated when switching to the overworld")]
    [SerializeField]
    private List<GameObject> _overworldObjects;
    [SerializeField]
    private CameraController _worldCamera;

    [SerializeField]
    private ScriptableSpeed _scriptableSpeed;

    [SerializeField]
    private MusicPlaylist _musicManager;

    [SerializeField]
    private EnvironmentalSoundManager _environmentalSound;

    [SerializeField]
    private Transform _cameraRig;

    /// <summary>
    /// Upper bound on how far the camera rig travels along the dive line; Initialize also squares
    /// it into _maxDistSqr.
    /// </summary>
    [SerializeField]
    private float _maximumDiveDistance;
    
    [SerializeField]
    private Material _underWorldSkyBox;

    [SerializeField]
    private Material _overWorldSkyBox;

    [SerializeField]
    private Button _advisorButton;

    [SerializeField]
    private GameObject _advisorNotificationSymbol;

    /// <summary>
    /// Shared flag that stays true from Initialize until the first underworld entry, and during
    /// each dive or climb until the cameras are swapped.
    /// </summary>
    [SerializeField]
    private BoolValue _darkenScreen;

    [SerializeField]
    private BoolReference _basicTutorialComplete;

    [SerializeField]
    private float _underWorldGUIFadeTime = 0.2f;

    [Tooltip("Underworld Lighting")]
    [SerializeField]
    private Color underworldAmbienceColor;

    [SerializeField]
    private Color underworldFogColor;   

    #endregion

    #region NonSerializeFields

    /// <summary>
    /// Chronicler state captured by OnSerialize; after a load, InitLevel passes it to
    /// SetSavedState.
    /// </summary>
    [ProtoMember(1)]
    private ChroniclerScreen.State _chroniclerStateSave;

    private ChroniclerScreen _chroniclerScreen;

    private Animator _underWorldCameraAnimator;
    private Camera _ancestorCamera;

    /// <summary>
    /// Empty until InitLevel replaces them with the objects found by their tags.
    /// </summary>
    private List<GameObject> _ChroniclerObjects = Memory.New<List<GameObject>>();
    private List<GameObject> _SharedAncestorObjects = Memory.New<List<GameObject>>();

    /// <summary>
    /// Dive end pose computed by GetWorldCameraTargets; the climb out starts from it.
    /// </summary>
    private Vector3 _TargetPosition, _TargetRotation;
    /// <summary>
    /// Rig pose stored when diving in and restored at the end of the climb out, unless
    /// goToFirstCity replaces it.
    /// </summary>
    private Vector3 _oldCameraPosition, _oldCameraRotation;


    /// <summary>
    /// False for a new game. OnSerialize sets it true, so every saved copy carries it, and it also
    /// stays true on the live object after a save. It makes InitLevel restore the saved chronicler
    /// state and lets goToFirstCity move the returning camera.
    /// </summary>
    [ProtoMember(2)]
    private bool _gameIsLoaded;

    private AsyncOperation _loadEvent;
    private Coroutine _transitionRoutine;
    private ScreenMode _currentScreenMode;
    /// <summary>
    /// Application.backgroundLoadingPriority as it was before LoadLevel lowered it; InitLevel puts
    /// it back.
    /// </summary>
    private ThreadPriority _tPriority;

    #region Animator

    /// <summary>
    /// Hashes of the underworld camera Animator's parameter names, computed once in InitLevel so
    /// that triggers need no string lookups.
    /// </summary>
    private int _cameraInstantChroniclerID;
    private int _cameraInstantAdvisorsID;
    private int _cameraAdvisorsTransitionID;
    private int _cameraChroniclerTransitionID;
    private int _cameraOverworldTransitionID;
    private int _cameraResetID;
    private int _cameraSpeedID;


    #endregion

    private float _maxDistSqr;
    /// <summary>
    /// Gates Update and GoToScreen and becomes true in InitLevel, so screen requests made before
    /// the underworld scene finishes loading are dropped silently.
    /// </summary>
    private bool _sceneFinishedLoading = false;

    #endregion

    #region Constants

    /// <summary>
    /// Real seconds waited for the camera move between the Chronicler and Advisor views.
    /// </summary>
    const float CameraSwitchTime = 2.25f;
    /// <summary>
    /// Real seconds waited after a non-instant dive while the underworld camera animation plays.
    /// </summary>
    const float CameraUnderworldDiveTime = 1.5f;
    /// <summary>
    /// Animator Speed used for instant entries, 100 times normal playback.
    /// </summary>
    const float UnderworldInstantCameraSpeed = 100;

    #endregion

    #region PublicMethods

    /// <summary>
    /// True from the moment GoToScreen starts a Transition until that coroutine clears the handle
    /// at its end.
    /// </summary>
    public bool Transitioning { get { return (_transitionRoutine != null); } }
    public ScreenMode CurrentScreenMode { get { return _currentScreenMode; } }

    void Awake()
    {
        instance = this;

        Follower.OnAnyFollowerKilled += OnFollowerDie;
    }

    void OnDestroy()
    {
        instance = null;

        // Without this, the static event would keep calling a destroyed component.
        Follower.OnAnyFollowerKilled -= OnFollowerDie;
    }

    void Update()
    {
        // Returns early until InitLevel has assigned _chroniclerScreen.
        if (!_sceneFinishedLoading) return;
        // During the tutorial, once the basic tutorial completes while the chronicler waits in
        // ReturnToTutorial, the chronicler moves on to FinishIntroduction.
        if (Options.Tutorial && _chroniclerScreen.CurrentState == ChroniclerScreen.State.ReturnToTutorial && _basicTutorialComplete.Value)
        {
            _chroniclerScreen.SetState(ChroniclerScreen.State.FinishIntroduction);
        }
        // Outside the tutorial, any chronicler state other than KnightTutorial, Standard or Loaded
        // is forced to Standard each frame.
        if (!Options.Tutorial && _chroniclerScreen.CurrentState != ChroniclerScreen.State.KnightTutorial && _chroniclerScreen.CurrentState != ChroniclerScreen.State.Standard && _chroniclerScreen.CurrentState != ChroniclerScreen.State.Loaded)
        {
            _chroniclerScreen.SetState(ChroniclerScreen.State.Standard);
        }
    }

    /// <summary>
    /// Runs before protobuf-net writes the object, so saved data always has _gameIsLoaded true and
    /// the chronicler's current state. It needs InitLevel to have set _chroniclerScreen first.
    /// </summary>
    [ProtoBuf.ProtoBeforeSerialization]
    private void OnSerialize()
    {
        _gameIsLoaded = true;
        _chroniclerStateSave = _chroniclerScreen.CurrentState;
    }

    /// <summary>
    /// Runs on every follower death and only sets the same values again after the first one.
    /// </summary>
    public void OnFollowerDie(Follower f, CauseOfDeath d)
    {
        EnableAdvisorButton();
        SetAdvisorNotification();
        Map.current.firstFollowerDied = true;
    }

    public void EnableAdvisorButton()
    {
        _advisorButton.interactable = true;
    }

    public void SetAdvisorNotification()
    {
        _advisorNotificationSymbol.SetActive(true);
    }

    public void Initialize(AdvisorManager AdvisorManager)
    {
        // Initialize world objects.
        _maxDistSqr = _maximumDiveDistance * _maximumDiveDistance;

        // This runs before LoadLevel, so only lights already in the loaded scenes are collected
        // and the underworld's own lights are left out.
        foreach (Light l in FindObjectsOfType(typeof(Light)) as Light[])
        {
            _overworldObjects.Add(l.gameObject);
        }

        // Stays darkened until the first underworld entry clears it.
        _darkenScreen.Value = true;

        LoadLevel();
    }    

    void LoadLevel()
    {            
        // Additive, so the overworld scene stays loaded alongside the underworld.
        _loadEvent = SceneManager.LoadSceneAsync("Underworld", LoadSceneMode.Additive);
        if (_loadEvent != null)
        {
            _loadEvent.priority = (int)ThreadPriority.Low;
        }
        
        // Saved here so that InitLevel can restore the global setting once the load is done.
        _tPriority = Application.backgroundLoadingPriority;
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // InitLevel needs the underworld scene's objects, which exist only after the load
        // completes.
        StartCoroutine(DelatedLevelInit());
    }

    private IEnumerator DelatedLevelInit()
    {
        bool loadComplete = false;
        while (!loadComplete)
        {
            loadComplete = (_loadEvent != null) && _loadEvent.isDone && _loadEvent.progress == 1f; // I am worried about the stability of the _loadEvent.isDone flag, hence the test for progress
            // Polls once per frame.
            yield return null;
        }

        InitLevel();
    }

    private void InitLevel()
    {
        Application.backgroundLoadingPriority = _tPriority;
        _sceneFinishedLoading = true;
        GameObject underWorldRoot = GameObject.FindGameObjectWithTag("UnderWorldScene");

        // The underworld camera is the first Camera under the tagged root, and its Animator drives
        // every underworld camera move.
        _ancestorCamera = underWorldRoot.GetComponentInChildren<Camera>();
        _underWorldCameraAnimator = _ancestorCamera.GetComponent<Animator>();
        // Unscaled time ignores Time.timeScale, matching the Time.unscaledDeltaTime waits used by
        // the transitions.
        _underWorldCameraAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        _cameraAdvisorsTransitionID = Animator.StringToHash("Advisors");
        _cameraInstantAdvisorsID = Animator.StringToHash("InstantAdvisor");

        _cameraChroniclerTransitionID = Animator.StringToHash("Chronicler");
        _cameraInstantChroniclerID = Animator.StringToHash("InstantChronicler");

        _cameraOverworldTransitionID = Animator.StringToHash("Return");
        _cameraResetID = Animator.StringToHash("Reset");
        _cameraSpeedID = Animator.StringToHash("Speed");

        // The listener is enabled, but its camera object is then deactivated, so it only hears
        // while the underworld camera is active.
        AudioListener al = _ancestorCamera.GetComponent<AudioListener>();
        al.enabled = true;
        _ancestorCamera.gameObject.SetActive(false);

        // Shared AncestorObjects... Couch background/foreground and lights.
        _SharedAncestorObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("AncestorObjectsShared"));
        Light[] lights = underWorldRoot.GetComponentsInChildren<Light>();
        for (int i = 0; i < lights.Length; i++)
            _SharedAncestorObjects.Add(lights[i].gameObject);
        // Collection happens before the hide loops below, because FindGameObjectsWithTag returns
        // only active objects.
        GameObject advisorCanvas = GameObject.FindGameObjectWithTag("UnderWorldCanvas");
        _SharedAncestorObjects.Add(advisorCanvas);

        // Chronicler only objects, animator, desk, chalkboard, etc.
        _ChroniclerObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("ChroniclerObjects"));

        _chroniclerScreen = ChroniclerScreen.instance;
        // Loaded games enter Loaded and then receive the saved state; new games start at
        // Introduction.
        if (_gameIsLoaded)
        {
            _chroniclerScreen.SetState(ChroniclerScreen.State.Loaded);
            _chroniclerScreen.SetSavedState(_chroniclerStateSave);
        }
        else
        {
            _chroniclerScreen.SetState(ChroniclerScreen.State.Introduction);
        }
        //Start with Chronicler objects hidden.
        for (int i = 0; i < _ChroniclerObjects.Count; i++)
            _ChroniclerObjects[i].SetActive(false);

        // Start with the shared background objects deactivated.
        for (int i = 0; i < _SharedAncestorObjects.Count; i++)
            _SharedAncestorObjects[i].SetActive(false);         

        // _currentScreenMode is still its default, Overworld, so this runs WorldToUnderworld with
        // no dive and makes Chronicler the starting view.
        GoToScreen(ScreenMode.Chronicler, instant: true);

        GlobalPersistantData.HasPlayed = true;


    }

    /// <summary>
    /// WorldToUnderworld sets Speed to 100 for an instant entry and back to 1 after its wait.
    /// </summary>
    void SetUnderworldTransitionsInstant(bool instant = true)
    {
        _underWorldCameraAnimator.SetFloat(_cameraSpeedID, instant ? UnderworldInstantCameraSpeed : 1f);
    }

    /// <summary>
    /// Turns a different screen onto the mode passed in.
    /// If already at that screen, does nothing.
    /// </summary>
    public void GoToScreen(ScreenMode targetScreen, bool instant = false, bool goToFirstCity = false)
    {
        // Requests made before InitLevel, during another transition, or for the current mode are
        // dropped; only the busy case logs a warning.
        if (!_sceneFinishedLoading)
            return;

        if (_transitionRoutine != null)
        {
            Debug.LogWarningFormat("Tried to transition to {0} but failed. Current transition must end.", targetScreen);
            return;
        }

        if (targetScreen == _currentScreenMode)
            return;

        // Storing the handle makes Transitioning true and refuses further requests until
        // Transition clears it.
        _transitionRoutine = StartCoroutine(Transition(_currentScreenMode, targetScreen, instant, goToFirstCity));
    }

    /// <summary>
    /// Net effect per mode: Chronicler sets ChroniclerShown, ChroniclerEverShown and
    /// UnderworldShown. Advisor sets AdvisorsShown and UnderworldShown and clears ChroniclerShown.
    /// Overworld clears ChroniclerShown, UnderworldShown and AdvisorsShown, the last one right
    /// after the else branch set it, while ChroniclerEverShown stays set.
    /// </summary>
    private void UpdateTutorialFlagsByScreenMode(ScreenMode mode)
    {
        bool showUnderworld = mode == ScreenMode.Advisor || mode == ScreenMode.Chronicler;

        if (mode == ScreenMode.Chronicler)
        {
            TutorialFlags.Set(TutorialFlags.Flag.ChroniclerShown);
            TutorialFlags.Set(TutorialFlags.Flag.ChroniclerEverShown);
        }
        else
        {
            TutorialFlags.Set(TutorialFlags.Flag.AdvisorsShown);
            TutorialFlags.Clear(TutorialFlags.Flag.ChroniclerShown);
        }

        if (showUnderworld)
            TutorialFlags.Set(TutorialFlags.Flag.UnderworldShown);
        else
        {
            TutorialFlags.Clear(TutorialFlags.Flag.UnderworldShown);
            TutorialFlags.Clear(TutorialFlags.Flag.AdvisorsShown);
        }
    }

    public void AdvisorScreenButtonPressed()
    {
        GoToAdvisorScreen();
    }

    public void GoToAdvisorScreen()
    {
        GoToScreen(AncestorScreen.ScreenMode.Advisor);
    }

    public void GoToChroniclerScreen()
    {
        GoToScreen(AncestorScreen.ScreenMode.Chronicler);
    }

    public void GoToOverworldScreen()
    {
        GoToOverworldScreen(false);
    }

    /// <summary>
    /// Acts only from an underworld view and is never instant; goToFirstCity is passed on to
    /// UnderworldToWorld.
    /// </summary>
    public void GoToOverworldScreen(bool goToFirstCity)
    {
        if (_currentScreenMode == ScreenMode.Advisor || _currentScreenMode == ScreenMode.Chronicler)
            GoToScreen(ScreenMode.Overworld, false, goToFirstCity);
    }

    /// <summary>
    /// Toggles between the two underworld views and does nothing in the overworld.
    /// </summary>
    public void SwitchUnderworldScreen()
    {
        if (_currentScreenMode == ScreenMode.Chronicler)
        {
            GoToScreen(ScreenMode.Advisor);
        }
        else if (_currentScreenMode == ScreenMode.Advisor)
        {
            GoToScreen(ScreenMode.Chronicler);

        }
    }
    #endregion

    #region TransitoryLogic

    /// <summary>
    /// The mode and handle change only after the chosen routine ends, so UnderworldToWorld still
    /// reads the old mode and CurrentScreenMode reports the old view throughout.
    /// </summary>
    IEnumerator Transition(ScreenMode from, ScreenMode to, bool instant, bool goToFirstCity = false)
    {
        if (from == to)
        {
            Debug.LogErrorFormat("Cannot transition to/from the same screen ({0})", from);
            yield break;
        }

        UpdateTutorialFlagsByScreenMode(to);

        // Overworld to either underworld view dives in, underworld to overworld climbs out, and
        // the remaining case, one underworld view to the other, switches.
        if (from == ScreenMode.Overworld && ScreenModeIsUnderworld(to))        
            yield return WorldToUnderworld(to, instant);
        else if (ScreenModeIsUnderworld(from) && to == ScreenMode.Overworld)        
            yield return UnderworldToWorld(instant, goToFirstCity);
        else
            yield return UnderworldSwitch(from, to, instant);


        _currentScreenMode = to;
        _transitionRoutine = null;
    }

    IEnumerator WorldToUnderworld(ScreenMode to, bool instant)
    {
        if (!ScreenModeIsUnderworld(to))
        {
            Debug.LogErrorFormat("Screen mode is not supported {0}", to);
            yield break;
        }
        // Paired with PopOverrideSpeed at the end of UnderworldToWorld, so the full pause lasts
        // the whole underworld stay.
        GameTimeSpeeds.Instance.PushOverrideSpeed(GameTimeSpeeds.Index.FULLPAUSE);        

        _darkenScreen.Value = true;
        _scriptableSpeed.lockInteractivity = true;

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldOpen);

        _oldCameraPosition = _cameraRig.position;
        _oldCameraRotation = _cameraRig.localEulerAngles;
        GetWorldCameraTargets(out _TargetPosition, out _TargetRotation);

        float time = 0;

        // With _transitionTime 2, after 0.5 real seconds time is 1.5 and fraction is 1 - 1.5 / 2 =
        // 0.25, which the curve turns into the weight for both Slerp and Lerp. Clamp01 keeps
        // fraction at 1 when the last frame overshoots below zero.
        if (!instant)
        {            
            time = _transitionTime;
            while (time > 0)
            {
                time -= Time.unscaledDeltaTime;
                float fraction = Mathf.Clamp01(1f - time / _transitionTime);
                _cameraRig.localEulerAngles = Vector3.Slerp(_oldCameraRotation, _TargetRotation, _diveCurve.Evaluate(fraction));
                _cameraRig.position = Vector3.Lerp(_oldCameraPosition, _TargetPosition, _diveCurve.Evaluate(fraction));
                yield return null;
            }
        }
        // Snaps exactly to the target, which also covers instant mode, where the loop is skipped.
        _cameraRig.localEulerAngles = _TargetRotation;
        _cameraRig.position = _TargetPosition;
        // Holds at the dive target, so a non-instant entry with _transitionTime 2 takes 2 + 2 +
        // 1.5 = 5.5 real seconds.
        if (!instant)
        {
            time = _transitionTime;
            while (time > 0)
            {
                time -= Time.unscaledDeltaTime;
                yield return null;
            }
        }

        bool toChronicler = to == ScreenMode.Chronicler;
        bool toAdvisor = !toChronicler;

        // Camera swap: the overworld rig goes off, the underworld camera comes on, and the
        // animator is triggered toward the target view.
        _cameraRig.gameObject.SetActive(false);
        _worldCamera.enabled = false;
        _ancestorCamera.gameObject.SetActive(true);

        _underWorldCameraAnimator.SetTrigger(toChronicler ? _cameraInstantChroniclerID : _cameraInstantAdvisorsID);

        // The screen is undarkened only after the cameras and triggers have been switched.
        _darkenScreen.Value = false;
        
        RenderSettings.skybox = _underWorldSkyBox;
        RenderSettings.fogColor = underworldFogColor;
        RenderSettings.ambientLight = underworldAmbienceColor;

        // Refreshes environment lighting after the skybox and ambient colour change.
        DynamicGI.UpdateEnvironment();

        _environmentalSound.isInUnderworld = true;
        _musicManager.SwitchBetweenUnderworld(true);
        
        // Chronicler objects appear only for a Chronicler entry, shared objects always appear, and
        // overworld objects are hidden.
        for (int i = 0; i < _ChroniclerObjects.Count; i++)
        {
            _ChroniclerObjects[i].SetActive(toChronicler);
        }

        for (int i = 0; i < _SharedAncestorObjects.Count; i++)
        {
            _SharedAncestorObjects[i].SetActive(true);
        }

        for (int i = 0; i < _overworldObjects.Count; i++)
        {
            _overworldObjects[i].SetActive(false);
        }

        SetUnderworldTransitionsInstant(instant);
        
        // The chronicler UI is hidden here and shown again after the wait, but only when entering
        // Chronicler.
        _chroniclerScreen.Hide(true);

        // Advisor visits are counted here and in UnderworldSwitch, once per arrival at the Advisor
        // view.
        if (toAdvisor)
        {
            Statistics.GetInstance().Data.numAdvisorVisits++;
            DeathQueue.instance.EnableHangoutFollowers();
        }
        if (instant)
        {
            // HACK: Wait half a second, to make sure we're in the correct place before choosing a dialog poses jaw.
            time = 0.5f;
            while (time > 0)
            {
                time -= Time.unscaledDeltaTime;
                yield return null;
            }
        }
        else
        {
            // Wait enough time for the underworld Camera to reach its location behind the desk.
            time = CameraUnderworldDiveTime;
            while (time > 0)
            {
                time -= Time.unscaledDeltaTime;
                yield return null;
            }
        }

        // Hack, currently need to deactivate and reactivate the chroniclers canvas, I don't know why.
        //  So for now just show it here again in case chronicler mode is starting.
        if (toChronicler)
            _chroniclerScreen.Show(instant: true);

        // Restores normal animator speed so that later switches animate.
        if (instant)
            SetUnderworldTransitionsInstant(false);
    }

    IEnumerator UnderworldToWorld(bool instant, bool goToFirstCity)
    {
        // _currentScreenMode still holds the view being left, because Transition updates it only
        // afterwards.
        bool fromChronicler = _currentScreenMode == ScreenMode.Chronicler;
        _darkenScreen.Value = true;
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldClose);


        // The Return trigger fires while the screen darkens, and the wait below gives it time to
        // play.
        _underWorldCameraAnimator.SetTrigger(_cameraOverworldTransitionID);
        
        if (fromChronicler && _chroniclerScreen.IsShown)
            _chroniclerScreen.Hide(instant: false);

        if (!instant)
        {
            float time = _transitionTime;
            while (time > 0)
            {
                time -= Time.unscaledDeltaTime;
                yield return null;
            }
        }


        // After the wait, the overworld rig comes back still at the dive target, and Reset is
        // triggered before the underworld camera is hidden.
        _cameraRig.gameObject.SetActive(true);
        _worldCamera.enabled = true;
        _underWorldCameraAnimator.SetTrigger(_cameraResetID);

        _ancestorCamera.gameObject.SetActive(false);

        _darkenScreen.Value = false;

        RenderSettings.skybox = _overWorldSkyBox;

        // Overworld fog and ambience come from the current season rather than from stored values.
        RenderSettings.fogColor = SeasonManager.instance.GetCurrentDistanceFogColor();
        RenderSettings.ambientLight = SeasonManager.instance.GetCurrentAmbienceColor();

        DynamicGI.UpdateEnvironment();

        DeathQueue.instance.DisableHangoutFollowers();

        _environmentalSound.isInUnderworld = false;
        _musicManager.SwitchBetweenUnderworld(false);

        for (int i = 0; i < _ChroniclerObjects.Count; i++)
        {
            _ChroniclerObjects[i].SetActive(false);
        }

        for (int i = 0; i < _SharedAncestorObjects.Count; i++)
        {
            _SharedAncestorObjects[i].SetActive(false);
        }

        for (int i = 0; i < _overworldObjects.Count; i++)
        {
            _overworldObjects[i].SetActive(true);
        }

        // Only when _gameIsLoaded: the climb then ends at the controller's initial game pose
        // instead of the pose saved at dive time. It starts from a dive target computed from that
        // pose's own forward and right axes.
        if (goToFirstCity && _gameIsLoaded) // Should only work when loading not intro
        {
            CameraController camGetter = _cameraRig.GetComponent<CameraController>();

            var pair = camGetter.InitialGameTransform();
            _oldCameraPosition = pair._1;
            _oldCameraRotation = pair._2.eulerAngles;

            GetWorldCameraTargets(_oldCameraPosition, _oldCameraRotation, Quaternion.Euler(_oldCameraRotation) * Vector3.forward, Quaternion.Euler(_oldCameraRotation) * Vector3.right, out _TargetPosition, out _TargetRotation);
        }

        // Reverse dive: weight 0 is the dive target and weight 1 the restored pose, using the same
        // curve and timing as the way in.
        if (!instant)
        {
            float time = _transitionTime;
            while (time > 0)
            {
                time -= Time.unscaledDeltaTime;
                float fraction = Mathf.Clamp01(1f - time / _transitionTime);
                
                _cameraRig.localEulerAngles = Vector3.Slerp(_TargetRotation, _oldCameraRotation, _diveCurve.Evaluate(fraction));
                _cameraRig.position = Vector3.Lerp(_TargetPosition, _oldCameraPosition, _diveCurve.Evaluate(fraction));

                yield return null;
            }
        }

        // Snapped exactly in case the loop stopped short of weight 1 or was skipped.
        _cameraRig.localEulerAngles = _oldCameraRotation;
        _cameraRig.position = _oldCameraPosition;

       
        // Ends the full pause pushed by WorldToUnderworld; interactivity unlocks last.
        GameTimeSpeeds.Instance.PopOverrideSpeed();

        _scriptableSpeed.lockInteractivity = false;
    }

    /// <summary>
    /// The instant flag only produces a warning here, so a switch always takes CameraSwitchTime.
    /// </summary>
    IEnumerator UnderworldSwitch(ScreenMode from, ScreenMode to, bool instant)
    {
        if (!ScreenModeIsUnderworld(from) || !ScreenModeIsUnderworld(to))
        {
            Debug.LogErrorFormat("Cannot switch underworld mode from {0} to {1}. One or both are not underworld modes.", from, to);
            yield break;
        }
        if (instant)
            Debug.LogWarningFormat("Instant transition not possible from {0} to {1}.", from, to);

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldCharacterChange);

        bool toChronicler = to == ScreenMode.Chronicler;
        bool toAdvisors = !toChronicler;

        _underWorldCameraAnimator.SetTrigger(toAdvisors ? _cameraAdvisorsTransitionID : _cameraChroniclerTransitionID);
        
        if (toAdvisors)
        {
            _chroniclerScreen.Hide(instant: false);            
            Statistics.GetInstance().Data.numAdvisorVisits++;
            DeathQueue.instance.EnableHangoutFollowers();

        }
        else
        {
            // Chronicler objects appear before the camera move so they are in view as it arrives;
            // for advisors they are hidden only after the move.
            for (int i = 0; i < _ChroniclerObjects.Count; i++)
            {
                _ChroniclerObjects[i].SetActive(true);
            }
        }

        float time = CameraSwitchTime;
        
        while (time > 0)
        {
            time -= Time.unscaledDeltaTime;
            yield return null;
        }

        if (toAdvisors)
        {
            for (int i = 0; i < _ChroniclerObjects.Count; i++)
            {
                _ChroniclerObjects[i].SetActive(false);
            }
        }
        else
        {
            // The chronicler UI returns only once the camera has arrived.
            _chroniclerScreen.Show(instant: true);
            
        }
    }

    #endregion

    /// <summary>
    /// Advisor and Chronicler count as underworld; only Overworld does not.
    /// </summary>
    bool ScreenModeIsUnderworld(ScreenMode mode)
    {
        return (mode != ScreenMode.Overworld);
    }

    /// <summary>
    /// Uses the rig's current pose and axes.
    /// </summary>
    void GetWorldCameraTargets(out Vector3 position, out Vector3 rotation)
    {
        GetWorldCameraTargets(_cameraRig.position, _cameraRig.localEulerAngles, _cameraRig.forward, _cameraRig.right, out position, out rotation);
    }

    /// <summary>
    /// The dive runs down the travel line, _travelLineDiveAngle below the horizontal in the
    /// camera's heading, to the ground or at most _maximumDiveDistance, and ends pitched at
    /// _diveTargetPitch with the heading kept.
    /// </summary>
    void GetWorldCameraTargets(Vector3 fromPosition, Vector3 fromRotation, Vector3 forward, Vector3 right, out Vector3 position, out Vector3 rotation)
    {
        // Forward is flattened onto the horizontal plane. A straight-down forward gives a zero
        // heading, so the target then equals fromPosition.
        Vector3 heading = new Vector3(forward.x, 0f, forward.z).normalized;
        // A positive angle about the right axis tilts the heading downward; at 35 degrees
        // travelLine is about 0.82 horizontal and -0.57 vertical.
        Vector3 travelLine = Quaternion.AngleAxis(_travelLineDiveAngle, right) * heading;
        float distance = _maximumDiveDistance;
        // Only a downward line can reach the plane y = 0. From height 20, 20 / 0.57 is about 35,
        // so with a maximum of 100 the dive stops after about 35 units at y = 0.
        if (travelLine.y < 0f)
        {
            distance = Mathf.Min(distance, fromPosition.y / -travelLine.y);
        }
        position = fromPosition + travelLine * distance;
        // Pitch becomes _diveTargetPitch, while yaw and roll are kept from the starting rotation.
        rotation = new Vector3(_diveTargetPitch, fromRotation.y, fromRotation.z);
    }

}
