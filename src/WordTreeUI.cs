/*
 * Drives a word unlock panel. On enable it listens for newly discovered words and, on first use,
 * builds one item per entry of wordSortOrder under the parent for that word's tier. It then marks
 * each item discovered or locked, closes the world overview and prices the random unlock. Items
 * call RequestUnlockOfWord; both that path and the random unlock show a confirm dialog when the
 * player has enough influence. A confirmed purchase goes to WordTreeDiscovery, and the random
 * unlock is then repriced.
 */
using System;
using System.Collections.Generic;
using Smooth.Slinq;
using Smooth.Pools;

using UnityEngine;
using UnityEngine.UI;


public class WordTreeUI : MonoBehaviour {
	
	// Serialized: Assigned prior to Start
	[SerializeField] Toggle[] toggles = new Toggle[0];

	[SerializeField] GameObject itemUIPrefab = null;
	[SerializeField] Transform[] tierParents = new Transform[0];
	[SerializeField] EscapeMenuControls escapeMenuControls = null;
	[SerializeField] WorldOverviewUI worldOverviewUI = null;
	[SerializeField] WordTreeDiscovery wordTreeDiscovery = null;
	[SerializeField] Button randomButton = null;
	[SerializeField] Text randomButtonText = null;
	
	[Serializable]
	public class WordTreeWord {
		public Word word;
	}

	[Header("UI Sorting Order")] public List<WordTreeWord> wordSortOrder = null;

	public List<WordTreeItemUI> wordItems;
	
	/// <summary>
	/// Set in OnEnable, cleared in OnDisable and exposed through IsOpen.
	/// </summary>
	bool showing;

	public bool IsOpen { get { return showing; } }
	
	void OnEnable () {
		if(WordDiscovery.instance != null) {
			WordDiscovery.instance.OnWordDiscovered += OnNewWord;

			// Items are built only while the list is null or empty, so later enables reuse the
			// items already spawned and just refresh their state.
			if(wordItems == null) {
				wordItems = new List<WordTreeItemUI>();
				BuildItemList();
			} else if (wordItems.Count == 0) {
				BuildItemList();
			}
			UpdateAllWords();
		}
		SetToggles(true);

		TutorialFlags.Set(TutorialFlags.Flag.WordTreeShown);

		showing = true;
		
		// Opening this panel closes the world overview if it is open.
		if(worldOverviewUI.IsOpen) {
			worldOverviewUI.gameObject.SetActive(false);
		}

		confirmDialog.ClearAndHide();
		messageDialog.ClearAndHide();

		UpdateRandomPurchase();
	}
	/// <summary>
	/// The price is the integer average word cost times the multiplier, truncated. Costs 10, 15 and
	/// 20 average to 15, and a multiplier of 1.5 gives 22. With no valid words the button is
	/// disabled and the price is 0, which also keeps the average from dividing by zero.
	/// </summary>
	void UpdateRandomPurchase () {
		List<Word> validWordsForDiscovery = WordDiscovery.instance.validWordsForDiscovery;
		bool canUnlockWord = randomButton.interactable = validWordsForDiscovery.Count > 0;
		if(canUnlockWord) { 
			int averageCost = 0;
			foreach(Word word in validWordsForDiscovery) {
				averageCost += WordTreeValues.GetCostOfWord(word);
			}
			averageCost /= validWordsForDiscovery.Count;
			costOfRandom = (int)( averageCost * Values.wordTree.randomCostMultiplier );
		} else {
			costOfRandom = 0;
		}
		randomButtonText.text = string.Format("{0} cost", costOfRandom);
	}
	void OnDisable () {
		if(WordDiscovery.instance) {
			WordDiscovery.instance.OnWordDiscovered -= OnNewWord;
		}
		SetToggles(false);

		TutorialFlags.Clear(TutorialFlags.Flag.WordTreeShown);

		showing = false;
	}
	void SetToggles (bool value) {
		foreach(Toggle toggle in toggles) {
			toggle.isOn = value;
		}
	}
	void UpdateAllWords () {
		WordDiscovery wordDiscovery = WordDiscovery.instance;
		foreach(WordTreeItemUI wordItem in wordItems) {
			wordItem.Set(wordDiscovery.IsWordDiscovered(wordItem.Word));
		}
	}
	public void OnNewWord (Word word) {
		UpdateAllWords();
	}
	public void BuildItemList () {
		WordDiscovery wordDiscovery = WordDiscovery.instance;
		foreach(WordTreeWord wordSortEntry in wordSortOrder) {
			int wordTier = WordTreeValues.GetWordTier(wordSortEntry.word);
			// A word whose tier is int.MinValue goes under the first parent. Any other tier is
			// used directly as an index into tierParents, so it must fall within that array.
			int parentTier = wordTier == int.MinValue? 0: wordTier;
			WordTreeItemUI item = PrefabHelper.Spawn<WordTreeItemUI>(itemUIPrefab, tierParents[parentTier]);
			// The item receives this panel so that its presses can reach RequestUnlockOfWord.
			item.Initialize(wordSortEntry.word, WordTreeValues.GetCostOfWord(wordSortEntry.word), this);
			item.Set(wordDiscovery.IsWordDiscovered(item.Word));
			wordItems.Add(item);
		}
	}

