/*
 * Shows one sub-page at a time from a serialized list of child objects. Awake hides every
 * sub-page, and OnEnable shows the first again. Setting activePage hides the old sub-page before
 * showing the clamped new one.
 */
using UnityEngine;

public class InformationPage : MonoBehaviour
{
    [System.NonSerialized]
    public bool isSeen;

    [SerializeField]
    private GameObject[] subPages;

    private int _activePage;

    public int subPageCount
    {
        get
        {
            return subPages.Length;
        }
    }

    public int activePage
    {
        get
        {
            return _activePage;
        }
        set
        {
            SetActivePage(_activePage, false);
            // The value is clamped to the valid range, so stepping past either end stays on the
            // first or last sub-page. For example, with three sub-pages, setting 5 selects index
            // 2. SetActivePage's range check ignores any index outside the array.
            _activePage = Mathf.Clamp(value, 0, subPageCount - 1);
            SetActivePage(_activePage, true);
        }
    }

    private void SetActivePage(int index, bool val)
    {
        if (index >= 0 && index < subPageCount)
        {
            subPages[index].SetActive(val);
        }
    }

    #region UnityMethods

    private void Awake()
    {
        if (subPages == null)
        {
            subPages = new GameObject[] { };
        }

        for (var i = 0; i < subPageCount; i++)
        {
            subPages[i].SetActive(false);
        }
    }

    private void OnEnable()
    {
        activePage = 0;
    }

    #endregion UnityMethods
}
