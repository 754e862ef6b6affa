using UnityEngine;

public class PlatformDisabler : MonoBehaviour
{
    [SerializeField]
    private GameObject[] windowsDisables;

    [SerializeField]
    private GameObject[] osxDisables;

    [SerializeField]
    private GameObject[] linuxDisables;

    private void Start()
    {
        #if UNITY_EDITOR || UNITY_STANDALONE_OSX
        // Turn off certain objects

        DisableObjects(osxDisables);
        #endif
    }

    private void DisableObjects(GameObject[] objects)
    {
        if (objects != null)
        {
            foreach (var obj in objects)
            {
                obj.SetActive(false);
            }
        }
    }
}
