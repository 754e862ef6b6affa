/*
 * Keeps one city's faith as a number clamped between 0 and maximumFaithUnits, and records how the
 * city judged each commandment. New commandments arrive through CommandmentManager's
 * OnNewCommandment event, which TurnOn subscribes to, or through the vote-based method. Each
 * judgement is stored newest first and shifts faith by the amount for its liked state. All faith
 * changes go through ChangeCurrentFaithUnits, which adds trait and monument effects and raises the
 * zero-to-full event and the low-faith bulletin. Initialize or OnDeserialized must run first,
 * because most members read cProps; a coroutine runs timed work strikes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class CityFaith : GameTimeSystem, IAgeUpdate
{
	public InfluenceValues influence;

	/// <summary>
	/// Static hook raised by the CurrentFaithUnits setter with the city and its new clamped value.
	/// It starts as an empty lambda, so invoking it never needs a null check.
	/// </summary>
	public static System.Action<City, float> OnAnyCityFaithUnitsChanged = (a, b) => { };

	/// <summary>
	/// One judged commandment: the commandment itself, how this city judged it, and the foundation
	/// used by the foundation-based lookup.
	/// </summary>
	[ProtoContract]
	public class CommandmentFaith
	{
		[ProtoMember(1)]
		public Commandment commandment;

		[ProtoMember(3)]
		public CommandmentLikeState likedState;

		[ProtoMember(4)]
		public CommandmentFoundation cmdFoundation;

		/// <summary>
		/// After a load, cmdFoundation is rebuilt from the commandment's OriginalFoundation
		/// whenever a commandment is present, so it matches what the judge methods store.
		/// </summary>
		[ProtoAfterDeserialization]
		private void OnDeserialized()
		{
			if(commandment != null)
				cmdFoundation = commandment.OriginalFoundation;
		}
	}

	public enum CommandmentLikeState
	{
		Neutral,
		Liked,
		Disliked,
	}

	/// <summary>
	/// Backing value, kept within 0 to maximumFaithUnits by the CurrentFaithUnits setter.
	/// </summary>
	[ProtoMember(2)]
	private float currentFaithUnits;

	/// <summary>
	/// Newest judgement first, because AddCommandmentFaith inserts at index 0. It holds at most one
	/// entry per commandment, since both judge methods check CommandmentExistsInList.
	/// </summary>
	[ProtoMember(3)]
	private List<CommandmentFaith> commandmentList = Memory.New<List<CommandmentFaith>>();

	/// <summary>
	/// Read here only through CityIsUnaffectedByCommandment.
	/// </summary>
	[ProtoMember(4)]
	private List<Commandment> unaffectedCommandments = Memory.New<List<Commandment>>();

	/// <summary>
	/// Saved so that the low-faith bulletin's crossing test also works across a load.
	/// </summary>
	[ProtoMember(5)]
	private bool isAboveDislikeFaith;

	[System.NonSerialized]
	public CityProperties cProps;

	/// <summary>
	/// Seconds of strike left. It is saved so that OnDeserialized can resume a strike that was
	/// running.
	/// </summary>
	[ProtoMember(6)]
	public float workStrikeTimer { get; set; }

	/// <summary>
	/// Set when faith hits exactly 0 and never cleared by this class. It has no ProtoMember, so it
	/// starts false after a load.
	/// </summary>
	private bool beenAtTheBottom;
	public bool BeenAtTheBottom => beenAtTheBottom;
	
	/// <summary>
	/// Set after each judgement; nothing in this class clears it.
	/// </summary>
	public bool dirtyDisplay;

	/// <summary>
	/// Stops OnNewCommandmentAdded from being subscribed twice, and tells OnDestroy and TurnOff
	/// whether to unsubscribe.
	/// </summary>
	private bool cmdEventActive;
	
	private const int desiredCommandmentCap = 3;

	/// <summary>
	/// Same test as !IsFaithBelowHate: faith at or above hateFaithUnitThreshold, which is 40 in the
	/// default asset.
	/// </summary>
	public bool BelievesInPlayer => CurrentFaithUnits >= Values.cityFaith.hateFaithUnitThreshold;

	public bool IsFaithAtOrAboveLove => GetCurrentFaithUnits() >= Values.cityFaith.loveFaithUnitThreshold;
	public bool IsFaithBelowHate => GetCurrentFaithUnits() < Values.cityFaith.hateFaithUnitThreshold;

	/// <summary>
	/// Love is checked first. With the default asset, 75 and up is Faithful, below 40 is Faithless,
	/// and 40 up to just under 75 is Indifferent.
	/// </summary>
	public FaithLevel GetFaithLevel => IsFaithAtOrAboveLove
		? FaithLevel.Faithful
		: IsFaithBelowHate
			? FaithLevel.Faithless
			: FaithLevel.Indifferent;
	public float CurrentFaithUnits
	{
		get => currentFaithUnits;
		private set
		{
			// Compares the raw value before clamping. Setting 150 while at 100 still runs the
			// body; the clamp keeps 100, and the event fires with that same value.
			if (value != currentFaithUnits)
			{
				currentFaithUnits = Mathf.Clamp(value, 0f, Values.cityFaith.maximumFaithUnits);
				OnAnyCityFaithUnitsChanged.Invoke(cProps.ourCity, currentFaithUnits);
			}

		}
	}
	public float CityFaithPercentFraction => Mathf.InverseLerp(0,Values.cityFaith.maximumFaithUnits, currentFaithUnits);

	private void OnDestroy()
	{
		if(cmdEventActive && CommandmentManager.instance)
		{
			CommandmentManager.instance.OnNewCommandment -= OnNewCommandmentAdded;
			cmdEventActive = false;
		}
	}
	
	/// <summary>
	/// Use to set up a new CityFaith
	/// </summary>
	public void Initialize(CityProperties p_cityProperties)
	{
		// cProps must be set first, because the CurrentFaithUnits setter reads cProps.ourCity.
		cProps = p_cityProperties;

		// True when no other city is on the map. That city starts at startingFaithUnitsFirstCity
		// (100 by default) instead of startingFaithUnits (80).
		var onlyCityOnMap = Map.current.cities.Where(city => city != cProps.ourCity).Count() == 0;
		CurrentFaithUnits = onlyCityOnMap ? Values.cityFaith.startingFaithUnitsFirstCity : Values.cityFaith.startingFaithUnits;

		TurnOn();
	}

	/// <summary>
	/// Use for updating states when a game has been loaded
	/// </summary>
	public void OnDeserialized(CityProperties p_cityProperties)
	{
		// The event subscription is not saved, so it is made again after a load.
		cProps = p_cityProperties;
		TurnOn();

		// Passing 0 keeps the loaded timer, because StrikeCounter only takes the new duration when
		// the timer is at or below zero. This turns the strike effects back on and resumes the
		// countdown.
		if(workStrikeTimer > 0)
		{
			GoOnWorkStrike(0);
		}
	}

	public void TurnOn()
	{
		if(!cmdEventActive)
		{
			CommandmentManager.instance.OnNewCommandment += OnNewCommandmentAdded;
			cmdEventActive = true;
		}
	}
	public void TurnOff()
	{
		if(cmdEventActive)
		{
			CommandmentManager.instance.OnNewCommandment -= OnNewCommandmentAdded;
			cmdEventActive = false;
		}
	}
	public bool IsItStrike()
	{
		return workStrikeTimer > 0;
	}
	#region Commandment Judgement

	void OnNewCommandmentAdded(Commandment p_commandment)
	{
		bool isTwitchCommandment = TwitchAPI.GetInstance().IsCityTwitchControlled(cProps.ourCity);

		// If it's a twitch commandment, faith judgement is already handled.
		if(!isTwitchCommandment)
		{
			JudgeAndAddNewCommandment(p_commandment);
		}
	}

	/// <summary>
	/// Judges by city traits and shows a plus or minus faith notification on each follower when the
	/// verdict is not Neutral. It then applies the liked-state faith change through
	/// ChangeCurrentFaithUnits and records the entry first. Null or already listed commandments are
	/// ignored, so each one changes faith once until ResetFaith clears the list.
	/// </summary>
	public void JudgeAndAddNewCommandment(Commandment commandment)
	{
		if(commandment == null || CommandmentExistsInList(commandment))
		{
			return;
		}

		CommandmentFaith cmdFaith = Memory.New<CommandmentFaith>();
		cmdFaith.commandment = commandment;
		cmdFaith.cmdFoundation = commandment.OriginalFoundation;
		cmdFaith.likedState = cProps.cityTraits.JudgeCommandmentFoundation(commandment.OriginalFoundation);

		bool communityVoted = cmdFaith.likedState == CommandmentLikeState.Liked ||
			cmdFaith.likedState == CommandmentLikeState.Disliked;
		if(communityVoted)
		{
			bool communityLikesIt = cmdFaith.likedState == CommandmentLikeState.Liked;

			foreach (var follower in cProps.ourCity.followers)
			{
				follower.SpawnNotification(NotificationType.Faith, communityLikesIt ? Prefix.Add : Prefix.Subtrakt, 2f, string.Empty);	
			}
		}

		ChangeCurrentFaithUnits(Values.FaithFromLikeState(cmdFaith.likedState));

		AddCommandmentFaith(cmdFaith);

		dirtyDisplay = true;
	}
	
	/// <summary>
	/// Vote-judged entries store the commandment's OriginalFoundation, so the foundation lookup
	/// overload matches them.
	/// </summary>
	public void JudgeAndAddCommandmentFromVotes(Commandment commandment, float voteRatio)
	{
		if(commandment == null || CommandmentExistsInList(commandment))
		{
			return;
		}

		// Unlike trait judgement, no follower notifications are shown here.
		var cmdFaith = new CommandmentFaith
		{
			commandment = commandment,
			cmdFoundation = commandment.OriginalFoundation,
			likedState = GetLikeStateFromVoteRatio(voteRatio)
		};
		
		ChangeCurrentFaithUnits(Values.FaithFromLikeState(cmdFaith.likedState));

		AddCommandmentFaith(cmdFaith);
		
		dirtyDisplay = true;
	}
	/// <summary>
	/// Use when the city has judged a commandment and updates the commandment list
	/// </summary>
	private void AddCommandmentFaith(CommandmentFaith cmdFaith)
	{
		// Index 0 is always the newest entry; RemoveIfOverCap falls back to removing that entry.
		commandmentList.Insert(0, cmdFaith);
	}
	/// <summary>
	/// Returns true at the first follower that matches the commandment's CurrentFoundation
	/// condition, so a city with no followers is never affected. The judge methods use
	/// OriginalFoundation instead.
	/// </summary>
	public static bool CityAffectedByCommandment(City city, Commandment commandment)
	{
		foreach(var follower in city.followers)
		{
			if(follower.IsApplicable(commandment.CurrentFoundation.condition))
			{
				return true;
			}
		}
		
		return false;
	}
	public bool CityIsUnaffectedByCommandment(Commandment commandment)
	{
		return unaffectedCommandments.Contains(commandment);
	}

	/// <summary>
	/// Example at 50 faith with a +10 change, FaithAdjust 3 and a tier two Conviction festival.
	/// Tiers two and three double only gains, so 10 becomes 20, and faith ends at 73. A tier one
	/// festival doubles any change, so -10 becomes -20. Passing affectedByMonument false skips the
	/// doubling.
	/// </summary>
	public void ChangeCurrentFaithUnits(float change, bool affectedByMonument = true)
	{
		var wasAboveDislikedFaith = isAboveDislikeFaith;

		var bonus = 0f;

		if(change > 0)
		{
			// The trait bonus applies only to gains. It is added after monument doubling, so it is
			// never doubled.
			bonus = cProps.ourCity.TraitBonuses.FaithAdjust;
		}

		var city = cProps.ourCity;

		if(affectedByMonument)
		{
			if(city.CheckFestival(MonumentType.TheConviction, MonumentTier.One))
			{
				change *= 2;
			}
			else if((city.CheckFestival(MonumentType.TheConviction, MonumentTier.Two)) ||
				(city.CheckFestival(MonumentType.TheConviction, MonumentTier.Three)))
			{
				if(change > 0)
				{
					change *= 2;
				}
			}
		}

		CurrentFaithUnits = Mathf.Clamp(CurrentFaithUnits + change + bonus, 0, Values.cityFaith.maximumFaithUnits);

		// The low faith message fires only on a drop from at or above the hate threshold to below it.
		isAboveDislikeFaith = !IsFaithBelowHate;

		// Exactly 0 can be reached because of the clamp. Once the flag is set, every later call
		// that leaves faith at maximum raises ZeroToFullFaith again.
		if (currentFaithUnits == 0)
			beenAtTheBottom = true;

		if (beenAtTheBottom && currentFaithUnits == Values.cityFaith.maximumFaithUnits)
		{
			EventManager.Invoke(GameEvents.CityEvent.ZeroToFullFaith());
		}
		if(wasAboveDislikedFaith && !isAboveDislikeFaith)
		{
			BulletinBoard.instance.AddMessage(new BulletinMessage(
				BulletinMessage.MessageCategory.City,
				titleKeys: KeyString.FromParams(KeyString.Key("BULLETIN_MSG_LOWFAITH_TITLE")),
				descriptionKeys: KeyString.FromParams(KeyString.Text(city.CityName), KeyString.Key("BULLETIN_MSG_LOWFAITH_TEXT")),
				iconSprite: city.citySymbolSprite,
				spriteSize: BulletinBoard.instance.citySymbolSpriteSize,
				city.SelectAndSnapTo,
				audioClip: GlobalSFXStore.StoreUI.notificationNegative,
				msgType: BulletinMessage.MsgType.NotImportant));
		}

	}

	/// <summary>
	/// Judges by traits if the commandment is not yet listed, then returns the stored state. The
	/// lookup cannot return null after that, because judging adds a non-null commandment that was
	/// not already listed.
	/// </summary>
	public CommandmentLikeState GetCommandmentLikedStateAndJudgeItIfNew(Commandment commandment)
	{
		if(commandment == null)
		{
			return CommandmentLikeState.Neutral;
		}

		if(!CommandmentExistsInList(commandment))
		{
			JudgeAndAddNewCommandment(commandment);
		}

		return GetCommandmentFaith(commandment).likedState;

	}

	/// <summary>
	/// Use to see the average state of each commandment.
	/// </summary>
	public CommandmentLikeState GetAverageCommandmentLikedState()
	{
		// Each Liked adds 1 and each Disliked subtracts 1. For example, two Liked and three
		// Disliked sum to -1, which gives Disliked. A zero sum or an empty list gives Neutral.
		CommandmentLikeState state = CommandmentLikeState.Neutral;

		if(commandmentList.Count > 0)
		{
			var sum = 0;

			for(int i = 0; i < commandmentList.Count; i++)
			{
				switch(commandmentList[i].likedState)
				{
					case CommandmentLikeState.Disliked:
					{
						sum--;
						break;
					}
					case CommandmentLikeState.Liked:
					{
						sum++;
						break;
					}
					
				}
			}


			if(sum < 0)
			{
				state = CommandmentLikeState.Disliked;
			}
			else if(sum > 0)
			{
				state = CommandmentLikeState.Liked;
			}
		}

		return state;
	}

	private bool CommandmentExistsInList(Commandment p_commandment)
	{
		for(int i = 0; i < commandmentList.Count; i++)
		{
			if(commandmentList[i].commandment == p_commandment)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Acts only when the list holds more than maxCmdsShown entries, and removes one entry per
	/// call. If the newest entry's commandment is among CommandmentManager's commandments, the
	/// entry for the given commandment is removed when it is found. Otherwise, or when it is not
	/// found, the newest entry at index 0 is removed.
	/// </summary>
	public void RemoveIfOverCap(Commandment commandment)
	{
		if(commandmentList.Count > Values.cityFaith.maxCmdsShown)
		{
			foreach(var item in CommandmentManager.instance.commandments)
			{
				if(item == commandmentList[0].commandment)
				{
					for(int i = 0; i < commandmentList.Count; i++)
					{
						if(commandmentList[i].commandment == commandment)
						{
							commandmentList.RemoveAt(i);
							return;
						}
					}
				}
			}

			commandmentList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Returns null when the commandment is not listed.
	/// </summary>
	private CommandmentFaith GetCommandmentFaith(Commandment p_commandment)
	{
		for(int i = 0; i < commandmentList.Count; i++)
		{
			if(commandmentList[i].commandment == p_commandment)
				return commandmentList[i];
		}

		return null;
	}

	/// <summary>
	/// Returns the live list rather than a copy, so any edits the caller makes change this city's
	/// judgements.
	/// </summary>
	public List<CommandmentFaith> GetCommandmentFaithList()
	{
		return commandmentList;
	}

	#endregion

	#region Faith Units

	/// <summary>
	/// Sets faith through the setter directly, so no trait bonus, monument doubling, bottom
	/// tracking or bulletin applies. It uses startingFaithUnits even for a first city.
	/// </summary>
	public void ResetFaith()
	{
		CurrentFaithUnits = Values.cityFaith.startingFaithUnits;
		ClearCommandmentList();
	}

	private void ClearCommandmentList()
	{
		commandmentList.Clear();
	}

	public float GetCurrentFaithUnits()
	{
		return CurrentFaithUnits;
	}

	#endregion

	/// <summary>
	/// A value outside the three members gives an empty string.
	/// </summary>
	public static string GetLikedStateAsString(CommandmentLikeState p_state)
	{
		switch(p_state)
		{
			case CommandmentLikeState.Disliked:
			{
				return "disliked";
			}

			case CommandmentLikeState.Neutral:
			{
				return "neutral";
			}

			case CommandmentLikeState.Liked:
			{
				return "liked";
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Liked is the only state above Neutral, so this is an equality test.
	/// </summary>
	public static bool LikedStateBetterThanNeutral(CommandmentLikeState state)
	{
		return state == CommandmentLikeState.Liked;
	}

	/// <summary>
	/// Disliked is the only state below Neutral.
	/// </summary>
	public static bool LikedStateWorseThanNeutral(CommandmentLikeState state)
	{
		return state == CommandmentLikeState.Disliked;
	}

	/// <summary>
	/// A ratio at or above likedThreshold is Liked. A ratio at or above dislikedThreshold but below
	/// likedThreshold is Neutral, and anything lower is Disliked. If the twitch values are missing,
	/// it logs an error and returns Neutral.
	/// </summary>
	private CommandmentLikeState GetLikeStateFromVoteRatio(float voteRatio)
	{
		var twitchValues = Values.twitch;
		if(twitchValues == null)
		{
			Debug.LogError("Twitch Values reference missing. Add to Values gameobject in hierarchy!");
			return CommandmentLikeState.Neutral;
		}

		return voteRatio >= twitchValues.likedThreshold ? CommandmentLikeState.Liked : 
			voteRatio >= twitchValues.dislikedThreshold ? CommandmentLikeState.Neutral : 
			CommandmentLikeState.Disliked;
	}

	/// <summary>
	/// A commandment that has not been judged reads as Neutral and, unlike
	/// GetCommandmentLikedStateAndJudgeItIfNew, is not judged here.
	/// </summary>
	public CommandmentLikeState GetLikedStateOfCommandment(Commandment cmd)
	{
		foreach(var cmdFaith in commandmentList)
		{
			if(cmdFaith.commandment == cmd)
			{
				return cmdFaith.likedState;
			}
		}

		return CommandmentLikeState.Neutral;
	}
	/// <summary>
	/// Matches on the stored foundation reference and returns the first match, which is the newest
	/// because the list is newest first.
	/// </summary>
	public CommandmentLikeState GetLikedStateOfCommandment(CommandmentFoundation cmdFoundation)
	{
		foreach(var cmdFaith in commandmentList)
		{
			if(cmdFaith.cmdFoundation == cmdFoundation)
			{
				return cmdFaith.likedState;
			}
		}

		return CommandmentLikeState.Neutral;
	}

	/// <summary>
	/// Same tests as LikedStateBetterThanNeutral and LikedStateWorseThanNeutral.
	/// </summary>
	public static bool LikedOrBetter(CommandmentLikeState state)
	{
		return state == CommandmentLikeState.Liked;
	}
	public static bool DislikedOrWorse(CommandmentLikeState state)
	{
		return state == CommandmentLikeState.Disliked;
	}

	void OnTechUnlocked()
	{
	}

	public void AgeUpdate()
	{
		// Only a tier three Conviction festival adds the per-age gain, 2 by default. It passes
		// false so the gain is not doubled again; the trait bonus still applies because the amount
		// is positive.
		if(cProps.ourCity.CheckFestival(MonumentType.TheConviction, MonumentTier.Three))
		{
			ChangeCurrentFaithUnits(Values.cityFaith.monumentFaithIncreasePerAge, false);
		}
	}
	#region Strike

	public void GoOnWorkStrike(float duration)
	{
		StartCoroutine(StrikeCounter(duration));
	}
	IEnumerator StrikeCounter(float duration)
	{
		// While a strike is running, the remaining time is kept and duration is ignored.
		if(workStrikeTimer <= 0)
		{
			workStrikeTimer = duration;
		}


		// Effects are switched only on the followers alive at the start and at the end of the
		// strike.
		foreach(Follower follower in cProps.ourCity.LivingFollowers)
		{
			follower.workStrikeEffect.SetActive(true);
		}
		while(workStrikeTimer > 0)
		{
			// Counts down in scaled seconds, one frame per loop; IsItStrike reads this same timer.
			workStrikeTimer -= Time.deltaTime;
			yield return null;
		}

		foreach(Follower follower in cProps.ourCity.LivingFollowers)
		{
			follower.workStrikeEffect.SetActive(false);
		}

	}
	#endregion
}
