/*
 * Models one commandment as a growing history of foundations, each made of a condition, an action
 * and a target; each interpretation appends a change that swaps exactly one part for an associated
 * word or verb. TimeUpdate counts a timer down, and TimeUnitUpdate calls Interpret when it reaches
 * zero. Interpret spends one point of life force, applies the upcoming foundation that was rolled
 * in advance, recomputes the affected cities, rolls the next upcoming foundation and raises
 * history, bulletin and event notifications. cmdManager is not a proto member and must be restored
 * through OnDeserialized after loading. Static helpers cover verb negation, biome words and a
 * scene-wide component search.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
[ProtoContract(AsReferenceDefault = true)]
public class Commandment
{
	[ProtoContract(AsReferenceDefault = true)]
	public class CommandmentChange
	{
		[ProtoMember(1)]
		public CommandmentFoundation foundation;

		[ProtoMember(2)]
		public CommandmentFoundation.Part changedPart;

		[ProtoMember(4)]
		public bool wasCondemned;

		public CommandmentChange()
		{
		}

		public CommandmentChange(CommandmentFoundation foundation, CommandmentFoundation.Part changedPart)
		{
			this.foundation = foundation;
			this.changedPart = changedPart;
		}
	}

	/// <summary>
	/// Index 0 holds the original foundation and the last entry the current one; the accessors
	/// below assume Init has already added the first entry.
	/// </summary>
	[ProtoMember(38)]
	public List<CommandmentChange> changes = Memory.New<List<CommandmentChange>>();

	/// <summary>
	/// Not a proto member, so after loading it is rebuilt only by CheckAffected; being a set,
	/// repeated adds of the same city are harmless.
	/// </summary>
	public HashSet<City> affectedCities = Memory.New<HashSet<City>>();

	/// <summary>
	/// Counts down to 0; timeUntilInterpretMax keeps the value it was reset to, so
	/// PercentUntilInterpret can show progress.
	/// </summary>
	[ProtoMember(40)]
	private float timeUntilInterpret;

	[ProtoMember(42)]
	private float timeUntilInterpretMax;

	[ProtoMember(11)]
	public bool needsFocusSet;

	/// <summary>
	/// Limits the late reroll in TimeUnitUpdate to once per cycle; Interpret's caller resets it.
	/// </summary>
	[ProtoMember(43)]
	private bool hasDoubleChecked;

	/// <summary>
	/// Starts true so the first draw refreshes; Interpret, ReduceLifeForce and CondemnCommandment
	/// set it again.
	/// </summary>
	private bool visualsDirty = true;

	private CommandmentManager cmdManager;

	public bool setText;

	/// <summary>
	/// Fired by CondemnCommandment on the second condemnation and on every one after it.
	/// </summary>
	public static Action OnCondemnSome = delegate
	{
	};

	[ProtoMember(41)]
	public CommandmentFoundation upcomingFoundation { get; private set; }

	[ProtoMember(31)]
	public int lifeForce { get; private set; }

	[ProtoMember(32)]
	public int maxLifeForce { get; private set; }

	[ProtoMember(33)]
	public float TimeCreated { get; private set; }

	public bool IsGettingReproclaimed { get; private set; }

	public CommandmentFoundation OriginalFoundation
	{
		get
		{
			return changes[0].foundation;
		}
	}

	public CommandmentFoundation CurrentFoundation
	{
		get
		{
			return CurrentChange.foundation;
		}
	}

	public CommandmentChange OriginalChange
	{
		get
		{
			return changes[0];
		}
	}

	public CommandmentChange CurrentChange
	{
		get
		{
			return changes.Last();
		}
	}

	/// <summary>
	/// Compares parts in the order condition, action, target and reports the first that differs, so
	/// it names the part Interpret will change; None when no upcoming foundation exists.
	/// </summary>
	public CommandmentFoundation.Part GetUpcomingPartToChange
	{
		get
		{
			if (upcomingFoundation == null)
			{
				return CommandmentFoundation.Part.None;
			}
			CommandmentFoundation currentFoundation = CurrentFoundation;
			if (upcomingFoundation.condition != currentFoundation.condition)
			{
				return CommandmentFoundation.Part.Condition;
			}
			if (upcomingFoundation.action != currentFoundation.action)
			{
				return CommandmentFoundation.Part.Action;
			}
			if (upcomingFoundation.target != currentFoundation.target)
			{
				return CommandmentFoundation.Part.Target;
			}
			return CommandmentFoundation.Part.None;
		}
	}

	public string Description
	{
		get
		{
			return TabletGUI.CreateTextFromCommandment(CurrentFoundation.condition, CurrentFoundation.action, CurrentFoundation.target);
		}
	}

	public bool IsAffected
	{
		get
		{
			return affectedCities.Count > 0;
		}
	}

	public bool IsCondemned
	{
		get
		{
			return CurrentChange.wasCondemned;
		}
	}

	public bool HasBeenInterpreted
	{
		get
		{
			return changes.Count > 1;
		}
	}

	/// <summary>
	/// A condemned commandment ticks at condemnAssociationSpeed instead of 1; condemnation is read
	/// from the current change only.
	/// </summary>
	public float InterpretationTimeMultiplier
	{
		get
		{
			return IsCondemned ? Values.commandment.condemnAssociationSpeed : 1f;
		}
	}

	/// <summary>
	/// Example: max 60 and 15 left gives 1 - 0.25 = 0.75.
	/// </summary>
	public float PercentUntilInterpret
	{
		get
		{
			return 1f - timeUntilInterpret / timeUntilInterpretMax;
		}
	}

	public bool MarkedForRemoval { get; private set; }

	/// <summary>
	/// Interpret lowers life force before checking it, so at 1 the next interpretation reaches 0
	/// and ends the commandment.
	/// </summary>
	public bool DiesNextInterpretation
	{
		get
		{
			return lifeForce <= 1;
		}
	}

	public event Action OnCommandmentChanged;

	public Commandment()
	{
	}

	/// <summary>
	/// cmdManager must be set before Init, because Init reads the starting life force from it.
	/// </summary>
	public Commandment(Word setCondition, Verb setAction, Word setTarget, CommandmentManager cmdManager)
	{
		this.cmdManager = cmdManager;
		Init(new CommandmentFoundation(setCondition, setAction, setTarget));
	}

	/// <summary>
	/// The original change is added first because CheckAffected and the roll read
	/// CurrentFoundation, and CheckAffected runs before the roll because the roll depends on
	/// IsAffected. Without a manager, life force stays 0, so the first Interpret takes the spent
	/// branch.
	/// </summary>
	public void Init(CommandmentFoundation foundation)
	{
		changes.Add(new CommandmentChange(foundation, CommandmentFoundation.Part.None));
		timeUntilInterpret = (timeUntilInterpretMax = Values.commandment.timeUntilAssociateOriginal.RandomValue());
		TimeCreated = Time.unscaledTime;
		if ((bool)cmdManager)
		{
			lifeForce = (maxLifeForce = cmdManager.GetCurrentMaxLifeForce);
		}
		CheckAffected();
		CreateUpcomingFoundation();
	}

	private void CreateUpcomingFoundation()
	{
		upcomingFoundation = CreateRandomInterpretationFoundation();
	}

	public void AgeUpdate()
	{
		CheckAffected();
	}

	public void CheckAffected()
	{
		List<City> cities = Map.current.cities;
		foreach (City item in cities)
		{
			// Destroyed or null cities are skipped and their membership is left unchanged.
			if ((bool)item)
			{
				bool affected = !item.isRazed && CityFaith.CityAffectedByCommandment(item, this);
				if (affected)
				{
					affectedCities.Add(item);
				}
				else
				{
					affectedCities.Remove(item);
				}
			}
		}
	}

	public void OnDeserialized(CommandmentManager cmdManager)
	{
		this.cmdManager = cmdManager;
	}

	public override string ToString()
	{
		return CurrentFoundation.ToString();
	}

	private bool CityIsAffected(City city)
	{
		return CityFaith.CityAffectedByCommandment(city, this);
	}

	/// <summary>
	/// Rate is deltaTime times max(0.1, multiplier minus tech bonus): a multiplier of 1 with a
	/// bonus of 0.3 runs at 0.7, and a bonus of 1.2 hits the 0.1 floor. Clamping at 0 keeps
	/// PercentUntilInterpret at most 1.
	/// </summary>
	public void TimeUpdate()
	{
		if (timeUntilInterpret > 0f)
		{
			timeUntilInterpret -= GameTime.deltaTime * Mathf.Max(0.1f, InterpretationTimeMultiplier - TechBonus.GetBonus(TechTree.TechBonusID.InterpretationTime));
			if (timeUntilInterpret <= 0f)
			{
				timeUntilInterpret = 0f;
			}
		}
	}

	public void TimeUnitUpdate()
	{
		// A failed roll leaves no upcoming foundation; within the last 10 units one more roll is
		// allowed so the cycle can still produce a change.
		if (timeUntilInterpret < 10f && upcomingFoundation == null && !hasDoubleChecked)
		{
			CreateUpcomingFoundation();
			hasDoubleChecked = true;
		}
		if (timeUntilInterpret <= 0f)
		{
			Interpret();
			hasDoubleChecked = false;
		}
	}

	public void ForceInterpretCooldown()
	{
		timeUntilInterpret = 0f;
	}

	/// <summary>
	/// Interpret ends the cycle. After a spent life force it returns before the timer reset, so the
	/// timer stays at 0. Otherwise a null upcoming foundation makes ChangeCommandment return false,
	/// and only the timer is reset.
	/// </summary>
	private void Interpret()
	{
		ReduceLifeForce();
		SetVisualsDirty(dirty: true);
		if (IsLifeForceSpent)
		{
			if (OriginalFoundation != CurrentFoundation)
			{
				TutorialFlags.Clear(TutorialFlags.Flag.InterpretedCommandment);
			}
			return;
		}
		TabletGUI tabletGUI = CommandmentManager.GetInstance().GetTabletGUI();
		if ((bool)tabletGUI)
		{
			tabletGUI.AddNotificationIfInactive();
		}
		bool changed = ChangeCommandment(upcomingFoundation);
		if (changed)
		{
			CheckAffected();
			CreateUpcomingFoundation();
			// changes.Count - 2 is the foundation before the change just appended; a successful
			// change guarantees at least two entries.
			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventAssociation(HistoryEvents.EventType.AssociationManifested, changes[changes.Count - 2].foundation, CurrentFoundation));
			BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Commandment, KeyString.FromParams(KeyString.Key("BULLETIN_MSG_ASSMANIFEST_TITLE")), KeyString.FromParams(KeyString.Key("BULLETIN_MSG_ASSMANIFEST_TEXT")), BulletinBoard.instance.associationSprite, BulletinBoard.instance.cmdJudgementSpriteSize, delegate
			{
				cmdManager.commandmentTabletToggle.isOn = true;
				cmdManager.GetTabletGUI().HighlightCommandment(this);
			}, GlobalSFXStore.StoreUI.notificationNeutral, BulletinMessage.MsgType.NotImportant));
			TutorialFlags.Set(TutorialFlags.Flag.InterpretedCommandment);
			EventManager.Invoke(GameEvents.NewCommandmentEvent.Association(this));
			this.OnCommandmentChanged.SafeInvoke();
		}
		timeUntilInterpret = (timeUntilInterpretMax = Values.commandment.timeUntilAssociateAssociated.RandomValue());
	}

	/// <summary>
	/// Faith is centred on 50: above it the modifier is subtracted, below it added. With modifier
	/// M, faith 75 gives t 0.5 and -M/2, and faith 20 gives t 0.6 and +0.6M. The result is clamped
	/// to 0.1..1, and InverseLerp clamps faith outside 0..100.
	/// </summary>
	private bool InterpretationSucces()
	{
		float chance = Values.commandment.chanceOfHappeningPercent;
		float globalFaith = GlobalFaith.instance.GetGlobalFaith();
		float t = ((!(globalFaith >= 50f)) ? Mathf.InverseLerp(50f, 0f, globalFaith) : Mathf.InverseLerp(50f, 100f, globalFaith));
		float modifier = ((!(globalFaith >= 50f)) ? Mathf.Lerp(0f, Values.commandment.percentageModifierBasedOnFaith, t) : (0f - Mathf.Lerp(0f, Values.commandment.percentageModifierBasedOnFaith, t)));
		chance = Mathf.Clamp(chance + modifier, 0.1f, 1f);
		return UnityEngine.Random.value < chance;
	}

	/// <summary>
	/// Returns a copy of the current foundation with exactly one part replaced by its association,
	/// or null when the chance roll fails or no part has one. Unaffected commandments start with
	/// only the condition enabled; affected ones enable one random part.
	/// </summary>
	private CommandmentFoundation CreateRandomInterpretationFoundation()
	{
		if (!InterpretationSucces())
		{
			return null;
		}
		bool conditionTried = false;
		bool actionTried = false;
		bool targetTried = false;
		bool changed = false;
		bool upcomingConditionIsValid;
		bool upcomingActionIsValid;
		bool upcomingTargetIsValid;
		if (!IsAffected)
		{
			upcomingConditionIsValid = true;
			upcomingActionIsValid = false;
			upcomingTargetIsValid = false;
		}
		else
		{
			int pick = UnityEngine.Random.Range(0, 3);
			upcomingConditionIsValid = pick == 0;
			upcomingActionIsValid = pick == 1;
			upcomingTargetIsValid = pick == 2;
		}
		CommandmentFoundation currentFoundation = CurrentFoundation;
		CommandmentFoundation commandmentFoundation = new CommandmentFoundation(currentFoundation.condition, currentFoundation.action, currentFoundation.target);
		// Each pass tries target, then condition, then action among the enabled parts. A part with
		// no association is marked tried and enables the other two, so each pass either succeeds
		// or uses up one part, and three passes cover all of them. Example: target picked but
		// unassociated, then pass 2 replaces the condition.
		for (int i = 0; i < 3; i++)
		{
			if (upcomingTargetIsValid && !targetTried)
			{
				Word associationFromWord = AssociationList.Instance.GetAssociationFromWord(currentFoundation.target);
				if (associationFromWord == Word.Unassigned)
				{
					upcomingConditionIsValid = true;
					upcomingActionIsValid = true;
					targetTried = true;
					continue;
				}
				commandmentFoundation.target = associationFromWord;
				changed = true;
				break;
			}
			if (upcomingConditionIsValid && !conditionTried)
			{
				Word associationFromWord2 = AssociationList.Instance.GetAssociationFromWord(currentFoundation.condition);
				if (associationFromWord2 == Word.Unassigned)
				{
					upcomingActionIsValid = true;
					upcomingTargetIsValid = true;
					conditionTried = true;
					continue;
				}
				commandmentFoundation.condition = associationFromWord2;
				changed = true;
				break;
			}
			if (!upcomingActionIsValid || actionTried)
			{
				continue;
			}
			Verb associationFromVerb = AssociationList.Instance.GetAssociationFromVerb(currentFoundation.action);
			if (associationFromVerb == Verb.Unassigned)
			{
				upcomingTargetIsValid = true;
				upcomingConditionIsValid = true;
				actionTried = true;
				continue;
			}
			commandmentFoundation.action = associationFromVerb;
			changed = true;
			break;
		}
		if (!changed)
		{
			commandmentFoundation = null;
		}
		return commandmentFoundation;
	}

	/// <summary>
	/// Weighted pick in one pass: each item replaces the result with chance weight over the running
	/// total. With weights 1 and 3 the second wins when the roll in 0..3 is at least 1, that is 3
	/// in 4. The list must not be empty.
	/// </summary>
	public static CommandmentValues.AssociablesWeighted RandomWeight(List<CommandmentValues.AssociablesWeighted> words, Func<CommandmentValues.AssociablesWeighted, int> weightFunc)
	{
		int totalWeight = 0;
		CommandmentValues.AssociablesWeighted result = words[0];
		System.Random random = new System.Random();
		foreach (CommandmentValues.AssociablesWeighted word in words)
		{
			int weight = weightFunc(word);
			int roll = random.Next(totalWeight + weight);
			if (roll >= totalWeight)
			{
				result = word;
			}
			totalWeight += weight;
		}
		return result;
	}

	/// <summary>
	/// Finds the single part that differs and appends a change for it. Null input and any change to
	/// two or more parts are rejected, the latter with a logged error. An identical foundation is
	/// still appended, with Part.None.
	/// </summary>
	private bool ChangeCommandment(CommandmentFoundation newFoundation)
	{
		if (newFoundation == null)
		{
			return false;
		}
		CommandmentFoundation.Part part = CommandmentFoundation.Part.None;
		CommandmentFoundation currentFoundation = CurrentFoundation;
		if (currentFoundation.condition != newFoundation.condition)
		{
			part = CommandmentFoundation.Part.Condition;
		}
		if (currentFoundation.action != newFoundation.action)
		{
			if (part != CommandmentFoundation.Part.None)
			{
				Debug.LogErrorFormat("Changing multiple parts of a commandment is not allowed. Tried to change Action as well as {0}", new object[1] { part });
				return false;
			}
			part = CommandmentFoundation.Part.Action;
		}
		if (currentFoundation.target != newFoundation.target)
		{
			if (part != CommandmentFoundation.Part.None)
			{
				Debug.LogErrorFormat("Changing multiple parts of a commandment is not allowed. Tried to change Target as well as {0}", new object[1] { part });
				return false;
			}
			part = CommandmentFoundation.Part.Target;
		}
		changes.Add(new CommandmentChange(newFoundation, part));
		return true;
	}

	public void ReduceLifeForce()
	{
		// Floors at 0; the tutorial flag is set on reaching 1 and cleared at 0.
		lifeForce = Mathf.Max(lifeForce - 1, 0);
		if (lifeForce == 1)
		{
			TutorialFlags.Set(TutorialFlags.Flag.CommandmentIsAboutToDie);
		}
		else if (lifeForce == 0)
		{
			TutorialFlags.Clear(TutorialFlags.Flag.CommandmentIsAboutToDie);
		}
		SetVisualsDirty(dirty: true);
	}

	public void MarkForRemoval()
	{
		MarkedForRemoval = true;
	}

	public void CondemnCommandment()
	{
		GodCurrency.instance.SpendCurrency(Values.influenceValues.condemnationCost, true);
		// Only the current change is marked, so the next interpretation's new change starts
		// uncondemned and its speed goes back to 1.
		CurrentChange.wasCondemned = true;
		CommandmentManager.instance.condemnCount++;
		if (CommandmentManager.instance.condemnCount >= 2)
		{
			OnCondemnSome.SafeInvoke();
		}
		SetVisualsDirty(dirty: true);
	}

	public void SetVisualsDirty(bool dirty)
	{
		visualsDirty = dirty;
	}

	public bool IsLifeForceSpent
	{
		get
		{
			return lifeForce <= 0;
		}
	}

	public bool IsVisualsDirty
	{
		get
		{
			return visualsDirty;
		}
	}

	public static bool VerbsContradict(Verb verbOne, Verb verbTwo)
	{
		return GetContradictionVerb(verbOne) == verbTwo;
	}

	public static bool VerbIsValid(Verb verb)
	{
		return verb != Verb.Unassigned && verb != Verb.VerbMask && verb != Verb.DontFlag;
	}

	/// <summary>
	/// XOR toggles the DontFlag bit, so a verb and its negated form map to each other in both
	/// directions.
	/// </summary>
	public static Verb GetContradictionVerb(Verb verb)
	{
		return verb ^ Verb.DontFlag;
	}

	public static bool VerbIsNegative(Verb verb)
	{
		return (verb & Verb.DontFlag) == Verb.DontFlag;
	}

	public static bool IsBiomeWord(Word word)
	{
		if (word != Word.Savannah && word != Word.Jungle)
		{
			return word == Word.Desert;
		}
		return true;
	}

	/// <summary>
	/// Searches the root objects of each loaded scene, inactive children included; scenes that are
	/// not loaded are skipped.
	/// </summary>
	public static List<T> FindObjectsOfTypeAll<T>()
	{
		List<T> list = Memory.New<List<T>>();
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene sceneAt = SceneManager.GetSceneAt(i);
			if (!sceneAt.isLoaded)
			{
				continue;
			}
			GameObject[] rootGameObjects = sceneAt.GetRootGameObjects();
			foreach (GameObject gameObject in rootGameObjects)
			{
				list.AddRange(gameObject.GetComponentsInChildren<T>(includeInactive: true));
			}
		}
		return list;
	}

	public void MarkAsBeingReproclaimed()
	{
		IsGettingReproclaimed = true;
	}

	/// <summary>
	/// Afterwards the next Interpret changes nothing unless TimeUnitUpdate's late reroll fills the
	/// slot first.
	/// </summary>
	public void ClearUpcomingAssociation()
	{
		upcomingFoundation = null;
	}
}