	/// <summary>
	/// Called by the ToggleUI button.
	/// </summary>
	public void ToggleShow() {
		// Sets every toggle to the opposite of the current shown state.
		SetToggles(!showing);
	}

	/// <summary>
	/// Returns the first undiscovered item in sort order, or null when every item is discovered.
	/// </summary>
	public GameObject GetAnyLockedWordBackground() {
		foreach(WordTreeItemUI item in wordItems) {
			if(!WordDiscovery.instance.IsWordDiscovered(item.Word)) {
				return item.gameObject;
			}
		}
		return null;
	}
	[Header("Dialogs")]
	[SerializeField] Dialog confirmDialog = null;
	[SerializeField] Dialog messageDialog = null;

	int costOfRandom;

	public void OnUnlockRandomWordButtonPressed () {
		Word randomWord = Word.Unassigned;
		List<Word> validWords = ListPool<Word>.Instance.Borrow();
		foreach (Word word in WordDiscovery.instance.validWordsForDiscovery) {
			validWords.Add(word);
		}
		if (validWords.Count == 0) {
			Debug.LogWarning("There are no possible words for unlock.");
			return;
		}
		// The word is picked before the currency check, so the dialog confirms a word that has
		// already been chosen.
		randomWord = validWords.RandomElement().Value;
		ListPool<Word>.Instance.Release(validWords);

		int current = GodCurrency.instance.CurrentInfluence;
		int cost = costOfRandom;
		if(GodCurrency.instance.HasCurrency(costOfRandom)) {
			confirmDialog.Show(
				"Confirm unlock",
				string.Format("Do you want to unlock a random word for {0} influence?", cost),
				delegate { ConfirmPurchaseOfWord(randomWord, costOfRandom); },
				null
				);
		}
		else {
			messageDialog.Show(
				"Not enough influence",
				string.Format("You do not have enough influence to unlock a random word. You have {0} and need {1}.", current, cost)
				);
		}
	}

	public void RequestUnlockOfWord (Word word, int cost) {
		string wordString = word.ToString().ToUpperFirstLetter();

		// An already discovered word only gets a message; no purchase is offered.
		if(WordDiscovery.instance.IsWordDiscovered(word)) {
			messageDialog.Show(
				string.Format("{0} is unlocked", wordString),
				string.Format("{0} is already unlocked and ready for use.", wordString)
				);
		}
		else {
			int current = GodCurrency.instance.CurrentInfluence;
			if(GodCurrency.instance.HasCurrency(cost)) {
				confirmDialog.Show(
					"Confirm unlock",
					string.Format("Do you want to unlock {0} for {1} influence?", wordString, cost),
					delegate { ConfirmPurchaseOfWord(word, cost); },
					null
					);
			}
			else {
				messageDialog.Show(
					"Not enough influence",
					string.Format("You do not have enough influence to unlock {0}. You have {1} and need {2}.", wordString, current, cost)
					);
			}
		}
	}
	void ConfirmPurchaseOfWord (Word word, int cost) {
		// Repricing afterwards makes the random price follow the current valid word list.
		wordTreeDiscovery.ConfirmPurchaseOfWord(word, cost);
		UpdateRandomPurchase();
	}
}
