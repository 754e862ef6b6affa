/*
 * Configures one pair of verb buttons: the positive button gets the verb and the negative one its
 * contradiction verb. Each button receives its sprite from the manager, a tooltip key, commandment
 * button data, a click handler and fixed tint colors, and its parent gets the undiscovered-slot
 * sprite.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Smooth.Algebraics;

public class VerbPairUI : MonoBehaviour
{
    private Verb verb;

    [SerializeField]
    private GameObject posObject;
    [SerializeField]
    private GameObject posParent;
    [SerializeField]
    private GameObject negObject;
    [SerializeField]
    private GameObject negParent;

    public Verb Verb
    {
        get
        {
            return verb;
        }
    }

    public void Initialize(Verb verb, CommandmentManager cmdManager, GameObject shadowObject)
    {
        this.verb = verb;

        SetObject(verb, posObject, posParent, cmdManager, shadowObject);
        // Both sides share the same shadow and manager; only the verb differs.
        SetObject(Commandment.GetContradictionVerb(verb), negObject, negParent, cmdManager, shadowObject);
    }

    private void SetObject(Verb verb, GameObject go, GameObject parent, CommandmentManager cmdManager, GameObject shadowObject)
    {
        Image image = go.GetComponent<Image>();
        image.sprite = cmdManager.GetVerbSprite(verb);

        LocalizedTooltip tooltip = go.GetComponent<LocalizedTooltip>();
        tooltip.SetKey(string.Format("WORDTABLET_VERB_TOOLTIP_{0}", verb.ToString().ToUpper()));

        CmdButton commandment = go.GetComponent<CmdButton>();
        // ID is the verb's enum name, and Type wraps the verb as the Left case of Either, marking
        // the button as a verb rather than a word.
        commandment.ID = verb.ToString();
        commandment.Type = Either<Verb, Word>.Left(verb);
        commandment.isVerb = true;
        commandment.commandmentManager = cmdManager;
        commandment.shadow = shadowObject;

        Button button = go.GetComponent<Button>();
        // AddListener does not clear earlier listeners, so initializing the same pair twice would
        // make one click call OnButtonClick twice.
        button.onClick.AddListener(commandment.OnButtonClick);
        ColorBlock cb = new ColorBlock();
        cb.normalColor = new Color32(255, 255, 255, 255);
        cb.highlightedColor = new Color32(210, 210, 210, 255);
        cb.pressedColor = new Color32(171, 171, 171, 255);
        // Disabled buttons are greyed and drawn at half alpha.
        cb.disabledColor = new Color32(141, 146, 146, 128);
        cb.colorMultiplier = 1f;
        cb.fadeDuration = 0.1f;
        button.colors = cb;

        Image parentImage = parent.GetComponent<Image>();
        parentImage.sprite = Values.commandment.verbUndiscoveredSlotSprite;
    }

    public GameObject GetVerbObject(bool positive)
    {
        return positive ? posObject : negObject;
    }
}
