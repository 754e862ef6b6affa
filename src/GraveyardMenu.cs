/*
 * Builds the graveyard list of chronicler save records in Awake, one numbered button per file that
 * has a readable header and screenshot. Load and delete handlers are attached in OnEnable and
 * removed in OnDisable, which relies on Awake having filled Buttons first. Deleting one record or
 * all of them goes through a confirmation dialog, removes the file and its button, and keeps the
 * numbering and the Delete All button state in step with what is left.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraveyardMenu : MonoBehaviour
{
    public GraveyardMenuButton buttonPrefab;
    public Transform buttonsParent;
    public Dialog dialogWindow;
    public GameObject dialogWindowBackground;
    public Button deleteAll;

    public List<GraveyardMenuButton> Buttons { get; private set; }
    public DirectoryInfo SaveFolder { get; private set; }
    public string SaveExtension { get { return ".grv"; } }

	private void Awake()
	{
        FileInfo[] files = ChroniclerSaveData.GetAllFiles();
        // The counter rises only for valid files, so the numbering has no gaps: if the first of
        // three files is invalid, the other two are numbered 1 and 2.
        int counter = 1;
        Buttons = files
            .Select(file =>
            {
                ChroniclerSaveData.Header header = ChroniclerSaveData.LoadHeader(file.FullName);

                if (header == null || header.screenshot == null)
                {
                    Debug.LogWarningFormat("Warning: {0} is an invalid version", file);
                    return null;
                }
                GraveyardMenuButton fileButton = Instantiate(buttonPrefab, buttonsParent);
                fileButton.Set(file, header, counter);

                counter += 1;
                return fileButton;
            })
            .Where(obj => obj != null)
            .ToList();

        deleteAll.onClick.AddListener(DeleteAll);
    }

    private void OnEnable()
    {
        deleteAll.interactable = Buttons.Any();
        Buttons.ForEach(button =>
        {
            button.loadButton.onClick.AddListener(() => OnAnyLoadButtonClicked(button));
            button.deleteButton.onClick.AddListener(() => OnAnyDeleteButtonClicked(button));
        });
    }

    private void OnDisable()
    {
        Buttons.ForEach(button =>
        {
            // RemoveAllListeners drops the runtime handlers, so enabling the menu again does not
            // stack duplicate handlers.
            button.loadButton.onClick.RemoveAllListeners();
            button.deleteButton.onClick.RemoveAllListeners();
        });
    }

    void OnAnyLoadButtonClicked(GraveyardMenuButton button)
    {
        GameInitializer.SwitchGraveyardEndScreen(button.FileInfo.FullName);
    }

    void OnAnyDeleteButtonClicked(GraveyardMenuButton button)
    {
        // The button stops reacting to the pointer while the dialog is open; cancelling turns this
        // back on and fades the button to 0.
        button.ExpandOnPointer = false;
        dialogWindowBackground.SetActive(true);
        dialogWindow.Show("Delete?", () =>
        {
            ChroniclerSaveData.Delete(button.FileInfo.FullName);
            Buttons.Remove(button);
            Destroy(button.gameObject);
            // The remaining buttons are renumbered from 1, so deleting the second of three makes
            // the third number 2.
            int counter = 1;
            Buttons.ForEach(b =>
            {
                b.SetHeadingNumber(counter++);
            });
            dialogWindowBackground.SetActive(false);
            deleteAll.interactable = Buttons.Any();
        }, () =>
        {
            button.ExpandOnPointer = true;
            button.FadeTowards(0f);
            dialogWindowBackground.SetActive(false);
        });
    }

    void DeleteAll()
    {
        dialogWindowBackground.SetActive(true);
        dialogWindow.Show("Delete All?", () =>
        {
            // Destroy leaves Buttons unchanged during the loop, and Clear empties the list
            // afterwards.
            foreach (GraveyardMenuButton button in Buttons)
            {
                ChroniclerSaveData.Delete(button.FileInfo.FullName);
                Destroy(button.gameObject);
            }
            Buttons.Clear();
            deleteAll.interactable = Buttons.Any();
            dialogWindowBackground.SetActive(false);
        }, () =>
        {
            dialogWindowBackground.SetActive(false);
        });
    }
}
