/*
 * Fills one association card. The first slot shows the main word or verb, and the second shows its
 * first associated item with a story tooltip and an optional highlight. The third slot is filled
 * later by AddSecond. Setup must run before AddSecond, and the overload chosen (Word or Verb)
 * records in IsWord which kind the card holds. Listeners added to the forget-button event go
 * straight onto the button.
 */
using Smooth.Algebraics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class AssociationTreeObject : MonoBehaviour
{
	/// <summary>
	/// Groups the scene references for one slot; storyText keeps the same story that is pushed into
	/// the tooltip.
	/// </summary>
	[System.Serializable]
	private class UIObject
	{
		public GameObject mainObject;

		public Image objectImage;

		public Text objectText;

		public Tooltip tooltip;

		public GameObject highLight;

		[HideInInspector]
		public string storyText;
	}

	[SerializeField]
	private Image background;

	[SerializeField]
	private UIObject object1;

	[SerializeField]
	private UIObject object2;

	[SerializeField]
	private UIObject object3;

	public Button forgetButton;

	public Transform tutorialGeneralFocus;

	public Transform tutorialRemoveFocus;

	private bool isWord;

	public bool IsWord
	{
		get
		{
			return isWord;
		}
	}

	/// <summary>
	/// Adding or removing a handler changes the button's onClick listeners directly, so a handler
	/// must be removed with the same delegate instance it was added with.
	/// </summary>
	public event UnityAction OnForgetButtonClick
	{
		add
		{
			forgetButton.onClick.AddListener(value);
		}
		remove
		{
			forgetButton.onClick.RemoveListener(value);
		}
	}

	/// <summary>
	/// Activates slots one and two and tints the background; slot three is left as it is until
	/// AddSecond runs.
	/// </summary>
	public void Setup(Word mainWord, Word word1, string story, Color tint, bool highlight)
	{
		isWord = true;
		object1.mainObject.SetActive(true);
		object1.objectImage.sprite = CommandmentManager.instance.GetWordSprite(mainWord);
		object1.objectText.text = mainWord.ToLocalizedString();
		object2.mainObject.SetActive(true);
		object2.objectImage.sprite = CommandmentManager.instance.GetWordSprite(word1);
		object2.objectText.text = word1.ToLocalizedString();
		object2.storyText = story;
		object2.tooltip.text = story;
		object2.highLight.SetActive(highlight);
		background.color = tint;
	}

	public void Setup(Verb mainVerb, Verb Verb1, string story, Color tint, bool highlight)
	{
		isWord = false;
		object1.mainObject.SetActive(true);
		object1.objectImage.sprite = CommandmentManager.instance.GetVerbSprite(mainVerb);
		object1.objectText.text = mainVerb.ToLocalizedString();
		object2.mainObject.SetActive(true);
		object2.objectImage.sprite = CommandmentManager.instance.GetVerbSprite(Verb1);
		object2.objectText.text = Verb1.ToLocalizedString();
		object2.storyText = story;
		object2.tooltip.text = story;
		object2.highLight.SetActive(highlight);
		background.color = tint;
	}

	/// <summary>
	/// Fills slot three with the second association; it leaves isWord and the background tint
	/// unchanged.
	/// </summary>
	public void AddSecond(Word word2, string story, bool highlight)
	{
		object3.mainObject.SetActive(true);
		object3.objectImage.sprite = CommandmentManager.instance.GetWordSprite(word2);
		object3.objectText.text = word2.ToLocalizedString();
		object3.storyText = story;
		object3.tooltip.text = story;
		object3.highLight.SetActive(highlight);
	}

	public void AddSecond(Verb verb2, string story, bool highlight)
	{
		object3.mainObject.SetActive(true);
		object3.objectImage.sprite = CommandmentManager.instance.GetVerbSprite(verb2);
		object3.objectText.text = verb2.ToLocalizedString();
		object3.storyText = story;
		object3.tooltip.text = story;
		object3.highLight.SetActive(highlight);
	}

	/// <summary>
	/// Clears the highlights that Setup and AddSecond may have turned on.
	/// </summary>
	public void DisableHighlights()
	{
		object2.highLight.SetActive(false);
		object3.highLight.SetActive(false);
	}
}
