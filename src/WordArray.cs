using System.Collections.Generic;
using Smooth.Algebraics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The words of the commandment tablet, built from a prefab in the order given: each is a CmdButton
/// that places its word into the commandment, usable once the word is discovered.
/// </summary>
public class WordArray : MonoBehaviour
{
    [Tooltip("The tablet's words, in the order they are shown.")]
    [SerializeField]
    private List<Word> sortedWords = new List<Word>();

    [Tooltip("A word button: Image, Button, CmdButton and LocalizedTooltip.")]
    [SerializeField]
    private GameObject wordPrefab;

    [SerializeField]
    private CommandmentManager commandmentManager;

    private readonly Dictionary<Word, GameObject> wordObjects = new Dictionary<Word, GameObject>();
    private GameObject shadow;

    private void Awake()
    {
        CreateWordShadow();
        CreateWords();
    }

    private void Start()
    {
        // As the last sibling, the shadow draws over the word buttons.
        shadow.transform.SetAsLastSibling();

        if (WordDiscovery.instance != null)
        {
            WordDiscovery.instance.OnWordDiscovered += OnWordDiscovered;
        }
        UpdateDiscovered();
    }

    private void OnDestroy()
    {
        if (WordDiscovery.instance != null)
        {
            WordDiscovery.instance.OnWordDiscovered -= OnWordDiscovered;
        }
    }

    private void CreateWordShadow()
    {
        shadow = new GameObject("WordShadow");
        Image img = shadow.AddComponent<Image>();
        img.sprite = Values.commandment.wordShadowSprite;
        img.raycastTarget = false;
        LayoutElement el = shadow.AddComponent<LayoutElement>();
        el.ignoreLayout = true;

        RectTransform tf = shadow.GetComponent<RectTransform>();
        tf.SetParent(transform, true);
        tf.localScale = new Vector3(1, 1, 1);
        tf.localRotation = Quaternion.identity;
        shadow.SetActive(false);
    }

    private void CreateWords()
    {
        foreach (Word word in sortedWords)
        {
            if (wordObjects.ContainsKey(word)) continue;

            GameObject go = Instantiate(wordPrefab, transform, false);
            go.name = word.ToString();

            go.GetComponent<Image>().sprite = Values.commandment.WordSprite(word);

            LocalizedTooltip tooltip = go.GetComponent<LocalizedTooltip>();
            if (tooltip) tooltip.SetKey(word.LocalizationKey());

            CmdButton cmdButton = go.GetComponent<CmdButton>();
            cmdButton.ID = word.ToString();
            // Right marks the button as carrying a word rather than a verb.
            cmdButton.Type = Either<Verb, Word>.Right(word);
            cmdButton.isVerb = false;
            cmdButton.commandmentManager = commandmentManager;
            cmdButton.shadow = shadow;

            go.GetComponent<Button>().onClick.AddListener(cmdButton.OnButtonClick);

            wordObjects.Add(word, go);
        }
    }

    private void OnWordDiscovered(Word word)
    {
        UpdateDiscovered();
    }

    /// <summary>
    /// Only discovered words can be clicked.
    /// </summary>
    private void UpdateDiscovered()
    {
        var discovery = WordDiscovery.instance;
        foreach (var pair in wordObjects)
        {
            bool discovered = discovery == null || discovery.IsWordDiscovered(pair.Key);
            pair.Value.GetComponent<Button>().interactable = discovered;
        }
    }

    /// <summary>
    /// The button of the word, or null when the tablet does not show it.
    /// </summary>
    public GameObject GetGameObjectByWordFromSorted(Word word)
    {
        GameObject go;
        return wordObjects.TryGetValue(word, out go) ? go : null;
    }
}
