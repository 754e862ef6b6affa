/*
 * Opens the page named pageName on the shared InformationPanel, bypassing the popup and
 * already-seen checks.
 */
using UnityEngine;

public class InformationPageOpener : MonoBehaviour 
{
    [SerializeField]
    private string pageName;

    public void OpenPage()
    {
        InformationPanel.instance.Open(pageName, true);
    }
}
