using UnityEngine;

/// <summary>
/// Shows a commandment's change history as tablets joined by arrows, rebuilding itself when the
/// watched commandment changes.
/// </summary>
public class CommandmentHistoryTreeUI : MonoBehaviour
{
    #region UnityEditor private fields
    [SerializeField]
    private Transform contentTransform;
    [SerializeField]
    private HistoryTabletItem tabletItemPrefab;
    [SerializeField]
    private HistoryTabletArrow arrowPrefab;
    [SerializeField]
    private EscapeMenuItem escapeMenu;
    #endregion

    #region Private variables
    private Commandment currentCommandment;
    private bool isOpen = false;

    #region Purely for last second bug fix
    /// <summary>
    /// Snapshots compared each frame in Update to notice changes to the open commandment.
    /// </summary>
    private bool currentIsCondemned;
    private bool currentIsAlive;
    private int currentChangeCount;
    #endregion

    #endregion

    #region Properties
    public static CommandmentHistoryTreeUI instance { get; private set; }
    #endregion

    #region MonoBehavior callbacks
    private void OnDestroy()
    {
        instance = null;
    }
    #endregion

    private void Update()
    {
        if(currentCommandment != null)
        {
            bool needToUpdate = false;

            if (currentIsCondemned != currentCommandment.IsCondemned)
            {
                needToUpdate = true;
            }

            if (currentChangeCount != currentCommandment.changes.Count)
            {
                needToUpdate = true;
            }

            // currentIsAlive stores the negation of IsLifeForceSpent, so the comparison negates it
            // too.
            if (currentIsAlive != !currentCommandment.IsLifeForceSpent)
            {
                needToUpdate = true;
            }

            if (needToUpdate)
            {
                // Open rebuilds all tablets and refreshes the snapshots, so this fires once per
                // change, not every frame.
                Open(currentCommandment);
            }
                    
        }
    }

    #region Public methods
    public void Initialize()
    {
        instance = this;
    }

    /// <summary>
    /// Toggles the tablet UI. If the given commandment is open, closes the menu.
    /// Otherwise, opens the given commandment.
    /// </summary>
    /// <param name="cmd"></param>
    public void Toggle(Commandment cmd)
    {
        //If either the UI is closed, or the commandment given is different
        //than what the current commandment is, then rebuild everything
        if (!isOpen || currentCommandment != cmd)
        {
            Open(cmd);
        }
        else //Close the UI
        {
            Close();
        }
    }

    /// <summary>
    /// Opens the UI to show the history of the given commandment without checking for previous sanity.
    /// </summary>
    /// <param name="cmd"></param>
    public void Open(Commandment cmd)
    {
        // A null commandment closes the panel instead of opening an empty one.
        if(cmd == null)
        {
            Debug.LogWarning("Tried to open null commandment.");
            Close();
            return;
        }
        // Snapshots must be taken before building, or Update would see a mismatch next frame and
        // rebuild again.
        SetCurrent(cmd);
        isOpen = true;
        escapeMenu.Open();
        BuildFromCommandment(cmd);
        FollowingCitiesPopup.instance.Hide();

        TutorialFlags.Set(TutorialFlags.Flag.CmdTabletHistoryOpen);
    }

    private void SetCurrent(Commandment cmd)
    {
        currentCommandment = cmd;
        if(currentCommandment != null)
        {
            currentIsCondemned = cmd.IsCondemned;
            currentIsAlive = !currentCommandment.IsLifeForceSpent;
            currentChangeCount = cmd.changes.Count;
        }
    }

    /// <summary>
    /// Closes the UI
    /// </summary>
    public void Close()
    {
        isOpen = false;
        ClearCurrent();
        escapeMenu.Close();
        TutorialFlags.Clear(TutorialFlags.Flag.CmdTabletHistoryOpen);
    }

    public void ClearCurrent()
    {
        SetCurrent(null);
    }
    #endregion

    /// <summary>
    /// Spawns tablet items based on the history of the given commandment
    /// </summary>
    /// <param name="cmd"></param>
    private void BuildFromCommandment(Commandment cmd)
    {
        //Clear what is currently displayed on the content area.
        foreach(Transform child in contentTransform)
        {
            Destroy(child.gameObject);
        }

        //Iterate through the history, and set the commandment GUIs up.
        bool isFirst = true;
        foreach(Commandment.CommandmentChange change in cmd.changes)
        {
            //A 'change' will always modify at most one part of the current commandment.
            //Set the arrow to point to the right part first.
            if (!isFirst)
            {
                // An arrow goes before every tablet but the first, so n changes give n tablets and
                // n - 1 arrows.
                HistoryTabletArrow spawnedArrow = PrefabHelper.Spawn<HistoryTabletArrow>(arrowPrefab.gameObject, contentTransform);
                spawnedArrow.SetToPart(change.changedPart);
            }
            
            //If the entry is not the commandment's original state, set it to associated color.
            bool isAssociated = change != cmd.OriginalChange;
            //If life force is spent, and this is the last change, this the current state, so set
            //it to be marked as "forgotten" regardless of whether it was forgotten in the past or not.
            bool isCurrent = cmd.IsLifeForceSpent && change == cmd.CurrentChange;

            //Now that the arrow is in place, insert a tablet so it's pointing the right place.
            HistoryTabletItem x = PrefabHelper.Spawn<HistoryTabletItem>(tabletItemPrefab.gameObject, contentTransform);
            // Only the last change of a commandment whose life force is spent is drawn as
            // forgotten; earlier ones stay alive.
            x.SetToChange(change, isAssociated, !isCurrent);

            //From here on out, this is no longer the first element.
            isFirst = false;
        }

        // Forces layout now so the freshly spawned tablets are placed within this frame.
        Canvas.ForceUpdateCanvases();
    }

}
