/*
 * Acts as a word button for building a commandment. A verb button fills the action slot. A word
 * button fills the condition slot, or the target slot once the condition is set. Clicking sets the
 * word through CommandmentManager and places a clone in the matching word slot. Hovering previews
 * the word in hoverFoundation. Dragging hands a clone to the event system as the dragged object.
 */
using Smooth.Algebraics;
using UnityEngine;
using UnityEngine.EventSystems;

public class CmdButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler {
    public string ID;

    public bool              isVerb;
    public Either<Verb,Word> Type {
        get; set;
    }

    public CommandmentManager commandmentManager;

    public GameObject shadow;

    public void OnButtonClick() {
        if (isVerb) {
            // Clicking the verb that already fills the action slot removes it, so a verb button
            // toggles.
            if (commandmentManager.currentFoundation.action != Verb.Unassigned
                && commandmentManager.currentFoundation.action == CommandmentManager.StringToVerb(ID).value) {
                commandmentManager.RemoveWord(WordSlot.Type.Action);
            }
            else if (commandmentManager.TryAddAction(ID)) {
                // Slot 0 is the condition, slot 1 the action and slot 2 the target, matching the
                // three branches here.
                commandmentManager.WordSlots[1].AssignDroppedObject(CreateClone());
                commandmentManager.hoverFoundation.action = Verb.Unassigned;
            }
        }
        else {
            if (commandmentManager.currentFoundation.condition == Word.Unassigned) {
                if (commandmentManager.TryAddCondition(ID)) {
                    commandmentManager.WordSlots[0].AssignDroppedObject(CreateClone());
                    commandmentManager.hoverFoundation.condition = Word.Unassigned;
                }
            }
            else if (commandmentManager.currentFoundation.target == Word.Unassigned) {
                if (commandmentManager.TryAddTarget(ID)) {
                    commandmentManager.WordSlots[2].AssignDroppedObject(CreateClone());
                    commandmentManager.hoverFoundation.target = Word.Unassigned;
                }
            }
        }
        // Re-applies the hover preview against the updated foundation. After a condition is
        // filled, the same word now previews as the target.
        OnPointerEnter(null);
    }

    public void OnPointerEnter(PointerEventData ped) {
        if (isVerb) {
            // The hover verb is read from Type's left value, not from ID.
            commandmentManager.hoverFoundation.action = Type.leftValue;
        }
        else {
            if (commandmentManager.currentFoundation.condition == Word.Unassigned) {
                commandmentManager.hoverFoundation.condition = CommandmentManager.TranslateToWord(ID);
            }
            else if (commandmentManager.currentFoundation.target == Word.Unassigned) {
                commandmentManager.hoverFoundation.target = CommandmentManager.TranslateToWord(ID);
            }
        }
    }

    public void OnPointerExit(PointerEventData ped) {
        if (isVerb) {
            commandmentManager.hoverFoundation.action = Verb.Unassigned;
        }
        else {
            commandmentManager.hoverFoundation.condition = CommandmentManager.TranslateToWord("None");
            commandmentManager.hoverFoundation.target    = CommandmentManager.TranslateToWord("None");
        }
    }

    public void OnBeginDrag(PointerEventData ped) {
        if (ped.button != PointerEventData.InputButton.Left) {
            return;
        }
        GameObject clone = CreateClone();
        // The clone becomes the dragged object, not this button, so the palette button stays in
        // place.
        ped.pointerDrag = clone;
    }

    public void OnDrag(PointerEventData eventData) {}

    private GameObject CreateClone() {
        GameObject    clone     = Instantiate(gameObject, transform.parent);
        RectTransform cloneRect = clone.transform.GetRectTransform();

        // The clone has its tooltips removed and raycast blocking turned off, so it does not catch
        // the pointer while being dragged.
        Destroy(clone.GetComponent<LocalizedTooltip>());
        Destroy(clone.GetComponent<Tooltip>());

        CmdButtonDrag drag = clone.AddComponent<CmdButtonDrag>();
        drag.shadow = shadow;

        CanvasGroup canvasGroup = clone.GetComponent<CanvasGroup>();
        if (!canvasGroup) {
            canvasGroup = clone.AddComponent<CanvasGroup>();
        }

        OnHoverAction onHoverAction = clone.GetComponent<OnHoverAction>();
        if (onHoverAction) onHoverAction.enabled = false;
        canvasGroup.blocksRaycasts = false;

        // The shared shadow and the clone are moved under the nearest parent Canvas as its last
        // children, so they draw over the button list. The clone keeps this button's position.
        shadow.transform.SetParent(transform.parent.GetComponentInParent<Canvas>().transform);

        cloneRect.SetParent(transform.parent.GetComponentInParent<Canvas>().transform, false);
        cloneRect.position = transform.position;
        cloneRect.ResetScale();

        return clone;
    }
}
