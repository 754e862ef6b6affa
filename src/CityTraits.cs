/*
 * Gives each city one trait per need, tracks which traits have been uncovered and turns the
 * uncovered ones into gameplay effects. Init runs per city: it inherits revealed traits from the
 * city it came from, fills the remaining need slots by alignment targets, reveals a starting set
 * for the first city and arms a reveal cooldown. TimeUnitUpdate counts that cooldown down, and
 * TriggerReveal only uncovers a trait once it has reached zero. Each reveal feeds the trait's
 * bonus into the shared TraitBonuses and raises a revealed event. Revealed traits then steer
 * commandment judgement and the praise priorities pushed into the city's task queue.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Sylatro;
using Smooth.Pools;
using SmartLocalization;
using UnityEngine;

[ProtoContract]
public class CityTraits : MonoBehaviour
{
	/// <summary>
	/// Number of need slots per city; the reveal cooldown stops being rearmed once this many traits
	/// are revealed.
	/// </summary>
	private const int MaxTraitCount = 6;

	/// <summary>
	/// Keyed by need, so a city holds at most one trait per need. OverwriteList makes
	/// deserialization replace the contents rather than append to them.
	/// </summary>
	[ProtoMember(1, OverwriteList = true)]
	ProtoWrap.Dictionary<Need, CityTrait> traits = new ProtoWrap.Dictionary<Need, CityTrait>();

	[ProtoMember(2)]
	[System.NonSerialized]
	public City city;

	/// <summary>
	/// Time units left before TriggerReveal may uncover another trait; zero or less allows a
	/// reveal.
	/// </summary>
	[ProtoMember(3)]
	private int revealCooldown = 0;

	/// <summary>
	/// Accumulates the bonuses of revealed traits, fed by RevealTraitByNeed.
	/// </summary>
	[ProtoMember(4)]
	public TraitBonuses traitBonuses = new TraitBonuses(); 

	#region Getters

	/// <summary>
	/// Each read draws a new random value from actionPriority.
	/// </summary>
	private float GetTraitTaskPrio {
		get {
			return Values.cityTraits.actionPriority.RandomValue();
		}
	}

	/// <summary>
	/// Counts the needs that already hold a trait, skipping the Unassigned and Count markers of the
	/// enum.
	/// </summary>
	private int GetChosenTraitCount {
		get {
			int taken = 0;
			foreach (Need need in System.Enum.GetValues(typeof(Need))) {
				if (need == Need.Unassigned || need == Need.Count) continue;
				if (TraitExistsByNeed(need)) taken++;
			}
			return taken;
		}
	}

	private int GetUnchosenTraitsCount {
		get {
			return MaxTraitCount - GetChosenTraitCount;
		}
	}

	/// <summary>
	/// Only traits with the revealed flag set are counted; a need without a trait adds nothing.
	/// </summary>
	private int RevealedTraitsCount {
		get {
			int revealedTraits = 0;
			foreach (Need need in System.Enum.GetValues(typeof(Need))) {
				if (need == Need.Unassigned || need == Need.Count) continue;
				CityTrait trait = GetTraitByNeed(need);
				if (trait != null && trait.revealed) revealedTraits++;
			}
			return revealedTraits;
		}
	}

	private bool CanReveal {
		get {
			return revealCooldown <= 0;
		}
	}

	/// <summary>
	/// Enumerable.All is true for an empty dictionary, so a city with no traits reports everything
	/// revealed.
	/// </summary>
	public bool AllTraitsRevealed {
		get {
			return traits.Values.All(t => t.revealed);
		}
	}

	#endregion

	#region Initialization / randomization

	// On start!
	public void Init(City thisCity, City fromCity) {
		// Inheritance runs before RandomizeTraits so that inherited traits occupy their need slots
		// and count toward the alignment targets there.
		city = thisCity;
		bool isFirstCity = fromCity == null;

		// Instantiate trait inheritence
		if (!isFirstCity && Values.cityTraits.inheritanceCount > 0) 
			switch (Values.cityTraits.inheritanceType) {
				case CityTraitValues.InheritanceType.None:
					break;
				case CityTraitValues.InheritanceType.Any: {
						List<CityTrait> list = ListPool<CityTrait>.Instance.Borrow();
						// Only the parent's revealed traits are candidates.
						fromCity.cProps.cityTraits.FillListWithTraits(list, true);
						// Remove the traits we already have
						for (int i = 0; i < list.Count; i++) {
							// After RemoveAt the next element shifts into slot i, so i-- makes the
							// loop check it instead of skipping it.
							CityTrait t = list[i];
							if (TraitExistsByNeed(t.affectedNeed))
								list.RemoveAt(i--);
						}
						// Copy remaining revealed traits
						for (int i = 0; i < Values.cityTraits.inheritanceCount; i++) {
							// Stops early when the parent has fewer usable traits than
							// inheritanceCount; for example, a count of 2 with one candidate
							// inherits one trait.
							if (list.Count == 0) break;
							// The GetCopy result is what gets flagged as inherited and added, not
							// the parent's list entry.
							CityTrait t = list.TakeRandom().GetCopy();
							InheritTrait(t, fromCity);
						}
						ListPool<CityTrait>.Instance.Release(list);
						break;
					}
				// Same flow as Any, but the candidate list holds only the parent's revealed
				// positive traits.
				case CityTraitValues.InheritanceType.OnlyPositive: {
						List<CityTrait> list = ListPool<CityTrait>.Instance.Borrow();
						fromCity.cProps.cityTraits.FillListWithTraits(list, TraitAlignment.Positive, true);
						// Remove the traits we already have
						for (int i = 0; i < list.Count; i++) {
							CityTrait t = list[i];
							if (TraitExistsByNeed(t.affectedNeed))
								list.RemoveAt(i--);
						}
						// Copy remaining revealed traits
						for (int i = 0; i < Values.cityTraits.inheritanceCount; i++) {
							if (list.Count == 0) break;
							CityTrait t = list.TakeRandom().GetCopy();
							InheritTrait(t, fromCity);
						}
						ListPool<CityTrait>.Instance.Release(list);
						break;
					}
				default:
					Debug.LogWarningFormat("Not implemented inheritance type {0}.", Values.cityTraits.inheritanceType);
					break;
			}
		
		// Randomly add traits
		RandomizeTraits(isFirstCity);

		// Only the first city gets start reveals; later cities begin with just their inherited
		// traits revealed.
		if (isFirstCity)
			RevealStartTraits();

		// If we don't have maxed revealed traits, put a reveal on cooldown
		if (RevealedTraitsCount < MaxTraitCount) PutRevealOnCooldown();
	}

	/// <summary>
	/// The first city receives fixed positive traits for three needs before any alignment pass
	/// runs. Negatives are then filled up to their target while slots remain, and neutrals take
	/// whatever slots are left.
	/// </summary>
	public void RandomizeTraits(bool firstCity) {
		if (firstCity) {
			AddTrait(Values.cityTraits.GetNewRandomTrait(Need.Sustenance, TraitAlignment.Positive));
			AddTrait(Values.cityTraits.GetNewRandomTrait(Need.Offspring, TraitAlignment.Positive));
			AddTrait(Values.cityTraits.GetNewRandomTrait(Need.Esteem, TraitAlignment.Positive));
		}

		// Traits already present count toward the target. On the first city there are already 3
		// positives and the default target is 2 or 3, so addPosTraits is at most 0 and nothing is
		// added.
		int posTrait = GetTraitCountByAlignment(TraitAlignment.Positive);
		int posTraitTarget = Values.cityTraits.positiveTraitCount.RandomValue();
		int addPosTraits = posTraitTarget - posTrait;
		// The loop also stops as soon as no need slot is free, so a high target cannot push past
		// the six slots.
		if (addPosTraits > 0)
			for (int i = 0; i < addPosTraits && GetUnchosenTraitsCount > 0; i++) AddRandomTraitByAlignment(TraitAlignment.Positive);

		// Continuing the example: with three slots left and a negative target of 3, all three
		// become negative and leftOver below is 0.
		int negTrait = GetTraitCountByAlignment(TraitAlignment.Negative);
		int negTraitTarget = Values.cityTraits.negativeTraitCount.RandomValue();
		int addNegTraits = negTraitTarget - negTrait;
		if (addNegTraits > 0)
			for (int i = 0; i < addNegTraits && GetUnchosenTraitsCount > 0; i++) AddRandomTraitByAlignment(TraitAlignment.Negative);

		// leftOver is read once, and each neutral pass fills one free need.
		int leftOver = GetUnchosenTraitsCount;
		if (leftOver > 0)
			for (int i = 0; i < leftOver; i++) AddRandomTraitByAlignment(TraitAlignment.Neutral);
	}

	#endregion

	#region Core Functions

	/// <summary>
	/// Called once per time unit; the cooldown stops at 0.
	/// </summary>
	public void TimeUnitUpdate() {
		if (revealCooldown > 0) revealCooldown--;
	}

	/// <summary>
	/// Counts the traits of one alignment across all needs.
	/// </summary>
	private int GetTraitCountByAlignment(TraitAlignment alignment) {
		int traits = 0;
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			if (TraitExistsByNeed(need) && GetTraitByNeed(need).alignment == alignment) traits++;
		}
		return traits;
	}

	/// <summary>
	/// Picks a need without a trait uniformly at random and asks the template data for a trait of
	/// that need and alignment. It expects at least one free need, which RandomizeTraits ensures
	/// through its slot checks.
	/// </summary>
	private void AddRandomTraitByAlignment(TraitAlignment alignment) {
		List<Need> unchosenNeeds = ListPool<Need>.Instance.Borrow();
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			if (!TraitExistsByNeed(need)) unchosenNeeds.Add(need);
		}
		Need ch = unchosenNeeds.RandomElement().Value;
		ListPool<Need>.Instance.Release(unchosenNeeds);
		 
		AddTrait(Values.cityTraits.GetNewRandomTrait(ch, alignment));
	}

	/// <summary>
	/// A need that is already filled keeps its trait; the new one is dropped with a warning.
	/// </summary>
	private void AddTrait(CityTrait trait) {
		if (TraitExistsByNeed(trait.affectedNeed)) {
			Debug.LogWarningFormat("Could not add {0}, there is already a {1}-trait ({2}).", trait, trait.affectedNeed, GetTraitByNeed(trait.affectedNeed).name);
			return;
		}
		traits.Add(trait.affectedNeed, trait);
	}

	/// <summary>
	/// Marks the trait as inherited with the source city's name, adds it and reveals it at once
	/// without reveal effects. That reveal also adds its bonus and recalculates the totals.
	/// </summary>
	private void InheritTrait(CityTrait trait, City fromCity) {
		if (TraitExistsByNeed(trait.affectedNeed)) {
			Debug.LogWarningFormat("Could not inherit {0}, there is already a {1}-trait ({2}).", trait, trait.affectedNeed, GetTraitByNeed(trait.affectedNeed).name);
			return;
		}
		trait.inherited = true;
		trait.inheritedCityName = fromCity.CityName;
		AddTrait(trait);
		RevealTraitByNeed(trait.affectedNeed, false);
	}

	private bool TraitExistsByNeed(Need need) {
		return traits.ContainsKey(need);
	}

	/// <summary>
	/// With onlyRevealed set, a hidden trait gives null, the same as a missing one.
	/// </summary>
	public CityTrait GetTraitByNeed(Need need, bool onlyRevealed = false) {
		if (onlyRevealed) return traits.ContainsKey(need) && traits[need].revealed ? traits[need] : null;
		return traits.ContainsKey(need) ? traits[need] : null;
	}

	#endregion

	#region Traits revealing

	/// <summary>
	/// Reveals without effects and without per-trait recalculation, then recalculates the bonus
	/// totals once at the end.
	/// </summary>
	private void RevealRandomTraits(int count) {
		List<Need> unrevealedNeeds = ListPool<Need>.Instance.Borrow();
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			// Expects every need to hold a trait, since trait is read without a null check.
			CityTrait trait = GetTraitByNeed(need);
			if (!trait.revealed) unrevealedNeeds.Add(need);
		}

		for (int i = 0; i < count && i < unrevealedNeeds.Count; i++) {
			Need need = unrevealedNeeds.TakeRandom();
			RevealTraitByNeed(need, false, false);
		}

		ListPool<Need>.Instance.Release(unrevealedNeeds);
		traitBonuses.CalculateAdjustments();
	}

	/// <summary>
	/// Try to reveal one of each alignment
	/// </summary>
	private void RevealStartTraits() {
		// On the first city these three needs hold the fixed positive traits from RandomizeTraits,
		// so this reveals those positives.
		RevealTraitByNeed(Need.Offspring, false, false);
		RevealTraitByNeed(Need.Sustenance, false, false);
		RevealTraitByNeed(Need.Esteem, false, false);

		// Scans the fixed order Fellowship, Surplus, Esteem, Safety and reveals only the first
		// negative trait found, if there is one.
		if (!IsTraitOfAlignmentRevealed(TraitAlignment.Negative)) {
			Need[] randomNoInitReveals = new Need[] { Need.Fellowship, Need.Surplus, Need.Esteem, Need.Safety };
			foreach (Need randomNoInitReveal in randomNoInitReveals) {
				CityTrait revNeed = GetTraitByNeed(randomNoInitReveal);
				if (revNeed.alignment == TraitAlignment.Negative) {
					RevealTraitByNeed(randomNoInitReveal, false, false);
					break;
				}
			}
		}
		
		// The same scan for a neutral trait, run after the negative pass.
		if (!IsTraitOfAlignmentRevealed(TraitAlignment.Neutral)) {
			Need[] randomNoInitReveals = new Need[] { Need.Fellowship, Need.Surplus, Need.Esteem, Need.Safety };
			foreach (Need randomNoInitReveal in randomNoInitReveals) {
				CityTrait revNeed = GetTraitByNeed(randomNoInitReveal);
				if (revNeed.alignment == TraitAlignment.Neutral) {
					RevealTraitByNeed(randomNoInitReveal, false, false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reads the stored traits directly, so needs without a trait are simply absent from the check.
	/// </summary>
	public bool IsTraitOfAlignmentRevealed(TraitAlignment alignment) {
		foreach (KeyValuePair<Need, CityTrait> pair in traits) {
			if (pair.Value.revealed && pair.Value.alignment == alignment) return true;
		}
		return false;
	}

	// Mostly for debug
	private void RevealAllTraits() {
		// Reveals every need with a single recalculation at the end instead of one per trait.
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			RevealTraitByNeed(need, false, false);
		}
		traitBonuses.CalculateAdjustments();
	}

	/// <summary>
	/// Requires the need to hold a trait, since the indexer is used directly. An already revealed
	/// trait is left alone, so its bonus is never added twice.
	/// </summary>
	private void RevealTraitByNeed(Need need, bool showEffect, bool recalculateAdjustments = true) {
		CityTrait trait = traits[need];
		if (trait.revealed) {
			Debug.LogWarningFormat("Cannot reveal trait for {0}. (already revealed)", need);
			return;
		}

		// showEffect is true only on the TriggerReveal path; inherited and start reveals skip the
		// reaction, the sound and the map signal.
		if (showEffect) {
			city.cityReactions.CreateTraitReveal(trait);
			city.cProps.citySound.PlayTraitRevealed();
		}

		// The bonus is added before the event, so listeners see updated totals whenever
		// recalculateAdjustments is true.
		trait.revealed = true;
		traitBonuses.AddTraitBonus(trait.traitBonus, recalculateAdjustments);
		EventManager.Invoke(new GameEvents.CityTraitRevealedEvent() {
			city = city,
			need = need,
			alignment = trait.alignment
		});

		// Reveal only every X amount of time units
		if (RevealedTraitsCount < MaxTraitCount) PutRevealOnCooldown();

		if (showEffect)
			Map.current.SignalCityTraitReveal(city, trait);
	}

	/// <summary>
	/// Draws a new cooldown from timeUnitsBetweenReveals; a draw of 45 means 45 TimeUnitUpdate
	/// calls before TriggerReveal can fire again.
	/// </summary>
	private void PutRevealOnCooldown() {
		revealCooldown = Values.cityTraits.timeUnitsBetweenReveals.RandomValue();
	}

	/// <summary>
	/// Appends traits in enum order to the caller's list without clearing it, and expects every
	/// need to hold a trait.
	/// </summary>
	public void FillListWithTraits(List<CityTrait> list, bool onlyRevealed = false) {
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			CityTrait trait = GetTraitByNeed(need);
			if (onlyRevealed && !trait.revealed) continue;
			list.Add(trait);
		}
	}

	/// <summary>
	/// Same as the overload above, but keeps only traits of the given alignment.
	/// </summary>
	public void FillListWithTraits(List<CityTrait> list, TraitAlignment alignment, bool onlyRevealed = false) {
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			CityTrait trait = GetTraitByNeed(need);
			if (onlyRevealed && !trait.revealed) continue;
			if (trait.alignment == alignment) list.Add(trait);
		}
	}

	#endregion

	#region Gameplay utility functions

	/// <summary>
	/// Maps Positive to 1, Negative to -1 and anything else to 0, the scale that is compared
	/// against a need's focus value.
	/// </summary>
	private float GetValueByAlignment(TraitAlignment alignment) {
		if (alignment == TraitAlignment.Positive) return 1f;
		if (alignment == TraitAlignment.Negative) return -1f;
		return 0f;
	}

	public CityFaith.CommandmentLikeState JudgeCommandmentFoundation(CommandmentFoundation foundation) {
		
		/*
		 * unaffected = 0
		 * When traits and focuses (ONLY FOCUSES THAT AFFECT (< 0 || > 0)):
		 * Negative & Negative = 0, Neutral & Neutral = 0, Positive & Positive = 0
		 */

		if (foundation.needsFocus.alwaysLiked) return CityFaith.CommandmentLikeState.Liked;
		// alwaysLiked, checked just above, wins when both flags are set.
		if (foundation.needsFocus.alwaysDisliked) return CityFaith.CommandmentLikeState.Disliked;

		// Only needs with a revealed non-neutral trait and a nonzero focus add to the total and to
		// count.
		float totalDifference = 0f;
		int count = 0;
		float[] diffs = new float[6]; 
		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;
			CityTrait trait = GetTraitByNeed(need, true);
			float focus = foundation.needsFocus.GetValueByNeed(need);

			if (trait == null || trait.alignment == TraitAlignment.Neutral || UnityEngine.Mathf.Approximately(focus, 0f)) {
				// If either value is zero it does not matter (zero distance)
				diffs[(int) need] = 1f;
				continue;
			}
			// In the edge cases where the trait is null, that need is unaffected.

			float a = trait != null ? GetValueByAlignment(trait.alignment) : 0f;

			// Distance between the focus and the trait's value of plus or minus 1. For example,
			// focus 0.5 against a positive trait gives 0.5, and focus -1 against a negative trait
			// gives 0.
			float difference = diffs[(int) need] = Mathf.Abs(focus - a);
			totalDifference += difference;
			count++;
		}

		// When no need contributes, the commandment gets no opinion.
		if (count == 0) return CityFaith.CommandmentLikeState.Neutral;
		
		// Halved mean distance: with the two needs above, (0.5 + 0) / 2 * 0.5 = 0.125. When focus
		// values lie in -1..1, each distance is at most 2, so the verdict falls in 0..1 like the
		// thresholds.
		float verdict = (totalDifference / count) * 0.5f;

		// Liked is tested first, so it wins when the thresholds overlap; only a verdict strictly
		// between them is Neutral.
		if (verdict <= Values.cityTraits.distanceLikeThreshold) return CityFaith.CommandmentLikeState.Liked;
		if (verdict >= Values.cityTraits.distanceDislikeThreshold) return CityFaith.CommandmentLikeState.Disliked;
		return CityFaith.CommandmentLikeState.Neutral;
	}

    #endregion

    #region AI stuff

	public void AddPriorities(TaskQueue tasks, CityProperties cProps) {
		// A Random.value above the chance skips the whole pass. With a chance of 0.3, about 70% of
		// calls return here, so the chance is the probability that praise priorities are still
		// added.
		if (traitBonuses.UnlikleyToPraise && Random.value > traitBonuses.UnlikelyPraiseChance) return; 

		// One base praise push happens here, followed by one push per revealed non-neutral trait
		// below.
		tasks.praise.AddPriority(GetTraitTaskPrio, FollowerOrder.Reason.Doctrine);

		foreach (Need need in System.Enum.GetValues(typeof(Need))) {
			if (need == Need.Unassigned || need == Need.Count) continue;

			CityTrait trait = GetTraitByNeed(need);
			// Hidden and neutral traits have no effect here; every need is expected to hold a
			// trait.
			if (!trait.revealed || trait.alignment == TraitAlignment.Neutral) continue;

			// Each target gets its own random draw. Gold, Gems, Obsidian and Metals appear under
			// two needs, so they can be pushed twice in one call.
			switch (need) {
				case Need.Sustenance:
					tasks.praise.AddTargetPriority(Word.Berries, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Antelope, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Ostrich, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Fish, GetTraitTaskPrioByAlignment(trait.alignment));
					break;
				case Need.Offspring:
					tasks.praise.AddTargetPriority(Word.Birth, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Young, GetTraitTaskPrioByAlignment(trait.alignment));
					break;
				case Need.Fellowship:
					tasks.praise.AddTargetPriority(Word.Socialise, GetTraitTaskPrioByAlignment(trait.alignment));
					break;
				case Need.Surplus:
					tasks.praise.AddTargetPriority(Word.Metals, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Gold, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Gems, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Obsidian, GetTraitTaskPrioByAlignment(trait.alignment));
					break;
				case Need.Esteem:
					// Just always add this (esteem is for piety, which is easily maxed)
					tasks.praise.AddPriority(GetTraitTaskPrioByAlignment(trait.alignment), FollowerOrder.Reason.Doctrine);
					tasks.praise.AddTargetPriority(Word.Gold, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Gems, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Obsidian, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Desert, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Savannah, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Jungle, GetTraitTaskPrioByAlignment(trait.alignment));
					break;
				case Need.Safety:
					tasks.praise.AddTargetPriority(Word.Metals, GetTraitTaskPrioByAlignment(trait.alignment));
					tasks.praise.AddTargetPriority(Word.Death, GetTraitTaskPrioByAlignment(trait.alignment));
					break;
			}
		}
	}

	/// <summary>
	/// Positive gives a random value from actionPriority and Negative gives its negation, so
	/// negative traits push targets down; a draw of 0.2 becomes -0.2.
	/// </summary>
	private float GetTraitTaskPrioByAlignment(TraitAlignment alignment) {
		if (alignment == TraitAlignment.Positive) return Values.cityTraits.actionPriority.RandomValue();
		if (alignment == TraitAlignment.Negative) return -Values.cityTraits.actionPriority.RandomValue();
		return 0f;
	}

	#endregion

	/// <summary>
	/// Reveals with effects only when the cooldown has run out and the trait is still hidden. The
	/// reveal then rearms the cooldown unless all six traits are revealed.
	/// </summary>
	public void TriggerReveal(Need need) {
		if (CanReveal && !traits[need].revealed) RevealTraitByNeed(need, true);
	}

}
