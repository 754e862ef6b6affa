/*
 * Moves a dragged object with the left-button pointer and keeps a shadow object trailing it at a
 * fixed offset. When the drag ends, a pause event fires or application focus changes, the shadow
 * is hidden and the object is destroyed unless hasOnDropRun has been set to true beforehand.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CmdButtonDrag : MonoBehaviour, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Screen-space offset; with the pointer at (100, 200) the shadow sits at (98, 196).
    /// </summary>
    private static readonly Vector3 shadowOffset = new Vector3(-2, -4);

    public GameObject shadow;

    public bool hasOnDropRun = false; // Whether the drag has triggered an OnDrop event

    void Start()
    {
        PauseEvent.OnPause += OnPause;
    }

    void OnDisable()
    {
        shadow.SetActive(false);
        // Disabling the object also destroys it, so it never lingers inactive.
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        PauseEvent.OnPause -= OnPause;
    }

    private void OnPause()
    {
        shadow.SetActive(false);
        if (!hasOnDropRun)
        {
            Destroy(gameObject);
        }
    }

    // It's possible OnPause could be unregistered by the time this script is destroyed, do a backup.
    private void OnApplicationFocus(bool hasFocus)
    {
        // Runs on both focus gain and loss, since hasFocus is ignored.
        OnPause();
    }

    public void OnDrag(PointerEventData ped)
    {
        if(ped.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        transform.position = ped.position;

        if (shadow != null)
        {
            if (!shadow.activeSelf)
            {
                shadow.SetActive(true);
            }
            shadow.transform.position = transform.position + shadowOffset;
        }
    }

    public void OnEndDrag(PointerEventData ped)
    {
        if (ped.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        shadow.SetActive(false);

        if (!hasOnDropRun)
        {
            Destroy(gameObject);
        }

    }
}
