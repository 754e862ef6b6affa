/*
 * Destroys its own GameObject as soon as Awake runs, so the object never stays in the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevelopmentWatermark : MonoBehaviour {
    private static DevelopmentWatermark _waterMark;

	void Awake () {
        Destroy(gameObject);
        return;
    }

}
