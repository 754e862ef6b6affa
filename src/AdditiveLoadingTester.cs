/*
 * Builds a debug OnGUI panel that lists every scene in the build settings twice, once for a
 * preload test and once for a load-and-switch-camera test. Start collects the scene names and
 * fills three parallel per-scene lists. OnGUI then starts additive async loads on button presses,
 * shows their progress, and offers a follow-up button once a load passes a threshold. Both
 * sections share the same per-scene flags and operations, so a press in either section replaces
 * the operation the other section reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdditiveLoadingTester : MonoBehaviour
{
    private List<bool> isCached = new List<bool>();
    private List<bool> isLoaded = new List<bool>();
    private ReadSceneNames readSceneNames;
    private List<AsyncOperation> cache = new List<AsyncOperation>();

    private Camera mainSceneCamera;
    private Camera loadedCamera;
    private GameObject LoadedWorld;


    void Start()
    {
        // Captured once so later camera searches can tell this scene's own camera from any camera
        // an additive scene brings in.
        mainSceneCamera = Camera.main;
        readSceneNames = new ReadSceneNames();
        readSceneNames.scenes = new string[SceneManager.sceneCountInBuildSettings];
        for (int i = 0; i < readSceneNames.scenes.Length; i++)
        {
            // Turns a build path such as Assets/Scenes/Level1.unity into Level1, the plain name
            // passed to LoadSceneAsync.
            readSceneNames.scenes[i] = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
        }

        // One entry per build index keeps index i pointing at the same scene in all three lists; a
        // cache entry is only read once isCached[i] is true.
        for (int i = 0; i < readSceneNames.scenes.Length; i++)
        {
            isCached.Add(false);
            isLoaded.Add(false);
            cache.Add(new AsyncOperation());
        }
    }


    void OnGUI()
    {
        GUILayout.BeginVertical();
        GUILayout.Label("(Test 1) CacheAdditive");
        for (int i = 0; i < readSceneNames.scenes.Length; i++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(readSceneNames.scenes[i]);
            if (GUILayout.Button(" --  Pre Load"))
            {
                isCached[i] = true;
                cache[i] = SceneManager.LoadSceneAsync(readSceneNames.scenes[i], LoadSceneMode.Additive);
                // With activation held back, the load stops reporting progress at 0.9 until
                // activation is allowed, so the Open Scene check below uses 0.8 rather than 1.
                cache[i].allowSceneActivation = false;
            }
            if (isCached[i])
            {
                GUILayout.Label("Progress:  " + cache[i].progress.ToString());
            }
            if (isCached[i] && cache[i].progress >= 0.8f)
            {
                if (GUILayout.Button("  --- Open Scene"))
                {
                    cache[i].allowSceneActivation = true;
                }
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.Label("\n \n \n \n");
        GUILayout.Label("(Test2) Load and switch camera");
        for (int i = 0; i < readSceneNames.scenes.Length; i++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(readSceneNames.scenes[i]);
            if (GUILayout.Button(" --  Load but keep camera"))
            {
                isCached[i] = true;
                cache[i] = SceneManager.LoadSceneAsync(readSceneNames.scenes[i], LoadSceneMode.Additive);
            }
            if (isCached[i])
            {
                GUILayout.Label("Progress:  " + cache[i].progress.ToString());
            }
            if (isCached[i] && cache[i].isDone)
            {
                // Runs once per scene because of isLoaded: every MainCamera-tagged object other
                // than the captured main camera is disabled, and the last one found is kept as
                // loadedCamera, so the loaded scene does not take over rendering.
                if(isLoaded[i] == false){
                    isLoaded[i] = true;
                    var cams = new List<GameObject>(GameObject.FindGameObjectsWithTag("MainCamera"));
                    for (int j = 0; j < cams.Count; j++)
                    {
                        if (cams[j] != mainSceneCamera.gameObject)
                        {
                            loadedCamera = cams[j].GetComponent<Camera>();
                            loadedCamera.gameObject.SetActive(false);
                        }
                    }
                }
            }
            if (isCached[i] && cache[i].progress >= 1)
            {
                if (GUILayout.Button("  --- Switch Camera"))
                {
                    // Searches again only if no loaded camera was recorded; the two toggles below
                    // then flip both cameras' active states, so repeated presses alternate between
                    // them.
                    if(loadedCamera == null){
                        var cams = new List<GameObject>(GameObject.FindGameObjectsWithTag("MainCamera"));
                        for (int j = 0; j < cams.Count; j++)
                        {
                            if (cams[j] != mainSceneCamera.gameObject)
                            {
                                loadedCamera = cams[j].GetComponent<Camera>();
                                loadedCamera.gameObject.SetActive(false);
                            }
                        }
                    }

                    loadedCamera.gameObject.SetActive(!loadedCamera.gameObject.activeInHierarchy);
                    mainSceneCamera.gameObject.SetActive(!mainSceneCamera.gameObject.activeInHierarchy);
                }
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
    }

    public class ReadSceneNames : Object
    {
        public string[] scenes;
    }
}
