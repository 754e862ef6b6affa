/*
 * A drop target on the commandment tablet that holds one word of its slot type. Dropping a command
 * button passes its ID to CommandmentManager, hides the dragged object and keeps it in
 * droppedObject. Dragging from the slot later removes the word and hands that same object back to
 * the event system as the thing being dragged. UpdateText refreshes the slot's sentence text and,
 * for condition slots, the tooltip and unaffected marker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class WordSlot : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler
{
    public enum Type { Condition, Action, Target };
    public Type type;
    public CommandmentManager cmdManager;
    public Image image;
    [SerializeField]
    private TabletItem tItem;

    [HideInInspector]
    public GameObject droppedObject;
    public Text text;
    Tooltip tooltip;
    public GameObject unaffectedImage;

    void Start()
    {
        var button = GetComponent<Button>();
        // Listeners run in the order added: first the text refresh, then removal of this slot's
        // word.
        button.onClick.AddListener(() => UpdateText( clear: false ));
        button.onClick.AddListener(() => cmdManager.RemoveWord( type ));
   
        SetTextVisibility(Options.SymbolSubtitles);

        if (type == Type.Condition)
        {
            tooltip = GetComponent<Tooltip>();
            unaffectedImage.SetActive( false );
        }
    }

    public void OnDrop(PointerEventData ped)
    {
        CmdButton cmdButton = ped.pointerDrag.GetComponent<CmdButton>();
        CmdButtonDrag cmdDrag = ped.pointerDrag.GetComponent<CmdButtonDrag>();

        // Ignores drags that are not command buttons with drag support.
        if (cmdButton == null || cmdDrag == null)
            return;

        switch(type)
        {
            case Type.Condition:
                // Condition and Target slots take only non-verbs; Action slots take only verbs.
                if(!cmdButton.isVerb)
                {
                    cmdManager.RemoveWord(type);
                    cmdManager.TryAddCondition(cmdButton.ID);

                    // Marks the drag as dropped and ends it here, with the button hidden and kept
                    // by this slot.
                    cmdDrag.hasOnDropRun = true;
                    droppedObject = ped.pointerDrag;
                    droppedObject.SetActive(false);
                    cmdDrag.OnEndDrag(ped);

                    UpdateText(false);
                }
                break;

            case Type.Action:
                if (cmdButton.isVerb)
                {
                    cmdManager.RemoveWord(type);
                    cmdManager.TryAddAction(cmdButton.ID);

                    cmdDrag.hasOnDropRun = true;
                    droppedObject = ped.pointerDrag;
                    droppedObject.SetActive(false);
                    cmdDrag.OnEndDrag(ped);

                    UpdateText(false);
                }
                break;

            case Type.Target:
                if (!cmdButton.isVerb)
                {
                    cmdManager.RemoveWord(type);
                    cmdManager.TryAddTarget(cmdButton.ID);

                    cmdDrag.hasOnDropRun = true;
                    droppedObject = ped.pointerDrag;
                    droppedObject.SetActive(false);
                    cmdDrag.OnEndDrag(ped);

                    UpdateText(false);
                }
                break;
        }
    }

    public void OnBeginDrag(PointerEventData ped)
    {
        // Only a slot that holds both a stored object and an assigned word can be dragged out.
        if (droppedObject == null || !cmdManager.IsWordTypeAssigned(this.type))
            return;

        CmdButtonDrag cmdDrag = droppedObject.GetComponent<CmdButtonDrag>();

        if (cmdDrag == null)
            return;

        cmdManager.RemoveWord(type);

        droppedObject.SetActive(true);
        droppedObject.transform.position = ped.position;
        // Resets the flag OnDrop set, since the button is being dragged again.
        cmdDrag.hasOnDropRun = false;

        // Redirects the ongoing drag from this slot to the button, which is placed at the pointer.
        ped.pointerDrag = droppedObject;

        droppedObject = null;
    }

    /// <summary>
    /// Empty, but implementing IDragHandler is what makes the event system choose this object as a
    /// drag target so that OnBeginDrag runs.
    /// </summary>
    public void OnDrag(PointerEventData ped)
    {
    }

    public void AssignDroppedObject(GameObject obj)
    {
        // The slot owns one hidden object; a previous one is destroyed rather than returned.
        if (droppedObject != null)
            Destroy(droppedObject);

        droppedObject = obj;
        droppedObject.SetActive(false);

        UpdateText(false);
    }

    public void UpdateText(bool clear = false)
    {
        if(tooltip != null && type == Type.Condition)
        {
            //get cities affected by this condition
            bool anyUnaffected = !GetAnyCityAffectedByCondition( cmdManager.currentFoundation.condition );
            if(anyUnaffected)
            {
                tooltip.text = cmdManager.GetTabletGUI().GetUnaffectedText(cmdManager.currentFoundation.condition);
            }
            else
            {
                //update image, update tooltip
                if (!clear)
                {
                    if(cmdManager.currentFoundation.condition != Word.Unassigned)
                        this.image.sprite = cmdManager.GetWordSprite(cmdManager.currentFoundation.condition);
                }
                tooltip.text = string.Empty;
                if (tooltip.showing)
                {
                    tooltip.tooltip.ClearTooltip();
                }
            }

            if(!clear)
            {
                // The marker shows only for an assigned condition that affects no city; clearing
                // always hides it.
                unaffectedImage.SetActive(cmdManager.currentFoundation.condition != Word.Unassigned && anyUnaffected);
            }
            else
            {
                unaffectedImage.SetActive(false);
            }
        }

        // Runs for every slot type and rebuilds the text from the whole current commandment.
        this.text.text = cmdManager.GetTabletGUI().CreateTextFromCommandment( cmdManager.currentFoundation, false );
    }

    bool GetAnyCityAffectedByCondition(Word word)
    {
        var cities = Map.current.cities;
        foreach(var city in cities)
        {
            foreach(var follower in city.followers)
            {
                // Stops at the first applicable follower; with no cities or followers the result
                // is false.
                if(follower.IsApplicable(word))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetTextVisibility(bool isVisible)
    {
        // Unity's bool check also skips a text reference that is unassigned or destroyed.
        if (text)
        {
            this.text.gameObject.SetActive(isVisible);
        }
    }
}
