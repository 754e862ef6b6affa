using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu: a stack of pages of which only the top one shows. A page is named by its
/// GameObject's name (e.g. "Graveyard"); the first page of the list is the bottom of the stack and
/// stays. Buttons open a page with PushPage and go back with PopPage.
/// </summary>
public class Menu : MonoBehaviour
{
    [SerializeField]
    private GameObject[] pages;

    private readonly Stack<GameObject> openPages = new Stack<GameObject>();

    private void Awake()
    {
        // Set up here rather than in Start: GameInitializer pushes a page as soon as the scene has
        // loaded, before Start runs.
        foreach (GameObject page in pages)
        {
            page.SetActive(false);
        }
        openPages.Push(pages[0]);
        pages[0].SetActive(true);
    }

    public void PushPage(string pageName)
    {
        GameObject page = Array.Find(pages, p => p.name == pageName);
        openPages.Peek().SetActive(false);
        openPages.Push(page);
        page.SetActive(true);
    }

    public void PopPage()
    {
        if (openPages.Count <= 1)
            return;

        openPages.Pop().SetActive(false);
        openPages.Peek().SetActive(true);
    }
}
