/*
 * Switches between the menu, world, end-screen and loading scenes by spawning a temporary
 * GameInitializer object that survives scene loads and runs a coroutine, then destroys itself.
 * Loading a game shows the loading scene, adds the world scene, starts a new game or loads a save
 * through SaveDataContext, removes the loading scene and runs the callback. End-screen and
 * menu-page switches load their scene, then pass the path or page name to the EndScreen or Menu
 * found in it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameInitializer : MonoBehaviour
{
    private const int MENU_SCENE_INDEX = 1;
    private const int WORLD_SCENE_INDEX = 2;
    private const int ENDSCREEN_SCENE_INDEX = 4;
    private const int LOADING_SCENE_INDEX = 5;
    
    /// <summary>
    /// True when the last load was started with a null or empty path, meaning a new game.
    /// </summary>
    public static bool LatestGameIsNew { get; private set; }

    public static void SwitchNewGame()
    {
        SwitchLoadGame(string.Empty);
    }

    public static void SwitchLoadGame(string filePath, Action loadingDoneCallback = null)
    {
        // The helper is created before the scene switch; its Awake marks it DontDestroyOnLoad, so
        // its coroutine keeps running after the Single load.
        var initializer = CreateInitializer();
        SceneManager.LoadScene(LOADING_SCENE_INDEX, LoadSceneMode.Single);
        initializer.StartCoroutine(initializer.LoadProcess(filePath, loadingDoneCallback));
    }

    public static void SwitchMenu()
    {
        SceneManager.LoadScene(MENU_SCENE_INDEX, LoadSceneMode.Single);
        Smooth.Pools.Pool.ClearAll();
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public static void SwitchMenu(string pageName)
    {
        var initializer = CreateInitializer();
        initializer.StartCoroutine(initializer.MenuPageProcess(pageName));
        // This cleanup runs right away, while the menu scene is still loading in the coroutine.
        Smooth.Pools.Pool.ClearAll();
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public static void SwitchGameOverEndScreen(string path)
    {
        var initializer = CreateInitializer();
        initializer.StartCoroutine(initializer.EndScreenProcess(path, SwitchMenu));
    }

    public static void SwitchGraveyardEndScreen(string path)
    {
        var initializer = CreateInitializer();
        initializer.StartCoroutine(initializer.EndScreenProcess(path, () =>
        {
            SwitchMenu("Graveyard");
        }));
    }

    private static GameInitializer CreateInitializer()
    {
        var initGameObject = new GameObject("GameInitializer");
        var initializer = initGameObject.AddComponent<GameInitializer>();

        return initializer;
    }

	private void Awake()
	{
        DontDestroyOnLoad(gameObject);
	}

    private IEnumerator LoadProcess(string filePath, Action loadingDoneCallback)
    {
        // The previous setting is saved so it can be restored once loading has finished.
        var runInBG = Application.runInBackground;
        Application.runInBackground = true;
        yield return null;

        LatestGameIsNew = string.IsNullOrEmpty(filePath);

        LoadingScreen.SetProgress(0, "Loading objects");

        var op = SceneManager.LoadSceneAsync(WORLD_SCENE_INDEX, LoadSceneMode.Additive);
        while (!op.isDone)
        {
            // The world scene's load progress is passed to the loading screen every frame.
            LoadingScreen.SetSubProgress(op.progress);

            yield return null;
        }

        Scene scene = SceneManager.GetSceneByBuildIndex(WORLD_SCENE_INDEX);
        // The world scene becomes the active scene before setup, so objects created during Init
        // are placed in it.
        SceneManager.SetActiveScene(scene);
        yield return this.Init(filePath);
        
        op = SceneManager.UnloadSceneAsync(LOADING_SCENE_INDEX);
        yield return op;
        
        yield return null;

        Application.runInBackground = runInBG;

        if (null != loadingDoneCallback)
        {
            loadingDoneCallback();
        }

        Destroy(this.gameObject);
    }

    private IEnumerator EndScreenProcess(string path, Action switchScene)
    {
        yield return SceneManager.LoadSceneAsync(ENDSCREEN_SCENE_INDEX, LoadSceneMode.Single);
        // The lookup runs only after the end scene has finished loading, so its EndScreen exists.
        EndScreen endScreenUI = FindObjectOfType<EndScreen>();
        endScreenUI.Initialize(path, switchScene);
        Destroy(this.gameObject);
    }

    private IEnumerator MenuPageProcess(string pageName)
    {
        yield return SceneManager.LoadSceneAsync(MENU_SCENE_INDEX, LoadSceneMode.Single);
        var menu = FindObjectOfType<Menu>();
        menu.PushPage(pageName);
        Destroy(this.gameObject);
    }

    private IEnumerator Init(string filePath)
    {
        // A null or empty path chooses a new game, which also clears the context's savePath.
        if (string.IsNullOrEmpty(filePath))
        {
            yield return this.NewGame();
        }
        else
        {
            yield return this.LoadGame(filePath);
        }
    }

    private IEnumerator NewGame()
    {
        var context = SaveDataContext.Get();
        context.savePath = string.Empty;
        yield return context.NewGameCoroutine();
    }

    private IEnumerator LoadGame(string filePath)
    {
        var context = SaveDataContext.Get();
        context.savePath = filePath;
        yield return context.LoadGameCoroutine();
    }
}
