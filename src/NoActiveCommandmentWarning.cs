/*
 * Shows or hides the no-commandment prompt whenever CommandmentManager reports a change in whether
 * faith is decreasing, and plays a warning sound each time the prompt turns on.
 */
using UnityEngine;

public class NoActiveCommandmentWarning : MonoBehaviour
{
    [SerializeField]
    private GameObject noCommandmentPromt;

    private CommandmentManager cmdManager;

    private void Start()
    {
        cmdManager = CommandmentManager.instance;
        cmdManager.OnFaithDecreasingChanged += Enable;
    }

    private void OnDestroy()
    {
        // Null when the object is destroyed before Start ran, in which case there is nothing to
        // unsubscribe.
        if(cmdManager != null)
        {
            cmdManager.OnFaithDecreasingChanged -= Enable;
        }
    }

    private void Enable(bool enable)
    {
        noCommandmentPromt.SetActive(enable);

        if (enable)
        {
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.faithLossWarning, 1f);
        }
    }
}
