/*
 * Manages the association window, keeping one card per main word and one per main verb in two
 * lists. AddWord and AddVerb either add a second association to an existing card, or replace a
 * placeholder at the end of the list with a new card at the top. Each new card is tinted from a
 * repeating pattern. Each card's forget button opens a dialog; with enough influence, confirming
 * puts a placeholder back and asks AssociationList to remove the association. Tutorial flags and
 * dynamic tutorial targets are kept in step with the window, the tabs and the cards.
 */
using Smooth.Algebraics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AssociationTreeUI : MonoBehaviour
{
	[SerializeField]
	private FullscreenWindowManager fullscreenWindowManager;

	[SerializeField]
	private AssociationTreeObject wordCard;

	[SerializeField]
	private AssociationTreeObject verbCard;

	[SerializeField]
	private GameObject emptyCard;

	[SerializeField]
	private Transform wordContent;

	[SerializeField]
	private Transform verbContent;

	[SerializeField]
	private Button wordButton;

	[SerializeField]
	private Button verbButton;

	[SerializeField]
	private Dialog removeCardDialogEnoughCurrency;

	[SerializeField]
	private Dialog removeCardDialogNotEnoughCurrency;

	[Header("CARD TINTS")]
	[SerializeField]
	private Color lightTint;

	[SerializeField]
	private Color DarkTint;

	[Header("TABS SETTINGS")]
	[SerializeField]
	private Color activeColor;

	[SerializeField]
	private Color inactiveColor;

	[SerializeField]
	private Color highlightColor;

	[SerializeField]
	private float activeScale;

	[SerializeField]
	private float inactiveScale;

	/// <summary>
	/// Keyed by the main item, so each main word has at most one card; a second association for the
	/// same key goes into that card's third slot.
	/// </summary>
	private Dictionary<Word, AssociationTreeObject> wordCards = new Dictionary<Word, AssociationTreeObject>();

	private Dictionary<Verb, AssociationTreeObject> verbCards = new Dictionary<Verb, AssociationTreeObject>();

	/// <summary>
	/// Eight-entry tint cycle built in Awake from the two inspector colours; wordCardCount and
	/// verbCardCount index into it.
	/// </summary>
	private Color[] tints;

	/// <summary>
	/// Tint index for the next new word card, wrapping from 7 back to 0.
	/// </summary>
	private int wordCardCount;

	private int verbCardCount;

	/// <summary>
	/// Makes OnOpened set the default tab state (words active, verbs inactive) only on the first
	/// opening.
	/// </summary>
	private bool _firstTimeShown;

	private void Awake()
	{
		tints = new Color[8]
		{
			lightTint,
			DarkTint,
			lightTint,
			DarkTint,
			DarkTint,
			lightTint,
			DarkTint,
			lightTint
		};
		_firstTimeShown = true;
	}

	public void OnOpened()
	{
		if (_firstTimeShown)
		{
			WordTabChanged(true);
			VerbTabChanged(false);
			_firstTimeShown = false;
		}
		TutorialFlags.Set(TutorialFlags.Flag.AssociationWindowOpen);
		fullscreenWindowManager.OnWindowOpened(base.gameObject);
	}

	/// <summary>
	/// Clears both forget dialogs so none stays pending after the window closes.
	/// </summary>
	public void OnClosed()
	{
		TutorialFlags.Clear(TutorialFlags.Flag.AssociationWindowOpen);
		removeCardDialogEnoughCurrency.ClearAndHide();
		removeCardDialogNotEnoughCurrency.ClearAndHide();
		fullscreenWindowManager.OnWindowClosed(base.gameObject);
	}

	/// <summary>
	/// Needs at least one child under wordContent, because the last child is taken as the
	/// placeholder to replace.
	/// </summary>
	public void AddWord(Word wordToBeAssed, Word wordToAss, string story, bool addHighlight = true)
	{
		if (wordCards.ContainsKey(wordToBeAssed))
		{
			wordCards[wordToBeAssed].AddSecond(wordToAss, story, addHighlight);
			return;
		}
		GameObject placeholder = wordContent.GetChild(wordContent.childCount - 1).gameObject;
		// Destroy only takes effect at the end of the frame, so the placeholder is also detached
		// at once to drop it from wordContent's child count.
		Object.Destroy(placeholder);
		placeholder.transform.SetParent(null);
		AssociationTreeObject associationTreeObject = Object.Instantiate(wordCard, wordContent);
		// Moves the new card to the top of the list, ahead of older cards and any remaining
		// placeholders.
		associationTreeObject.transform.SetSiblingIndex(0);
		// Example: the third new word card takes tints[2], the light tint; after the eighth the
		// counter wraps, so the ninth takes tints[0] again.
		associationTreeObject.Setup(wordToBeAssed, wordToAss, story, tints[wordCardCount], addHighlight);
		wordCards.Add(wordToBeAssed, associationTreeObject);
		wordCardCount++;
		if (wordCardCount == tints.Length)
		{
			wordCardCount = 0;
		}
		// The lambda captures wordToBeAssed, so each card's button asks to forget that card's own
		// main word.
		associationTreeObject.OnForgetButtonClick += delegate
		{
			BeginForgetAssociationDialog(Either<Verb, Word>.Right(wordToBeAssed));
		};
		// The tutorial points at the first card created; later cards leave the targets as they
		// are.
		if (wordCards.Count == 1)
		{
			DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.WordAssociationCard, associationTreeObject.tutorialGeneralFocus.gameObject);
			DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.WordAssociationCardRemove, associationTreeObject.tutorialRemoveFocus.gameObject);
		}
	}

	/// <summary>
	/// Mirrors AddWord for verbs, with its own placeholder list, tint counter and tutorial targets.
	/// </summary>
	public void AddVerb(Verb verbToBeAssed, Verb verbToAss, string story, bool addHighlight = true)
	{
		if (verbCards.ContainsKey(verbToBeAssed))
		{
			verbCards[verbToBeAssed].AddSecond(verbToAss, story, addHighlight);
			return;
		}
		GameObject placeholder = verbContent.GetChild(verbContent.childCount - 1).gameObject;
		Object.Destroy(placeholder);
		placeholder.transform.SetParent(null);
		AssociationTreeObject associationTreeObject = Object.Instantiate(verbCard, verbContent);
		associationTreeObject.transform.SetSiblingIndex(0);
		associationTreeObject.Setup(verbToBeAssed, verbToAss, story, tints[verbCardCount], addHighlight);
		verbCards.Add(verbToBeAssed, associationTreeObject);
		verbCardCount++;
		if (verbCardCount == tints.Length)
		{
			verbCardCount = 0;
		}
		associationTreeObject.OnForgetButtonClick += delegate
		{
			BeginForgetAssociationDialog(Either<Verb, Word>.Left(verbToBeAssed));
		};
		if (verbCards.Count == 1)
		{
			DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.VerbAssociationCard, associationTreeObject.tutorialGeneralFocus.gameObject);
			DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.VerbAssociationCardRemove, associationTreeObject.tutorialRemoveFocus.gameObject);
		}
	}

	/// <summary>
	/// A word with no card is ignored. Otherwise the tint counter steps back one, wrapping from 0
	/// to 7; for example, 3 becomes 2, so the next new card takes that tint slot.
	/// </summary>
	public void RemoveWordCard(Word word)
	{
		if (wordCards.ContainsKey(word))
		{
			Object.Destroy(wordCards[word].gameObject);
			wordCards.Remove(word);
			wordCardCount--;
			if (wordCardCount < 0)
			{
				wordCardCount = tints.Length - 1;
			}
			// When exactly one card is left, the tutorial targets move to it; the loop runs once.
			if (wordCards.Count == 1)
			{
				foreach (KeyValuePair<Word, AssociationTreeObject> wordCard in wordCards)
				{
					DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.WordAssociationCard, wordCard.Value.tutorialGeneralFocus.gameObject);
					DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.WordAssociationCardRemove, wordCard.Value.tutorialRemoveFocus.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Same as RemoveWordCard, for verb cards.
	/// </summary>
	public void RemoveVerbCard(Verb verb)
	{
		if (verbCards.ContainsKey(verb))
		{
			Object.Destroy(verbCards[verb].gameObject);
			verbCards.Remove(verb);
			verbCardCount--;
			if (verbCardCount < 0)
			{
				verbCardCount = tints.Length - 1;
			}
			if (verbCards.Count == 1)
			{
				foreach (KeyValuePair<Verb, AssociationTreeObject> verbCard in verbCards)
				{
					DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.VerbAssociationCard, verbCard.Value.tutorialGeneralFocus.gameObject);
					DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.VerbAssociationCardRemove, verbCard.Value.tutorialRemoveFocus.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Sets the tutorial flag, tint, scale and colour block together; when active, the hover colour
	/// equals the normal colour, so the selected tab does not change on hover.
	/// </summary>
	public void VerbTabChanged(bool active)
	{
		if (active)
		{
			TutorialFlags.Set(TutorialFlags.Flag.AssociationWindowVerbsShown);
		}
		else
		{
			TutorialFlags.Clear(TutorialFlags.Flag.AssociationWindowVerbsShown);
		}
		verbButton.image.color = (active ? activeColor : inactiveColor);

			verbButton.transform.localScale = (active ? (Vector3.one * activeScale) : (Vector3.one * inactiveScale));

		ColorBlock colors = verbButton.colors;
		colors.normalColor = (active ? activeColor : inactiveColor);
		colors.highlightedColor = (active ? activeColor : highlightColor);
		verbButton.colors = colors;
	}

	public void WordTabChanged(bool active)
	{
		if (active)
		{
			TutorialFlags.Set(TutorialFlags.Flag.AssociationWindowWordsShown);
		}
		else
		{
			TutorialFlags.Clear(TutorialFlags.Flag.AssociationWindowWordsShown);
		}
		wordButton.image.color = (active ? activeColor : inactiveColor);

			wordButton.transform.localScale = (active ? (Vector3.one * activeScale) : (Vector3.one * inactiveScale));

		ColorBlock colors = wordButton.colors;
		colors.normalColor = (active ? activeColor : inactiveColor);
		colors.highlightedColor = (active ? activeColor : highlightColor);
		wordButton.colors = colors;
	}

	/// <summary>
	/// OnUIDisabled calls this so every card's association highlights are cleared when the window
	/// is disabled.
	/// </summary>
	public void DisableHighlights()
	{
		foreach (KeyValuePair<Word, AssociationTreeObject> wordCard in wordCards)
		{
			wordCard.Value.DisableHighlights();
		}
		foreach (KeyValuePair<Verb, AssociationTreeObject> verbCard in verbCards)
		{
			verbCard.Value.DisableHighlights();
		}
	}

	/// <summary>
	/// Checks the cost on each click. With enough influence, confirming runs the Either branch for
	/// the stored kind: it adds an empty placeholder card to that list, then asks AssociationList
	/// to remove the association. The placeholder gives a later AddWord or AddVerb a slot to
	/// consume.
	/// </summary>
	private void BeginForgetAssociationDialog(Either<Verb, Word> association)
	{
		if (GodCurrency.instance.HasCurrency(AssociationList.Instance.Values.removeAssociationInfluenceCost))
		{
			removeCardDialogEnoughCurrency.Show(string.Format(LocalizationUtility.GetTextValue("DIALOG_FORGETASSOCIATION_ENOUGHINFLUENCE"), AssociationList.Instance.Values.removeAssociationInfluenceCost), delegate
			{
				association.ForEach(delegate(Verb v)
				{
					Transform parent = verbContent;
					UnityEngine.Object.Instantiate(emptyCard, parent);
					AssociationList.Instance.RemoveVerbAssociation(v);
				}, delegate(Word w)
				{
					Transform parent = wordContent;
					UnityEngine.Object.Instantiate(emptyCard, parent);
					AssociationList.Instance.RemoveWordAssociation(w);
				});
			});
		}
		else
		{
			// Without enough influence, only an informational dialog is shown and nothing is
			// removed.
			removeCardDialogNotEnoughCurrency.Show(string.Format(LocalizationUtility.GetTextValue("DIALOG_FORGETASSOCIATION_NOTENOUGHINFLUENCE"), AssociationList.Instance.Values.removeAssociationInfluenceCost));
		}
	}
}
