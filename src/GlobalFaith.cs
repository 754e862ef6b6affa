/*
 * Tracks how often commandments arrive across the map and turns that rhythm into a presence state
 * that adds or removes faith in every non-razed city. Each new commandment records the gap since
 * the previous one, recomputes a rolling integer average, updates presence and pays the Small or
 * Continous reward. TimeUnitUpdate counts the gap and, every noPresenceTimeUnits, drops presence
 * to None with its penalty. It also averages city faith plus a bonus into a global feeling. The
 * values asset must be assigned before Awake, and the map supplied before commandments arrive.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class GlobalFaith : GameTimeSystem, ITimeUnitUpdate
{
	public enum PresenceState { None, Neutral, Small, Continous }

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; GetSpriteByFeeling depends on it.
	/// </summary>
	public static GlobalFaith instance { get; private set; }
	public static float maxCityFaith { get; private set; }

	[ProtoMember(1)]
	private float currentFaithBonus;

	[System.NonSerialized]
	[ProtoMember(3)]
	public PresenceState currentPresence;
	/// <summary>
	/// Reset to 0 on each new commandment and incremented once per TimeUnitUpdate.
	/// </summary>
	[ProtoMember(4)]
	private int timeUnitsSinceLastCommandment;
	/// <summary>
	/// Rolling window of the most recent gaps, oldest first, at most commandmentMemoryAmount long.
	/// </summary>
	[ProtoMember(5, IsPacked = true)]
	private List<int> commandmentTimeMemory = Memory.New<List<int>>();

	[ProtoMember(6)]
	private int averageTimeBetweenCommandments;

	public Map map;
	public GlobalFaithValues values;
	/// <summary>
	/// Prevents a second subscription when Initialize or OnDeserialized runs more than once.
	/// </summary>
	bool cmdEventAdded;

	public void Initialize(Map p_map)
	{
		map = p_map;

		currentPresence = PresenceState.Neutral;

		if(!cmdEventAdded)
		{
			map.cmdManager.OnNewCommandment += NewCommandment;
			cmdEventAdded = true;
		}
	}

	public void OnDeserialized(Map map)
	{
		this.map = map;

		if(!cmdEventAdded)
		{
			map.cmdManager.OnNewCommandment += NewCommandment;
			cmdEventAdded = true;
		}
	}

	#region CommandmentManagement

	/// <summary>
	/// Order matters. The gap must be recorded before the counter resets to 0, and presence must be
	/// updated before its reward is chosen.
	/// </summary>
	public void NewCommandment(Commandment p_commandment)
	{
		CalculateNewAverageTime();
		CheckForNewPresenceState();
		CheckAwardPresenceBonusToCities();

		timeUnitsSinceLastCommandment = 0;
	}

	/// <summary>
	/// With the default window of 2 and gaps of 30 then 55, the sum of 85 is integer-divided to 42.
	/// The list is never empty at the division, because a gap was just added.
	/// </summary>
	void CalculateNewAverageTime()
	{
		if(commandmentTimeMemory.Count >= values.commandmentMemoryAmount)
		{
			commandmentTimeMemory.RemoveAt(0);
		}

		commandmentTimeMemory.Add(timeUnitsSinceLastCommandment);

		averageTimeBetweenCommandments = 0;

		for(int i = 0; i < commandmentTimeMemory.Count; i++)
		{
			averageTimeBetweenCommandments += commandmentTimeMemory[i];
		}

		averageTimeBetweenCommandments /= commandmentTimeMemory.Count;
	}

	/// <summary>
	/// With the default thresholds, an average of 42 is above 40 but at most 120, so presence
	/// becomes Small; an average of 260 or more gives None.
	/// </summary>
	void CheckForNewPresenceState()
	{
		if(averageTimeBetweenCommandments <= values.continuousPresenceTimeUnit)
		{
			if(currentPresence != PresenceState.Continous)
			{
				SetPresence(PresenceState.Continous);
			}
		}
		else if(averageTimeBetweenCommandments <= values.smallPresenceTimeUnits)
		{
			if(currentPresence != PresenceState.Small)
			{
				SetPresence(PresenceState.Small);
			}
		}
		else if(averageTimeBetweenCommandments < values.noPresenceTimeUnits)
		{
			if(currentPresence != PresenceState.Neutral)
			{
				SetPresence(PresenceState.Neutral);
			}
		}
		else
		{                   // Averagetime == noPresenceTimeUnits OR higher
			if(currentPresence != PresenceState.None)
			{
				SetPresence(PresenceState.None);
			}
		}
	}
	/// <summary>
	/// Only Small and Continous pay out on a commandment; Neutral and None pay nothing here.
	/// </summary>
	void CheckAwardPresenceBonusToCities()
	{
		if(currentPresence == PresenceState.Continous)
		{
			AwardFaithToAllCitites(GetBonusChangeByPresence(PresenceState.Continous));
		}
		else if(currentPresence == PresenceState.Small)
		{
			AwardFaithToAllCitites(GetBonusChangeByPresence(PresenceState.Small));
		}
	}

	/// <summary>
	/// The tech bonus is added only to gains. Each city's ChangeCurrentFaithUnits then adds its own
	/// trait bonus and monument doubling.
	/// </summary>
	public void AwardFaithToAllCitites(float p_amount)
	{
		var awardAmount = p_amount;
		if(p_amount > 0)
			awardAmount += TechTree.Bonuses.Faith(p_amount);
			
		
		for(int i = 0; i < map.cities.Count; i++)
		{
			if(!map.cities[i].isRazed)
				map.cities[i].cProps.faith.ChangeCurrentFaithUnits(awardAmount);
		}
	}

	public float GetGlobalFaith()
	{
		float globalSum = 0;
		int counter = 0;

		for(int i = 0; i < map.cities.Count; i++)
		{
			if(!map.cities[i].isRazed)
			{
				counter++;
				globalSum += map.cities[i].cProps.faith.GetCurrentFaithUnits();
			}
		}

		// Cities at 80 and 40 with a bonus of -3 give 60 - 3 = 57.
		float globalAverage = globalSum / counter;

		return globalAverage + currentFaithBonus;
	}

	public GlobalFaithFeeling GetGlobalFaithFeeling()
	{
		float globalFaith = GetGlobalFaith();

		// At or above the love threshold is Love. At or below the hate threshold is Hate, so
		// exactly 40 by default counts as Hate. Anything between is Indifference.
		if(globalFaith >= values.loveFaithUnitThreshold)
		{
			return GlobalFaithFeeling.Love;
		}
		else if(globalFaith <= values.hateFaithUnitThreshold)
		{
			return GlobalFaithFeeling.Hate;
		}

		return GlobalFaithFeeling.Indifference;
	}

	public float GetBonusFaith()
	{
		return currentFaithBonus;
	}

	#endregion

	#region TimeManagement

	public void TimeUnitUpdate()
	{
		timeUnitsSinceLastCommandment++;

		// A negative bonus recovers by faithRecovery each time unit, capped at 0; for example, -5
		// with recovery 2 becomes -3. A bonus of 0 or above is left unchanged.
		if(currentFaithBonus < 0)
		{
			currentFaithBonus = Mathf.Clamp(currentFaithBonus + values.faithRecovery, values.minimumFaithUnits, 0);
		}

		CheckForNoPresence();
	}

	#endregion

	#region AbilityCommandAffects

	/// <summary>
	/// p_percentage is a share of each city's own faith. For a city at 60, 10 asks for +6 and -15
	/// asks for -9, before trait and monument adjustments.
	/// </summary>
	public void ChangeGlobalFaith(float p_percentage)
	{
		for(int i = 0; i < map.cities.Count; i++)
		{
			if(!map.cities[i].isRazed)
			{
				var faith = map.cities[i].cProps.faith;
				faith.ChangeCurrentFaithUnits(faith.GetCurrentFaithUnits() * (p_percentage / 100));
			}
		}
	}

	#endregion

	#region PresenceManagement

	private void Awake()
	{
		// values must already be assigned here.
		maxCityFaith = values.maximumFaithUnits;
		instance = this;
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		if(cmdEventAdded)
		{
			map.cmdManager.OnNewCommandment -= NewCommandment;
		}

		instance = null;
	}

	void CheckForNoPresence()
	{
		// With the defaults this fires at 260, 520 and so on time units without a commandment.
		// Each time it sets None and applies noPresenceReward; the zero check skips the tick right
		// after a reset.
		if(timeUnitsSinceLastCommandment != 0 && (timeUnitsSinceLastCommandment % values.noPresenceTimeUnits) == 0)
		{
			SetPresence(PresenceState.None);

			AwardFaithToAllCitites(GetBonusChangeByPresence(PresenceState.None));
		}
	}

	void SetPresence(PresenceState p_newPresence)
	{
		if(currentPresence == p_newPresence)
		{
			return;
		}

		currentPresence = p_newPresence;
	}

	float GetBonusChangeByPresence(PresenceState p_newPresence)
	{
		float amount = 0;

		switch(p_newPresence)
		{
			case PresenceState.None:
			{
				amount = values.noPresenceReward;
				break;
			}
			case PresenceState.Small:
			{
				amount = values.smallPresenceReward;
				break;
			}
			case PresenceState.Continous:
			{
				amount = values.continuousPresenceReward;
				break;
			}
		}

		return amount;
	}

	#endregion

	#region CityFaithNotificationRelated

	/// <summary>
	/// Shared buffer returned by both city queries. The next call clears it, so callers must copy
	/// any results they keep.
	/// </summary>
	private List<City> tempCityList = Memory.New<List<City>>();

	public List<City> GetCititesWhoLikeCommandment(Commandment p_commandment)
	{
		tempCityList.Clear();

		for(int i = 0; i < map.cities.Count; i++)
		{
			var city = map.cities[i];
			// Every city, razed or not, is judged and recorded if new before the razed filter is
			// applied.
			var likedState = city.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(p_commandment);
			var cityLikesIt = likedState == CityFaith.CommandmentLikeState.Liked;
			if(!city.isRazed && cityLikesIt)
			{
				tempCityList.Add(city);
			}
		}

		return tempCityList;
	}

	public List<City> GetCititesWhoDislikeCommandment(Commandment p_commandment)
	{
		tempCityList.Clear();

		for(int i = 0; i < map.cities.Count; i++)
		{
			var city = map.cities[i];
			var likedState = city.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(p_commandment);
			var cityDislikesIt = likedState == CityFaith.CommandmentLikeState.Disliked;
			if(!city.isRazed && cityDislikesIt)
			{
				tempCityList.Add(city);
			}
		}

		return tempCityList;
	}

	/// <summary>
	/// Works only while instance is set, that is, between Awake and OnDestroy.
	/// </summary>
	public static Sprite GetSpriteByFeeling(GlobalFaithFeeling feeling)
	{
		return instance.values.FeelingSprite(feeling);
	}

	#endregion

}
