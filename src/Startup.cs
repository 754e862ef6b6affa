/*
 * Runs one-time game setup from the first Startup to start: it instantiates startup prefabs, sets
 * up input bindings, loads options, applies mixer volumes, initializes save data and then invokes
 * onDone. The surviving object is kept across scene loads and reapplies the three volumes whenever
 * a scene loads. Later copies destroy themselves, and destroying the first one clears the shared
 * pools, its scene handler and the static instance. Static helpers define the default key bindings
 * and switch keyboard bindings between three profiles.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

public class Startup : MonoBehaviour
{
    [SerializeField]
    private AudioMixer mixer;

    /// <summary>
    /// Names of exposed mixer parameters that LoadVolume writes, one per volume option.
    /// </summary>
    [SerializeField]
    private string masterVolumeName;
    [SerializeField]
    private string musicVolumeName;
    [SerializeField]
    private string effectsVolumeName;

    [Tooltip("These prefabs will be instantiated on startup")]
    [SerializeField]
    private GameObject[] prefabs;

    [Tooltip("These prefabs will only be instantiated in debug builds")]
    [SerializeField]
    private GameObject[] debugPrefabs;

    [Tooltip("These prefabs will only be instantiated in Steam builds")]
    [SerializeField]
    private GameObject[] steamPrefabs;

    [SerializeField]
    private UnityEvent onDone;

    /// <summary>
    /// The first Startup to run Start; it stays set until that object is destroyed.
    /// </summary>
    private static Startup instance;

    private void Start()
    {
        // A duplicate destroys its GameObject and returns before any setup, so the prefabs and
        // every step below run only for the first instance.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;

            Debug.LogFormat("Crest {0}", "1.12");

            InstantiatePrefabs(prefabs);
        }

        Values._startingFromWorld = true;

        SmartLocalization.LanguageManager.SetDontDestroyOnLoad();

        SetupInput();

        // Options load before LoadVolume because the volumes are read from Options.
        Options.Load();

        LoadVolume();

        SaveData.Init();
        ChroniclerSaveData.Init();

        // onDone fires only after input, options, volumes and save data are set up.
        onDone.Invoke();

        // Keeps this object across scene loads; the sceneLoaded handler then reapplies volumes in
        // each newly loaded scene.
        DontDestroyOnLoad(gameObject);

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        // Only the registered instance tears down; a duplicate destroyed in Start fails this test
        // and leaves the shared pools and the handler alone. Clearing instance lets a later
        // Startup take over.
        if (instance == this)
        {
            Smooth.Pools.Pool.ClearAll();
        
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        
            instance = null;
        }        
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        LoadVolume();
    }

    private void InstantiatePrefabs(GameObject[] list)
    {
        foreach (GameObject prefab in list)
        {
            Instantiate(prefab);
        }
    }

    private void LoadVolume()
    {
        // With no mixer assigned, no volume is applied. Each option is a normalized value that
        // AudioVolume.NormalizedToReal converts before it is written to the mixer.
        if (mixer)
        {
            mixer.SetFloat(masterVolumeName, AudioVolume.NormalizedToReal(Options.SoundMaster));
            mixer.SetFloat(musicVolumeName, AudioVolume.NormalizedToReal(Options.SoundMusic));
            mixer.SetFloat(effectsVolumeName, AudioVolume.NormalizedToReal(Options.SoundEffects));
        }
    }

    public static void SetupInput()
    {
        // PlayerPrefs use is turned off before Init, so every binding comes from the calls below.
        cInput.usePlayerPrefs = false;

        // Each SetKey names an action with a primary input and, for camera movement, a secondary
        // arrow key.
        cInput.Init();

        //Keyboard
        cInput.SetKey("CameraLeft", "A", "LeftArrow");
        cInput.SetKey("CameraRight", "D", "RightArrow");
        cInput.SetKey("CameraForward", "W", "UpArrow");
        cInput.SetKey("CameraBackward", "S", "DownArrow");
        cInput.SetKey("CameraUp", "R");
        cInput.SetKey("CameraDown", "F");

        //Mouse
        cInput.SetKey("CameraDrag", "Mouse0");
        cInput.SetKey("CameraRotateOrbital", "Mouse1");
        cInput.SetKey("CameraRotateStationary", "Mouse2");

        //Keyboard Rotation
        cInput.SetKey("CameraRotateLeft", "Q");
        cInput.SetKey("CameraRotateRight", "E");

        //Mouse Rotation
        cInput.SetKey("CameraRotateDragLeft", "Mouse Left");
        cInput.SetKey("CameraRotateDragRight", "Mouse Right");
        cInput.SetKey("CameraRotateDragUp", "Mouse Up");
        cInput.SetKey("CameraRotateDragDown", "Mouse Down");

        //Super Dragger Rotation
        cInput.SetAxis("CameraRotateDragX", "CameraRotateDragLeft", "CameraRotateDragRight", 100, 100);
        // Each axis is built from two key names defined above, so those keys are set up first;
        // CameraZoom below follows the same pattern.
        cInput.SetAxis("CameraRotateDragY", "CameraRotateDragDown", "CameraRotateDragUp", 100, 100);

        //Zoom
        cInput.SetKey("CameraZoomIn", "Mouse Wheel Up");
        cInput.SetKey("CameraZoomOut", "Mouse Wheel Down");
        cInput.SetAxis("CameraZoom", "CameraZoomOut", "CameraZoomIn", 100, 100);

        //Time
        cInput.SetKey("Speed1", "Alpha1");
        cInput.SetKey("Speed2", "Alpha2");
        cInput.SetKey("Speed3", "Alpha3");
        cInput.SetKey("Pause", "Space");

        //UI Tablets & hotkeys
        cInput.SetKey("CommandTablet", "C");
        cInput.SetKey("WordTablet", "V");
        cInput.SetKey("Calender", "B");
        cInput.SetKey("GlobalFaith", "G");
        cInput.SetKey("Dispositions", "N");
        cInput.SetKey("WorldOverview", "O");
        cInput.SetKey("TechTree", "T");


        //Misc
        cInput.SetKey("MultiSelect", "LeftControl");
        cInput.SetKey("Back", "Escape");
    }

    /// <summary>
    /// Rebinds the keyboard camera, rotation and hotkey actions to one of three layouts; mouse,
    /// zoom, time and misc bindings stay as SetupInput left them. A profile other than 0, 1 or 2
    /// changes nothing.
    /// </summary>
    public static void UpdateInput(int profile)
    {
        switch (profile)
        {
            // Profile 0 restores the keys SetupInput assigns.
            case 0:
                {
                    //Keyboard
                    cInput.ChangeKey("CameraLeft", "A", "LeftArrow");
                    cInput.ChangeKey("CameraRight", "D", "RightArrow");
                    cInput.ChangeKey("CameraForward", "W", "UpArrow");
                    cInput.ChangeKey("CameraBackward", "S", "DownArrow");
                    cInput.ChangeKey("CameraUp", "R");
                    cInput.ChangeKey("CameraDown", "F");

                    //Keyboard Rotation
                    cInput.ChangeKey("CameraRotateLeft", "Q");
                    cInput.ChangeKey("CameraRotateRight", "E");

                    //UI Tablets & hotkeys
                    cInput.ChangeKey("CommandTablet", "C");
                    cInput.ChangeKey("WordTablet", "V");
                    cInput.ChangeKey("Calender", "B");
                    cInput.ChangeKey("GlobalFaith", "G");
                    cInput.ChangeKey("Dispositions", "N");
                    cInput.ChangeKey("WorldOverview", "O");
                    cInput.ChangeKey("TechTree", "T");

                    break;
                }
            // Profile 1 moves forward to Z, left to Q and rotate-left to A, and keeps the other
            // bindings of profile 0.
            case 1:
                {
                    //Keyboard
                    cInput.ChangeKey("CameraLeft", "Q", "LeftArrow");
                    cInput.ChangeKey("CameraRight", "D", "RightArrow");
                    cInput.ChangeKey("CameraForward", "Z", "UpArrow");
                    cInput.ChangeKey("CameraBackward", "S", "DownArrow");
                    cInput.ChangeKey("CameraUp", "R");
                    cInput.ChangeKey("CameraDown", "F");

                    //Keyboard Rotation
                    cInput.ChangeKey("CameraRotateLeft", "A");
                    cInput.ChangeKey("CameraRotateRight", "E");

                    //UI Tablets & hotkeys
                    cInput.ChangeKey("CommandTablet", "C");
                    cInput.ChangeKey("WordTablet", "V");
                    cInput.ChangeKey("Calender", "B");
                    cInput.ChangeKey("GlobalFaith", "G");
                    cInput.ChangeKey("Dispositions", "N");
                    cInput.ChangeKey("WorldOverview", "O");
                    cInput.ChangeKey("TechTree", "T");

                    break;
                }
            // Profile 2 moves the camera and rotation keys and the command and word tablets to
            // other keys; the remaining hotkeys match profile 0.
            case 2:
                {
                    //Keyboard
                    cInput.ChangeKey("CameraLeft", "A", "LeftArrow");
                    cInput.ChangeKey("CameraRight", "E", "RightArrow");
                    cInput.ChangeKey("CameraForward", "Comma", "UpArrow");
                    cInput.ChangeKey("CameraBackward", "O", "DownArrow");
                    cInput.ChangeKey("CameraUp", "P");
                    cInput.ChangeKey("CameraDown", "U");

                    //Keyboard Rotation
                    cInput.ChangeKey("CameraRotateLeft", "Quote");
                    cInput.ChangeKey("CameraRotateRight", "Period");

                    //UI Tablets & hotkeys
                    cInput.ChangeKey("CommandTablet", "K");
                    cInput.ChangeKey("WordTablet", "X");
                    cInput.ChangeKey("Calender", "B");
                    cInput.ChangeKey("GlobalFaith", "G");
                    cInput.ChangeKey("Dispositions", "N");
                    cInput.ChangeKey("WorldOverview", "O");
                    cInput.ChangeKey("TechTree", "T");

                    break;
                }
        }
    }

    /// <summary>
    /// LoadScene uses single mode and unloads the current scenes; this object survives, and
    /// OnSceneLoaded reapplies the volumes.
    /// </summary>
    public void SwitchScene(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }
}
