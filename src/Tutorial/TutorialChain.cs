/*
 * Holds one tutorial sequence: inspector settings plus runtime state (currentIndex, focus target)
 * that steps through its list of ChainItem entries. Init turns the prerequisite and also-complete
 * chain names into manager indexes once. ProgressItem is then called repeatedly, firing the
 * finished item's complete event and the next item's start event. It returns null once the list
 * runs out. Reset puts the chain back before its first item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial {
    [Serializable]
    public class TutorialChain {
        public string name;
        public bool enabled = true;
        [Tooltip("This chain is not cancelled by transitioning between screens (Overworld, Underworld Chronicler, Underworld Advisors.")]
        public bool immuneToTransition;
        public bool canBeQueued = true;
        public AncestorScreen.ScreenMode worldState;
        public int agesUntilPossible;
        public string[] onlyAfterChainNames;
        [NonSerialized]
        public int[]    onlyAfterChainIndexes;
        public string[] alsoCompleteChainNames;
        [NonSerialized]
        public int[]    alsoCompleteChainIndexes;
        public FlagRequirements flagRequirements = new FlagRequirements();
        [Tooltip("Commandments can not lose life force and associations are never removed during the chain if this is True.")]
        public bool blocksCmdState;
        public float cooldownOnComplete;
        [Tooltip("Does not work along with being queued. Queued chains always wait for until cooled down.")]
        public bool ignoreCooldown;
        [Tooltip("Determines whether or not this chain is overlooked when checking if the entire tutorial is complete.")]
        public bool optional;
        public List<ChainItem> items;

        [NonSerialized]
        public int currentIndex = -1;
        public ChainItem CurrentItem {
            get { return currentIndex < 0 || currentIndex >= items.Count ? null : items[currentIndex]; }
        }
        public bool HasCooldown {
            get { return cooldownOnComplete > 0; }
        }

        [NonSerialized]
        public Transform currentFocusTarget;
		
		/// <summary>
		/// The manager treats a null result as chain completion. Example with two items: the index
		/// goes -1 to 0 (start item 0), then 0 to 1 (complete 0, start 1), then 1 to 2 (complete 1,
		/// return null).
		/// </summary>
		public ChainItem ProgressItem () {
			ChainItem item = CurrentItem;
			if (item != null && item.chainEvents.onCompleteEvent != null) item.chainEvents.onCompleteEvent.Invoke();
			
			currentIndex++;
			item = CurrentItem;
			if (item != null) {
				currentFocusTarget = item.focusTarget;
				if (item.chainEvents.onStartEvent != null) item.chainEvents.onStartEvent.Invoke();
			}
			
			return item;
		}

        /// <summary>
        /// Both name arrays must be non-null because their Length is read directly; this must run
        /// before the manager reads the index arrays.
        /// </summary>
        public void Init(TutorialManager manager) {
            onlyAfterChainIndexes = new int[onlyAfterChainNames.Length];
            for (int i = 0; i < onlyAfterChainNames.Length; i++) {
                onlyAfterChainIndexes[i] = manager.GetChainIndex(onlyAfterChainNames[i]);
            }
            alsoCompleteChainIndexes = new int[alsoCompleteChainNames.Length];
            for (int i = 0; i < alsoCompleteChainNames.Length; i++) {
                alsoCompleteChainIndexes[i] = manager.GetChainIndex(alsoCompleteChainNames[i]);
            }
        }

        public void Reset() {
            currentIndex = -1;
            currentFocusTarget = null;
        }
        public bool AgeRequirementMet() {
            // Example: with agesUntilPossible 3 the chain becomes eligible once TotalAges reaches
            // 3.
            return CalendarProgressionSystem.TotalAges >= agesUntilPossible;
        }

        [System.Diagnostics.Conditional("DEBUG_TOOLS")]
        public void ForceComplete() {
            // The next ProgressItem then steps past the end and returns null, so the chain
            // completes; calls to this method are dropped unless DEBUG_TOOLS is defined.
            currentIndex = items.Count;
        }
    }
}
