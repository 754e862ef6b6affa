/*
 * Manages the player's commandments: it assembles a condition, verb and target on the tablet,
 * charges influence to proclaim them, ages them until their life force runs out, and keeps a
 * capped list of dead ones. Tablet input goes through TryAddCondition, TryAddAction and
 * TryAddTarget into currentFoundation, and TryCreateCommandment turns a complete foundation into a
 * Commandment. Game-time callbacks (TimeUpdate, TimeUnitUpdate, AgeUpdate, CycleUpdate) advance
 * each commandment, retire spent ones and lower faith in every city while none are active. City
 * reactions are reported through bulletin messages and events, and the preview panels and slot
 * highlights are rebuilt whenever the foundation or the cities change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Sylatro;
using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Pools;
using Smooth.Slinq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[ProtoContract]
public class CommandmentManager : GameTimeSystem, ITimeUpdate, ITimeUnitUpdate, IAgeUpdate, ICycleUpdate
{
	private const string NotEnoughCurrencyKey = "GOD_CURRENCY_NOTENOUGH";
	
	/// <summary>
	/// The ten verbs that GenerateRandomCommandments draws from; StringToVerb also knows Praise,
	/// War, Alliance and Trade and their negatives, but those are not in this list, so random
	/// generation never picks them.
	/// </summary>
	public static readonly Verb[] verbList =
	{
		Verb.Produce, Verb.NotProduce,
		Verb.Consume, Verb.NotConsume,
		Verb.Destroy, Verb.NotDestroy,
		Verb.Migrate, Verb.NotMigrate,
		Verb.Distribute, Verb.NotDistribute
	};

	/// <summary>
	/// One verb and target pair in the DisabledCommandments list; the condition word plays no part
	/// in blocking.
	/// </summary>
	[Serializable]
	public class CommandmentAction
	{
		public Verb action;
		public Word target;
	}

	public static CommandmentManager instance;
	public delegate void NewCommandmentAdded(Commandment p_commandment);
	public event NewCommandmentAdded OnNewCommandment;
	public static Action<Verb> OnVerbUsed = _ => { };
	private static Action<IEnumerable<City>> emptyCitiesLikedHandler = a => { };
	/// <summary>
	/// Events start with an empty handler so they can be raised without a null check, even when
	/// nothing has subscribed.
	/// </summary>
	public event Action<IEnumerable<City>> OnCitiesLikedCommandment = emptyCitiesLikedHandler;
	private static Action<IEnumerable<City>> emptyCitiesDislikedHandler = a => { };
	public event Action<IEnumerable<City>> OnCitiesDislikedCommandment = emptyCitiesDislikedHandler;

	private static Action<bool> emptyFaithDecreasingHandler = a => { };
	public event Action<bool> OnFaithDecreasingChanged = emptyFaithDecreasingHandler;
	private bool wasFaithDecreasing = false;
	private bool _faithDecreasing = false;
	/// <summary>
	/// Raises OnFaithDecreasingChanged only when the value actually flips. Switching back to false
	/// also resets noCommandmentsTimer, so the next commandment-free stretch has to wait out the
	/// full delay again.
	/// </summary>
	public bool FaithDecreasing
	{
		get { return _faithDecreasing; }
		private set
		{
			if (_faithDecreasing != value)
			{
				OnFaithDecreasingChanged(_faithDecreasing = value);
				if (!value)
				{
					noCommandmentsTimer = 0;
				}
			}
		}
	}

	public Map map;

	/// <summary>
	/// Life force grows with the number of unrazed cities and is capped. For example, with base 10,
	/// 2 per city and a max of 15, three cities give min(10 + 6, 15) = 15.
	/// </summary>
	public int GetCurrentMaxLifeForce
	{
		get
		{
			CommandmentValues val = Values.commandment;
			int baseVal = val.commandmentLifeForceBase;
			int maxVal = val.commandmentLifeForceMax;
			int cityAddVal = val.commandmentLifeForcePerCity;
			int totalUnrazedCities = map.GetUnrazedCityCount();

			return Mathf.Min(baseVal + (totalUnrazedCities * cityAddVal), maxVal);
		}
	}
	
	[ProtoMember(1, AsReference = true)]
	public List<Commandment> commandments;
	[ProtoMember(3, AsReference = true)]
	public List<Commandment> deadCommandments;
	[ProtoMember(2)]
	private float noCommandmentsTimer = 0;
	[ProtoMember(4)]
	private int cyclesWithXCommandmentsActive = 0;
	[ProtoMember(5)]
	public ProtoWrap.HashSet<Verb> verbsUsed = new ProtoWrap.HashSet<Verb>();
	
	[ProtoMember(6)]
	public int condemnCount = 0;
	
	public Button AddCommandmentButton;
	[SerializeField] private string enabledProclaimButtonTooltipKey;
	[SerializeField] private string disabledProclaimButtonTooltipKey;
	[SerializeField] private DoctrineManager doctrineManager;
	[SerializeField] private WordDiscovery wordDiscovery;
	[SerializeField] private GameObject creationHelper;
	[SerializeField] private Text currencyCostText;
	[SerializeField] private TwitchVotes twitchVotes;
	[SerializeField] private CommandmentHistoryTreeUI cmdHistoryTree;
	
	[Space] public Toggle commandmentTabletToggle;

	private LocalizedTooltip proclaimButtonLocalTooltip;

	public CommandmentFoundation currentFoundation;
	public CommandmentFoundation hoverFoundation;

	[SerializeField] TabletGUI tablet;
	[SerializeField] TabletGUI deadTablet;
	[SerializeField] NeedsPreview needsPreview;
	[SerializeField] LikePreview likePreview;
	[SerializeField] Image conditionImage;
	[SerializeField] Image conditionImageBackground;
	[SerializeField] Image actionImage;
	[SerializeField] Image targetImage;
	[SerializeField] Image targetImageBackground;
	[SerializeField] Image conditionHighlight;
	[SerializeField] Image targetHighlight;

	Dictionary<Word, Sprite> wordSpriteDictionary;
	Dictionary<Verb, Sprite> verbSpriteDictionary;

	[Header("Commandment Combinations")]
	public List<CommandmentAction> DisabledCommandments;
	[Tooltip("All commandments that are summed up to be negative (Don't verbs) are forbidden via setting an infinite priority for followers with high faith. " +
	         "There is a problem with that; priorities are flipped sometimes which would result in an infinite positive priority. " +
	         "To combat that, these action target combinations are not \"forbidden\".")]
	public List<ActionTarget> ignoredForbids = new List<ActionTarget>();

	WordSlot[] _wordSlots;
	/// <summary>
	/// Built lazily from the slot images the first time it is read. Index 0 is the condition slot,
	/// 1 the action slot and 2 the target slot, the same order RemoveWord uses.
	/// </summary>
	public WordSlot[] WordSlots
	{
		get
		{
			if (_wordSlots == null)
			{
				_wordSlots = Memory.NewArray<WordSlot>(4);
				_wordSlots[0] = conditionImageBackground.GetComponent<WordSlot>();
				_wordSlots[1] = actionImage.GetComponent<WordSlot>();
				_wordSlots[2] = targetImageBackground.GetComponent<WordSlot>();
			}
			return _wordSlots;
		}
	}

	[NonSerialized]
	public Word inputWord = Word.Unassigned;
	[NonSerialized]
	public Verb inputVerb = Verb.Unassigned;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// InitializeGUI and the two foundations must exist before UpdatePreviews, because that method
	/// reads currentFoundation.
	/// </summary>
	void Start()
	{
		InitializeGUI();

		commandments = Memory.New<List<Commandment>>();
        currentFoundation = Memory.New<CommandmentFoundation>();
        hoverFoundation = Memory.New<CommandmentFoundation>();
        
        proclaimButtonLocalTooltip = AddCommandmentButton.GetComponent<LocalizedTooltip>();
        proclaimButtonLocalTooltip.SetKey(enabledProclaimButtonTooltipKey);
        creationHelper.SetActive(Options.CreationHelper);
        currencyCostText.text = string.Format("-{0}", Values.CommandmentInfluenceCost);
		cmdHistoryTree.Initialize();

		UpdatePreviews();

		Map.current.OnCityCreated += OnCityCreated;
		Map.current.OnCityTraitRevealed += OnCityTraitRevealed;
	}

	void OnDestroy()
	{
		instance = null;
		if(Map.current)
		{
			Map.current.OnCityCreated -= OnCityCreated;
		}
	}

	public static CommandmentManager GetInstance()
	{
		return instance;
	}
	
	[ProtoAfterDeserialization]
	void OnDeserialized()
	{
		if (commandments == null)
		{
			commandments = Memory.New<List<Commandment>>();
		}
		if (deadCommandments == null)
		{
			deadCommandments = Memory.New<List<Commandment>>();
		}
		
		foreach(var cmd in commandments)
		{
			cmd.OnDeserialized(this);
		}
		foreach(var cmd in deadCommandments)
		{
			cmd.OnDeserialized(this);
		}
	}
	
	/// <summary>
	/// Runs every tick. It refreshes the condition slot text while a condition is placed, advances
	/// each live commandment, purges the dead ones already marked for removal, and recomputes
	/// FaithDecreasing from the same delay check that TimeUnitUpdate uses.
	/// </summary>
	public void TimeUpdate()
	{
		if(currentFoundation.condition != Word.Unassigned)
		{
			_wordSlots[0].UpdateText();
		}
		
		foreach(var commandment in commandments)
		{
			commandment.TimeUpdate();
		}

		UpdateRemovalOfDead();

		FaithDecreasing = commandments.Count == 0 && noCommandmentsTimer >= GlobalFaith.instance.values.faithDecreaseWithNoCommandmentsDelay; 
	}

	public void UpdateRemovalOfDead()
	{
		for(int i = 0; i < deadCommandments.Count; ++i)
		{
			if(deadCommandments[i].MarkedForRemoval)
			{
				// The post-decrement makes the loop look at the same index again, because the next
				// element has moved into it.
				deadCommandments.RemoveAt(i--);
			}
		}
	}

	/// <summary>
	/// Commandments whose life force is spent are moved to the dead list by RemoveCommandment,
	/// which also removes them from this list. That is why the index is stepped back after each
	/// removal.
	/// </summary>
	public void TimeUnitUpdate()
	{
		for(int i = 0; i < commandments.Count; ++i)
		{
			Commandment commandment = commandments[i];
			commandment.TimeUnitUpdate();
			if(commandment.IsLifeForceSpent)
			{
				RemoveCommandment(commandment);
				--i;
			}
		}
		
		if (commandments.Count == 0)
		{
			// The timer only grows while the list is empty. Once it reaches the delay, every later
			// time unit without a commandment takes faithDecreaseWithNoCommandments from all
			// cities.
			noCommandmentsTimer++;
			GlobalFaith faith = GlobalFaith.instance;
			if (noCommandmentsTimer >= faith.values.faithDecreaseWithNoCommandmentsDelay)
			{
				faith.AwardFaithToAllCitites(-faith.values.faithDecreaseWithNoCommandments);
			}
		}
		if (commandments.Count < Values.commandment.numCommandmentsForTask)
		{
			cyclesWithXCommandmentsActive = -1;
		}
	}

	public void AgeUpdate()
	{
		foreach(var cmd in commandments)
		{
			cmd.AgeUpdate();
		}
		
		UpdateTablets();
	}

	private void UpdateTablets()
	{
		tablet.UpdateTablet();
		deadTablet.UpdateTablet();
	}

	/// <summary>
	/// Does the same check as IsCommandmentValid on the foundation being built. It turns the
	/// proclaim button on or off only when its state differs from the result, and sets the matching
	/// tooltip key every time.
	/// </summary>
	void NotImplementedCommandmentsCheck()
	{
		bool isCommandmentReady = true;
		//Check for invalid commandment
		for (int i = 0; i < DisabledCommandments.Count; i++)
		{
			if (currentFoundation.action == DisabledCommandments[i].action && currentFoundation.target == DisabledCommandments[i].target)
			{
				isCommandmentReady = false;
				break;
			}
		}

		//Enable Proclaim/Create Button if true
		if (isCommandmentReady && !AddCommandmentButton.interactable)
		{
			AddCommandmentButton.interactable = true;
		}
		//Disable Proclaim/Create Button if false
		else if (!isCommandmentReady && AddCommandmentButton.interactable)
		{
			AddCommandmentButton.interactable = false;
		}

		if (isCommandmentReady)
		{
			proclaimButtonLocalTooltip.SetKey(enabledProclaimButtonTooltipKey);
		}
		else
		{
			proclaimButtonLocalTooltip.SetKey(disabledProclaimButtonTooltipKey);
		}
	}
	
	/// <summary>
	/// Returns false when the foundation's verb and target match any DisabledCommandments entry;
	/// the condition is ignored. The overload below applies the same rule to a loose verb and
	/// target.
	/// </summary>
	public bool IsCommandmentValid(CommandmentFoundation Foundation)
	{
		for (int i = 0; i < DisabledCommandments.Count; i++)
		{
			if (Foundation.action == DisabledCommandments[i].action && Foundation.target == DisabledCommandments[i].target)
			{
				return false;
			}
		}

		return true;
	}

	public bool IsCommandmentValid(Verb Action, Word Target)
	{
		for (int i = 0; i < DisabledCommandments.Count; i++)
		{
			if (Action == DisabledCommandments[i].action && Target == DisabledCommandments[i].target)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// For each commandment, fills currentFoundation with a random discovered condition, a random
	/// verb from verbList and a random discovered target, then goes through the normal
	/// TryCreateCommandment path, so it pays the same influence cost and can be refused for lack of
	/// currency.
	/// </summary>
	public void GenerateRandomCommandments(int amount)
	{
		for(int i = 0; i < amount; i++)
		{
			currentFoundation.condition = wordDiscovery.discoveredWords.ToArray().Random<Word>().value;
			currentFoundation.action = verbList.Random<Verb>().value;

			var bannedWords = ListPool<Word>.Instance.Borrow();
			// The pooled list receives discoveredWords.Count copies of the discovered words, so a
			// distinct word keeps the same share of the random pick as it has in discoveredWords.
			for (int repeats = wordDiscovery.discoveredWords.Count - 1; repeats >= 0 ; --repeats)
			{
				bannedWords.AddRange(wordDiscovery.discoveredWords);
			}

			currentFoundation.target = bannedWords.Random<Word>().value;
			ListPool<Word>.Instance.Release(bannedWords);

			TryCreateCommandment();
		}
	}

	/// <summary>
	/// Registers the words with AssociationList, stores the commandment, fires the new-commandment
	/// notifications and posts the like and dislike bulletins. It then raises an event with the
	/// highest number of live commandments that any single city likes.
	/// </summary>
	void AddCommandment(Commandment commandment)
	{
		AnalyticHelper.Proclaim(commandment);

		// Insert Commandment
		AssociationList.Instance.AddBaseWord(commandment.OriginalFoundation.condition);
		AssociationList.Instance.AddTargetWord(commandment.OriginalFoundation.target);
		AssociationList.Instance.OnVerbUsed(commandment.OriginalFoundation.action);
		
		commandments.Add(commandment);
		tablet.AddNotificationIfInactive();

		if (OnNewCommandment != null)
		{
			OnNewCommandment(commandment);
		}

		EventManager.Invoke<GameEvents.NewCommandmentEvent>(GameEvents.NewCommandmentEvent.Creation(commandment));

		CheckBulletinForCommandmentLiked(commandment);

		// Invoke liked commandment count event
		int mostLikedCommandments = 0;
		// For example, if city A likes two live commandments and city B likes three, the event
		// receives 3. Razed cities are not skipped here.
		foreach(var city in map.cities)
		{
			int likedCount = 0;
			foreach(var cmd in commandments)
			{
				if(city.cProps.faith.GetLikedStateOfCommandment(cmd) == CityFaith.CommandmentLikeState.Liked)
				{
					++likedCount;
				}
			}

			if(likedCount > mostLikedCommandments)
			{
				mostLikedCommandments = likedCount;
			}
		}

		EventManager.Invoke<GameEvents.CityEvent>(GameEvents.CityEvent.CityLikeNumCommandments(mostLikedCommandments));
	}

	/// <summary>
	/// Sorts unrazed cities by how they judge this commandment: better than neutral goes to liked,
	/// worse than neutral goes to disliked, and neutral cities go to neither list.
	/// </summary>
	void CheckBulletinForCommandmentLiked(Commandment commandment)
	{	// this function needs to run after city reactions are computed
		var citiesLiked = ListPool<City>.Instance.Borrow();
		var citiesDisliked = ListPool<City>.Instance.Borrow();
		foreach(var city in map.cities)
		{
			if(city.isRazed)
			{
				continue;
			}
			foreach(var cf in city.cProps.faith.GetCommandmentFaithList())
			{
				if(cf.commandment == commandment)
				{
					if(CityFaith.LikedStateBetterThanNeutral(cf.likedState))
					{
						citiesLiked.Add(city);
					}
					else if(CityFaith.LikedStateWorseThanNeutral(cf.likedState))
					{
						citiesDisliked.Add(city);
					}
					continue;
				}
			}
		}

		// A tie counts as liked-more. In that case the dislike message is posted before the like
		// message; otherwise the like message comes first.
		bool likedMoreCities = citiesLiked.Count >= citiesDisliked.Count;
		if(likedMoreCities)
		{
			if(citiesDisliked.Count > 0)
			{
				AddDislikeBulletinMessage(citiesDisliked, commandment);
			}
			if(citiesLiked.Count > 0)
			{
				AddLikeBulletinMessage(citiesLiked, commandment);
			}
		}
		else
		{
			if(citiesLiked.Count > 0)
			{
				AddLikeBulletinMessage(citiesLiked, commandment);
			}
			if(citiesDisliked.Count > 0)
			{
				AddDislikeBulletinMessage(citiesDisliked, commandment);
			}
		}

		// The neutral message is used only when no unrazed city leaned either way. The singular
		// text is chosen when the map has exactly one city, razed ones included.
		if (citiesLiked.Count == 0 && citiesDisliked.Count == 0)
		{
			AddNeutralBulletinMessage(map.cities.Count == 1, commandment);
		}
		
		// Both lists go back to the pool right after these handlers run, so a subscriber has to
		// copy the cities rather than keep the list.
		OnCitiesLikedCommandment(citiesLiked);
		OnCitiesDislikedCommandment(citiesDisliked);

		ListPool<City>.Instance.Release(citiesLiked);
		ListPool<City>.Instance.Release(citiesDisliked);
	}

	private void AddLikeBulletinMessage(List<City> cities, Commandment commandment)
	{
		var likeMessage = ListPool<KeyString>.Instance.Borrow();

		likeMessage.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_TEXT"));

		var cityCount = cities.Count;
		var 	mapCityCount = map.cities.Count;

		// The comparison uses the full map count, razed cities included, while the list holds only
		// unrazed ones. So with a razed city on the map, the names are written out one by one.
		if (cityCount == mapCityCount)
		{
			likeMessage.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_ALLCITIES"));
		}
		else
		{
			// Names are joined with commas and a localized "and" before the last one. For cities
			// A, B, C the parts are A, ", ", B, AND, C, and then the final ".".
			for (var i = 0; i < cityCount; i++)
			{
				likeMessage.Add(KeyString.Text(cities[i].CityName));

				if (i != cityCount - 1)
				{
					likeMessage.Add(i == cityCount - 2 ? KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_AND") : KeyString.Text(", "));
				}
			}
		}
		
		likeMessage.Add(KeyString.Text("."));
		BulletinBoard.instance.AddMessage(new BulletinMessage
		(
			BulletinMessage.MessageCategory.Commandment,
			KeyString.FromParams(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_TITLE")),
			likeMessage.ToArray(),
			BulletinBoard.instance.cmdLikeSprite,
			BulletinBoard.instance.cmdJudgementSpriteSize,
			() =>
			{
				commandmentTabletToggle.isOn = true;
				tablet.HighlightCommandment(commandment);
			}, GlobalSFXStore.StoreUI.notificationPositive, BulletinMessage.MsgType.NotImportant
		));
		ListPool<KeyString>.Instance.Release(likeMessage);
	}

	private void AddDislikeBulletinMessage(List<City> cities, Commandment commandment)
	{
		var dislikeMessage = ListPool<KeyString>.Instance.Borrow();

		dislikeMessage.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTDISLIKE_TEXT"));

		var cityCount = cities.Count;
		var mapCityCount = map.cities.Count;

		// Builds its text the same way as AddLikeBulletinMessage, including the shared all-cities
		// and "and" keys, but with the dislike title, sprite and negative sound.
		if (cityCount == mapCityCount)
		{
			dislikeMessage.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_ALLCITIES"));
		}
		else
		{
			for (var i = 0; i < cityCount; i++)
			{
				dislikeMessage.Add(KeyString.Text(cities[i].CityName));

				if (i != cityCount - 1)
				{
					dislikeMessage.Add(i == cityCount - 2 ? KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_AND") : KeyString.Text(", "));
				}
			}
		}
		dislikeMessage.Add(KeyString.Text("."));
		var bulletin = new BulletinMessage(BulletinMessage.MessageCategory.Commandment,
		KeyString.FromParams(KeyString.Key("BULLETIN_MSG_COMMANDMENTDISLIKE_TITLE")),
		dislikeMessage.ToArray(),
		BulletinBoard.instance.cmdDislikeSprite,
		BulletinBoard.instance.cmdJudgementSpriteSize,
		() =>
		{
			commandmentTabletToggle.isOn = true;
			tablet.HighlightCommandment(commandment);
		}, GlobalSFXStore.StoreUI.notificationNegative, BulletinMessage.MsgType.NotImportant);
		BulletinBoard.instance.AddMessage(bulletin);
		ListPool<KeyString>.Instance.Release(dislikeMessage);
	}

	private void AddNeutralBulletinMessage(bool singular, Commandment commandment)
	{
		BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Commandment,
		"BULLETIN_MSG_COMMANDMENTNEUTRAL_TITLE",
		singular ? "BULLETIN_MSG_COMMANDMENTNEUTRAL_SINGULAR_TEXT" : "BULLETIN_MSG_COMMANDMENTNEUTRAL_PLURAL_TEXT",
		BulletinBoard.instance.cmdNeutralSprite,
		BulletinBoard.instance.cmdJudgementSpriteSize,
		() =>
		{
			commandmentTabletToggle.isOn = true;
			tablet.HighlightCommandment(commandment);
		}, GlobalSFXStore.StoreUI.notificationNeutral, BulletinMessage.MsgType.NotImportant));
	}

	/// <summary>
	/// Retires a commandment. Each city drops it through RemoveIfOverCap, then it moves from the
	/// live list to the end of the dead list.
	/// </summary>
	void RemoveCommandment(Commandment cmd)
	{
		EventManager.Invoke<GameEvents.CommandmentEvent>(GameEvents.CommandmentEvent.OnCommandmentEvent(GameEvents.CommandmentEvent.CommandmentEvntType.ForgottenCommandment));
		
		foreach (var city in Map.current.cities)
		{
			city.cProps.faith.RemoveIfOverCap(cmd);
		}
		commandments.Remove(cmd);
		deadCommandments.Add(cmd);

		// Check if we should remove something from the dead commandment list
		if(deadCommandments.Count > Values.commandment.deadCommandmentCount)
		{
			for(var i = 0; i < deadCommandments.Count; ++i)
			{
				var dead = deadCommandments[i];
				if(dead.MarkedForRemoval)
				{
					continue;
				}

				dead.MarkForRemoval();
				break;
			}
		}

		UpdateTablets();
	}
	
	public void AttemptCreateRandomInterpretationForCommandment(Commandment cmd)
	{
		cmd.ForceInterpretCooldown();
	}

	/// <summary>
	/// Matches the exact, case-sensitive verb name and returns None for anything else, including an
	/// empty string.
	/// </summary>
	public static Option<Verb> StringToVerb(string str)
	{
		switch(str)
		{
		case "Produce":
			return Option.Some(Verb.Produce);
		case "NotProduce":
			return Option.Some(Verb.NotProduce);
		case "Consume":
			return Option.Some(Verb.Consume);
		case "NotConsume":
			return Option.Some(Verb.NotConsume);
		case "Migrate":
			return Option.Some(Verb.Migrate);
		case "NotMigrate":
			return Option.Some(Verb.NotMigrate);
		case "Destroy":
			return Option.Some(Verb.Destroy);
		case "NotDestroy":
			return Option.Some(Verb.NotDestroy);
		case "Distribute":
			return Option.Some(Verb.Distribute);
		case "NotDistribute":
			return Option.Some(Verb.NotDistribute);
		case "Praise":
			return Option.Some(Verb.Praise);
		case "NotPraise":
			return Option.Some(Verb.NotPraise);
		case "War":
			return Option.Some(Verb.War);
		case "NotWar":
			return Option.Some(Verb.NotWar);
		case "Alliance":
			return Option.Some(Verb.Alliance);
		case "NotAlliance":
			return Option.Some(Verb.NotAlliance);
		case "Trade":
			return Option.Some(Verb.Trade);
		case "NotTrade":
			return Option.Some(Verb.NotTrade);

		default:
			return Option<Verb>.None;
		}
	}

	public void CycleUpdate()
	{
		++cyclesWithXCommandmentsActive;
		EventManager.Invoke<GameEvents.CommandmentEvent>(GameEvents.CommandmentEvent.OnCommandmentEvent(GameEvents.CommandmentEvent.CommandmentEvntType.ActiveCommandmentsForCycles, cyclesWithXCommandmentsActive));
	}

	/// <summary>
	/// Checks every valid, non-negative verb of the enum against verbsUsed. It returns true when
	/// there are no such verbs to check. HasAllNegativeVerbsBeenUsed mirrors this for negative
	/// verbs.
	/// </summary>
	public bool HasAllPositiveVerbsBeenUsed()
	{
		foreach (Verb value in Enum<Verb>.Values)
		{
			if (!value.IsValid() || value.VerbIsNegative())
			{
				continue;
			}

			if (!verbsUsed.Contains(value))
			{
				return false;
			}
		}

		return true;
	}

	public bool HasAllNegativeVerbsBeenUsed()
	{
		foreach (Verb value in Enum<Verb>.Values)
		{
			if (!value.IsValid() || value.VerbIsPositive())
			{
				continue;
			}

			if (!verbsUsed.Contains(value))
			{
				return false;
			}
		}

		return true;
	}

	void InitializeGUI()
	{
		inputWord = Word.Unassigned;
		inputVerb = Verb.Unassigned;

		// Dictionary.Add throws if the configured sprite lists repeat a word or a verb, so each
		// one may appear only once.
		wordSpriteDictionary = Memory.New<Dictionary<Word, Sprite>>();
		Values.commandment.wordSprites.ForEach( pair =>
		{
			wordSpriteDictionary.Add(pair.word, pair.sprite);
		});

		verbSpriteDictionary = Memory.New<Dictionary<Verb, Sprite>>();
		Values.commandment.verbSprites.ForEach( pair =>
		{
			verbSpriteDictionary.Add(pair.verb, pair.sprite);
		});

		// A city event marked as razed makes both slot highlights recount the followers they
		// depend on.
		EventManager.Subscribe<GameEvents.CityEvent>(e =>
        {
            if (e.IsRazed)
            {
                UpdateConditionHighlight();
                UpdateTargetHighlight();
            }
        }).AddTo(this);
	}

	/// <summary>
	/// Needs enough influence and all three slots filled. Lacking influence opens the influence
	/// panel, shows a notification with the cost and sets a tutorial flag. Any refusal, including
	/// an incomplete foundation, plays the error sound.
	/// </summary>
	public void TryCreateCommandment()
	{
		bool isEnough = GodCurrency.instance.HasCurrency(Values.CommandmentInfluenceCost);
		bool isFoundationSet = currentFoundation.condition != Word.Unassigned && currentFoundation.action != Verb.Unassigned && currentFoundation.target != Word.Unassigned;

		bool create = isEnough && isFoundationSet;

		if (!isEnough)
		{
			InformationPanel.instance.Open("Influence", false);
			GodCurrencyNotification.Notify(LocalizationUtility.GetTextValue(NotEnoughCurrencyKey) + Values.CommandmentInfluenceCost + ".", true, this.GetHashCode(), GodCurrencyNotification.Parent.WordTablet);
			TutorialFlags.Set(TutorialFlags.Flag.CantAffordCommandment);
		}
		
		if (create)
		{
			InformationPanel.instance.Open("Influence", false);
			GodCurrency.instance.SpendCurrency(Values.CommandmentInfluenceCost, true);
			// The new commandment copies the three words from the foundation, so clearing the
			// slots below does not change it.
			Commandment cmd = new Commandment(currentFoundation.condition, currentFoundation.action,currentFoundation.target, this);

			doctrineManager.SetNeedsFocusOfCommandmentFoundation(cmd.CurrentFoundation);
			Statistics.GetInstance().CalculateNeedPoints(cmd.CurrentFoundation.needsFocus);
			
			// Check for new tasks
			TaskData.Instance.FirstCommandmentOfType(cmd);

			// Update city reactions for Twitch Votes
			if (TwitchAPI.GetInstance().API.IsInitialized && twitchVotes != null && twitchVotes.TotalJoinedViewerCount > 0)
			{
				twitchVotes.AddNewCommandment(cmd);
				AddCommandment(cmd);
				// Reactions will be displayed when the voting has finished
			}
			else
			{
				AddCommandment(cmd);
				ShowCityReactionsOfCommandmentAndUpdateTablet(cmd);
			}
			
			// Add verb to used flags
			verbsUsed.Add(currentFoundation.action);
			OnVerbUsed.SafeInvoke(currentFoundation.action);

			RemoveWord(WordSlot.Type.Condition);
			RemoveWord(WordSlot.Type.Action);
			RemoveWord(WordSlot.Type.Target);

			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletProclaim, 1.0f);

			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCommandment(HistoryEvents.EventType.CommandmentProclaimed, cmd));
			
			// With instant reactions turned on, every follower's orders are cancelled and a fresh
			// decide order is queued, passing whether the follower is away from its home hut tile.
			if (GlobalGameStatsManager.instance.instantCommandmentReaction)
			{
				foreach (Follower f in Map.current.followers)
				{
					f.agent.CancelAllOrders();
					OrderBuilder.AddDecideOrderToFollowerAgent(f, f.centerTile != f.homeHut.centerTile);
				}
			}
			
			TutorialFlags.Set(TutorialFlags.Flag.HasProclaimed);
			
			TutorialFlags.Clear(TutorialFlags.Flag.ConditionChosen);
			TutorialFlags.Clear(TutorialFlags.Flag.ActionChosen);
			TutorialFlags.Clear(TutorialFlags.Flag.TargetChosen);

			UpdatePreviews();
			UpdateConditionHighlight();
			UpdateTargetHighlight();
		}
		else
		{
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletError, 1.0f);
		}
	}

	void SetWordSlotBackgroundImage(Image image, bool empty)
	{
		image.sprite = empty ? Values.commandment.wordEmptySprite : Values.commandment.wordBackgroundSprite;
    }

	/// <summary>
	/// Only sets the sprite when the slot is emptied; when filled, TryAddAction sets the verb
	/// sprite right after this call.
	/// </summary>
	void SetVerbSlotBackgroundImage(Image image, bool empty)
	{
		if(empty)
			image.sprite = Values.commandment.verbEmptySprite;
	}

	/// <summary>
	/// Refreshes the tablets first, then lets every existing, unrazed city that has followers judge
	/// the commandment and show a faith reaction.
	/// </summary>
	public void ShowCityReactionsOfCommandmentAndUpdateTablet(Commandment p_commandment)
	{
		UpdateTablets();

		var cities = Map.current.cities;
		for(var i = 0; i < cities.Count; ++i)
		{
			var city = cities[i];
			if(city && !city.isRazed && city.followers.Count > 0)
			{
				city.cityReactions.CreateFaithReaction(
					city.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(p_commandment),
					city.cProps.faith.CityIsUnaffectedByCommandment(p_commandment));
			}
		}
	}

	/// <summary>
	/// Clears one slot and its image and tutorial flag. It then re-runs the disabled-combination
	/// check, plays the removal sound and rebuilds the previews, so callers do not need to do it.
	/// </summary>
	public void RemoveWord(WordSlot.Type type)
	{
		switch (type)
		{
			case WordSlot.Type.Condition:
				currentFoundation.condition = Word.Unassigned;
				conditionImage.sprite = null;
				conditionImage.enabled = false;

				SetWordSlotBackgroundImage(conditionImageBackground, true);
				TutorialFlags.Clear(TutorialFlags.Flag.ConditionChosen);
				WordSlots[0].UpdateText(true);
				UpdateConditionHighlight();
				break;
			case WordSlot.Type.Action:
				currentFoundation.action = Verb.Unassigned;
				SetVerbSlotBackgroundImage(actionImage, true);
				TutorialFlags.Clear(TutorialFlags.Flag.ActionChosen);
				WordSlots[1].UpdateText();
				break;
			case WordSlot.Type.Target:
				currentFoundation.target = Word.Unassigned;
				targetImage.sprite = null;
				targetImage.enabled = false;

				SetWordSlotBackgroundImage(targetImageBackground, true);
				TutorialFlags.Clear(TutorialFlags.Flag.TargetChosen);
				WordSlots[2].UpdateText();
				UpdateTargetHighlight();
				break;
		}

		NotImplementedCommandmentsCheck();
		SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletRemoveWord, 1.0f);
		UpdatePreviews();
	}

	/// <summary>
	/// A condition can only be placed into an empty slot; a filled slot plays the error sound and
	/// returns false without replacing it. TryAddTarget follows the same rule for the target slot.
	/// </summary>
	public bool TryAddCondition(string inputString)
	{
		Translate(inputString);

		if (currentFoundation.condition == Word.Unassigned)
		{
			currentFoundation.condition = inputWord;
			SetWordSlotBackgroundImage(conditionImageBackground, false);
			conditionImage.sprite = GetWordSprite(inputWord);
			conditionImage.enabled = true;
			NotImplementedCommandmentsCheck();

			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletPlaceSubstantive, 1.0f);

			TutorialFlags.Set(TutorialFlags.Flag.ConditionChosen);

			UpdatePreviews();
			UpdateConditionHighlight();
			return true;
		}
		else
		{
			NotImplementedCommandmentsCheck();
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.error, 1.0f);
			UpdatePreviews();
			return false;
		}
	}

	/// <summary>
	/// Unlike the noun slots, the action slot is always replaced. An existing verb is first cleared
	/// through RemoveWord, which also plays the removal sound before the place sound below.
	/// </summary>
	public bool TryAddAction(string inputString)
	{
		Translate(inputString);

		if (currentFoundation.action != Verb.Unassigned)
		{
			RemoveWord(WordSlot.Type.Action);
		}

		currentFoundation.action = inputVerb;
		SetVerbSlotBackgroundImage(actionImage, false);
		actionImage.sprite = GetVerbSprite(inputVerb);
        NotImplementedCommandmentsCheck();
		
		SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletPlaceVerb, 1.0f);

		TutorialFlags.Set(TutorialFlags.Flag.ActionChosen);
		
		UpdatePreviews();
	    UpdateTargetHighlight();
		return true;
	}

	public bool TryAddTarget(string inputString)
	{
		Translate(inputString);

		if (currentFoundation.target  == Word.Unassigned)
		{
			currentFoundation.target = inputWord;
			SetWordSlotBackgroundImage(targetImageBackground, false);
			targetImage.sprite = GetWordSprite(inputWord);
			targetImage.enabled = true;
			NotImplementedCommandmentsCheck();
			
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletPlaceSubstantive, 1.0f);

			TutorialFlags.Set(TutorialFlags.Flag.TargetChosen);

			UpdatePreviews();
			UpdateTargetHighlight();

			return true;
		}
		else
		{
			NotImplementedCommandmentsCheck();
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.error, 1.0f);
			UpdatePreviews();

			return false;
		}
	}

	/// <summary>
	/// The previews need only a valid verb and target, not a condition. Without them, both preview
	/// panels are hidden.
	/// </summary>
	void UpdatePreviews()
	{
		bool valid = Commandment.VerbIsValid(currentFoundation.action) && WordHelper.WordIsValid(currentFoundation.target);

		if(valid)
		{
			doctrineManager.SetNeedsFocusOfCommandmentFoundation(currentFoundation);
			needsPreview.Set(currentFoundation.needsFocus);
			likePreview.UpdateCities(currentFoundation);
		}
		else
		{
			needsPreview.Hide();
			likePreview.Hide();
		}
	}

	/// <summary>
	/// Parses the same string both as a Word and as a Verb. The form that does not parse becomes
	/// Unassigned, so each TryAdd method reads whichever field fits its slot.
	/// </summary>
	public void Translate(string inputString)
	{
		inputWord = TranslateToWord(inputString);
		inputVerb = inputString.ReadEnum<Verb>().Otherwise(Verb.Unassigned);
	}

	public static Word TranslateToWord(string str)
	{
		return str.ReadEnum<Word>().Otherwise(Word.Unassigned);
	}

	public bool IsWordTypeAssigned(WordSlot.Type type)
	{
		switch (type)
		{
			case WordSlot.Type.Condition:
				return currentFoundation.condition != Word.Unassigned;
			case WordSlot.Type.Action:
				return currentFoundation.action != Verb.Unassigned;
			case WordSlot.Type.Target:
				return currentFoundation.target != Word.Unassigned;
			default:
				Debug.LogError("CommandmentManager.IsWordTypeAssigned: Invalid type entered");
				return false;
		}
	}

	public TabletGUI GetTabletGUI()
	{
		return tablet;
	}

	public Sprite GetWordSprite(Word word)
	{
		if(wordSpriteDictionary.ContainsKey(word))
			return wordSpriteDictionary[word];

		Debug.LogErrorFormat("Word Sprite Dictionary contains no sprite for word {0}", word);
		return null;
	}

	public Sprite GetVerbSprite(Verb verb)
	{
		if (verbSpriteDictionary.ContainsKey(verb))
			return verbSpriteDictionary[verb];

		Debug.LogErrorFormat("Verb Sprite Dictionary contains no sprite for verb {0}", verb);
		return null;
	}

	private void OnCityCreated(City city)
	{
		UpdatePreviews();
	}

	private void OnCityTraitRevealed(City city, CityTrait trait)
	{
		UpdatePreviews();
	}

	/// <summary>
	/// The condition highlight is shown when at least one follower on the map is applicable to the
	/// placed condition.
	/// </summary>
	private void UpdateConditionHighlight()
	{
		if(currentFoundation.condition == Word.Unassigned)
		{
			conditionHighlight.gameObject.SetActive(false);
			return;
		}

		int applicableFollowers = 0;
		for (int i = 0 ; i < map.followers.Count ; i++)
		{
			Follower f = map.followers[i];
			if (f.IsApplicable(currentFoundation.condition))
			{
				applicableFollowers++;
			}
		}

		if (applicableFollowers > 0)
		{
			conditionHighlight.gameObject.SetActive(true);
		}
		else
		{
			conditionHighlight.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A follower counts if it matches the placed target under either the placed verb or the
	/// hovered verb, so hovering a verb can light the target slot before the verb is placed.
	/// </summary>
	private void UpdateTargetHighlight()
	{
		if(currentFoundation.target == Word.Unassigned)
		{
			targetHighlight.gameObject.SetActive(false);
			return;
		}
		
		int personApplicableByWordsFollowers = 0;
		for (int i = 0 ; i < map.followers.Count ; i++)
		{
			Follower f = map.followers[i];
			if (CommandmentFoundation.FollowerIsTarget(currentFoundation.action, currentFoundation.target, f)
			    || CommandmentFoundation.FollowerIsTarget(hoverFoundation.action, currentFoundation.target, f))
			{
				personApplicableByWordsFollowers++;
			}
		}

		if (personApplicableByWordsFollowers > 0)
		{
			targetHighlight.gameObject.SetActive(true);
		}
		else
		{
			targetHighlight.gameObject.SetActive(false);
		}
	}
}
