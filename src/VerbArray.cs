/*
 * Sets up a grid of verb pair widgets and lets callers show, hide or lock the widget for any verb.
 * Initialization runs in Awake or lazily on the first EnableVerb or GetGameObjectByVerb call. It
 * creates one shared drag shadow, gives each pair its verb from a fixed order, and maps each verb
 * and its contradiction verb to the pair's positive or negative object. EnableVerb then toggles
 * either the widget's active state or its button interactivity, depending on the serialized mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VerbArray : MonoBehaviour
{
    /// <summary>
    /// Active hides or shows a verb's widget; Interactable keeps it visible and only enables or
    /// disables its button.
    /// </summary>
    private enum Mode
    {
        Active,
        Interactable
    }

    [SerializeField]
    private Mode mode;

    public VerbPairUI[] verbsUIs;
    [SerializeField]
    private CommandmentManager commandmentManager;

    [SerializeField]
    private TooltipGraphic tooltip;

    private Dictionary<Verb, GameObject> verbDic;

    private bool hasCreatedVerbs;
    private bool isInitialized;
    private GameObject shadow;

    private void Awake()
    {
        if (!isInitialized)
        {
            Init();
        }
    }

    private void Init()
    {
        isInitialized = true;

        if (!hasCreatedVerbs)
        {
            CreateVerbShadow();
            CreateVerbs();
            hasCreatedVerbs = true;

            LoadDictionary();
        }
    }

    private void Start()
    {
        // The last sibling draws on top, so the shadow stays above every pair created by then.
        shadow.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Initializes all VerbPairs with their corresponding Verbs.
    /// </summary>
    private void CreateVerbs()
    {
        // Pair i gets order[i], so verbsUIs may hold at most these nine entries.
        Verb[] order = new Verb[]
        {
            Verb.Produce,
            Verb.Consume,
            Verb.Migrate,
            Verb.Destroy,
            Verb.Distribute,
            Verb.Praise,
            Verb.War,
            Verb.Alliance,
            Verb.Trade
        };

        int i = 0;
        foreach (VerbPairUI pair in verbsUIs)
        {
            pair.Initialize(order[i++], commandmentManager, shadow);
        }
    }

    private void CreateVerbShadow()
    {
        shadow = new GameObject("VerbShadow");
        Image img = shadow.AddComponent<Image>();
        img.sprite = Values.commandment.verbShadowSprite;
        // Not a raycast target, so the shadow never blocks clicks, and ignoreLayout keeps any
        // layout group from placing it.
        img.raycastTarget = false;
        LayoutElement el = shadow.AddComponent<LayoutElement>();
        el.ignoreLayout = true;

        RectTransform tf = shadow.GetComponent<RectTransform>();
        tf.sizeDelta = new Vector2(126f, 126f);
        tf.SetParent(transform, true);
        // SetParent keeps the world position, so scale and rotation are reset to local defaults
        // afterwards.
        tf.localScale = new Vector3(1, 1, 1);
        tf.localRotation = Quaternion.identity;
        shadow.SetActive(false);
    }

    /// <summary>
    /// Initializes the dictionary that associates Verbs to the associated UI.
    /// </summary>
    private void LoadDictionary()
    {
        if (verbDic != null)
        {
            return;
        }

        int numberOfVerbs = verbsUIs.Length;

        verbDic = new Dictionary<Verb, GameObject>(numberOfVerbs);

        for (int i = 0; i < numberOfVerbs; i++)
        {
            VerbPairUI pair = verbsUIs[i];

            // Placeholder verb values are only logged and get no dictionary entries, so EnableVerb
            // later warns that they do not exist.
            if (pair.Verb == Verb.Unassigned || pair.Verb == Verb.DontFlag || pair.Verb == Verb.VerbMask)
            {
                Debug.LogWarningFormat("VerbArray element {0} is {1}!", i, pair.Verb.ToString());
            }
            else
            {
                verbDic.Add(pair.Verb, pair.GetVerbObject(true));
                // Dictionary.Add throws on a duplicate key, so no verb may appear twice across all
                // pairs and their contradictions.
                verbDic.Add(Commandment.GetContradictionVerb(pair.Verb), pair.GetVerbObject(false));
            }
        }
    }

    /// <summary>
    /// Enables or disables the verb UI for a given Verb.
    /// </summary>
    /// <param name="verb"></param>
    /// <param name="enable"></param>
    public void EnableVerb(Verb verb, bool enable)
    {
        // Lets EnableVerb run before Awake; hasCreatedVerbs then stops Init from creating the
        // shadow and pairs a second time.
        if (!hasCreatedVerbs)
        {
            CreateVerbShadow();
            CreateVerbs();
            hasCreatedVerbs = true;
        }

        LoadDictionary();

        GameObject verbUI;

        bool success = verbDic.TryGetValue(verb, out verbUI);

        if (!success)
        {
            Debug.LogWarningFormat(this, "Verb {0} does not exist in array", verb);
            return;
        }

        switch (mode)
        {
            case Mode.Active:
                verbUI.SetActive(enable);
                break;

            case Mode.Interactable:
                var tooltiped = verbUI.GetComponent<Selectable>();
                var cmdButton = verbUI.GetComponent<CmdButton>();

                // The CmdButton is required here; the Selectable is optional and skipped when
                // missing.
                cmdButton.enabled = enable;

                if (tooltiped)
                {
                    tooltiped.SetInteractable(enable);
                }
                break;
        }
    }

    public GameObject GetGameObjectByVerb(Verb verb)
    {
        if (!isInitialized)
        {
            Init();
        }

        if (verbDic.ContainsKey(verb))
        {
            return verbDic[verb];
        }

        // Unknown verbs, including skipped placeholders, give null rather than a warning.
        return null;
    }
}
