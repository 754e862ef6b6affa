/*
 * Builds the entries of a history log. Each event keeps its title and text as lists of KeyString
 * pieces, which are localization keys or literal text such as city names, and flattens them into
 * the title and text strings. A subclass constructor chains to the type-taking base constructor
 * and calls InitializeMessage to pick a wording variation, stamp the calendar cycle and period and
 * start empty lists. It then appends pieces for its event type and variation and calls
 * FinalizeMessage. Because the pieces are stored, a language change can rebuild the strings.
 */
using ProtoBuf;
using SmartLocalization;
using System.Collections.Generic;

namespace HistoryEvents{
	/// <summary>
	/// Tags 30 to 38 identify each subclass in saved data, so they must stay unique and unchanged,
	/// and a new subclass needs a tag of its own.
	/// </summary>
	[System.Serializable]
	[ProtoContract( AsReferenceDefault = true )]
	[ProtoInclude( 30, typeof( HistoryEventCity ) )]
	[ProtoInclude( 31, typeof( HistoryEventTwoCities ) )]
	[ProtoInclude( 32, typeof( HistoryEventInt ) )]
	[ProtoInclude( 33, typeof( HistoryEventFaith ) )]
	[ProtoInclude( 34, typeof( HistoryEventCommandment ) )]
	[ProtoInclude( 35, typeof( HistoryEventCommandmentConverted ) )]
	[ProtoInclude( 36, typeof( HistoryEventAssociation ) )]
	[ProtoInclude( 37, typeof( HistoryEventWar ) )]
	[ProtoInclude( 38, typeof( HistoryEventCityRenamed ) )]
	public class HistoryEvent
	{
		#region Properties
		[ProtoMember( 1 )]
		public EventType type;
		[ProtoMember( 3 )]
		public string title;
		[ProtoMember( 4 )]
		public string text;
		[ProtoMember( 5 )]
		public List<KeyString> titleStrings;
		[ProtoMember( 6 )]
		public List<KeyString> textStrings;

		[ProtoMember( 7 )]
		public string additionalTextKey;

		/// <summary>
		/// cycle and period are copied from the calendar in InitializeMessage and are what ToString
		/// reports.
		/// </summary>
		[ProtoMember( 8 )]
		public int cycle;
		[ProtoMember( 9 )]
		public int period;
		#endregion
		/// <summary>
		/// For ProtoContract purposes
		/// </summary>
		public HistoryEvent()
		{
			// Deserialization goes through this constructor, so the lists exist even when the
			// saved data holds no pieces. This path neither stamps the calendar nor subscribes to
			// language changes.
			titleStrings = Memory.New<List<KeyString>>();
			textStrings = Memory.New<List<KeyString>>();
		}
		/// <summary>
		/// Subscribes to language changes first, so every event built through a subclass
		/// constructor is subscribed and needs OnDestroy to detach. Only the six event types listed
		/// build their message here. For any other type this constructor leaves titleStrings and
		/// textStrings unset, so the subclass must call InitializeMessage before adding pieces.
		/// </summary>
		public HistoryEvent( EventType type )
		{
			LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
			this.type = type;
			switch( type )
			{
				case EventType.NewIsland:
				case EventType.RainSeasonStarted:
				case EventType.RainSeasonEnded:
				case EventType.DrySeasonStarted:
				case EventType.DrySeasonEnded:
				case EventType.GameStart:
					InitializeMessage();
					titleStrings.Add( KeyString.Key( HistoryManager.GetKeyTitle( type ) ) );
					textStrings.Add( KeyString.Key( HistoryManager.GetKeyText( type, randomVariation ) ) );
					FinalizeMessage();
					break;
			}
		}
		/// <summary>
		/// Set by InitializeMessage. Where the subclasses switch on it they handle only 1, 2 and 3,
		/// and any other value adds no text piece in that switch.
		/// </summary>
		protected int randomVariation;
		/// <summary>
		/// Must run before any piece is added, and calling it again discards earlier pieces because
		/// both lists are replaced. The subclass constructors call GetKeyText several times with
		/// identical arguments within one message, so HistoryManager's temporary text-part index is
		/// reset here once per message before those calls.
		/// </summary>
		protected void InitializeMessage()
		{
			HistoryManager.ResetTemporaryTextPartIndex();
			randomVariation = HistoryManager.GetRandomVariationNumber( 3 );
			var calendar = CalendarProgressionSystem.instance;
			cycle = calendar.CurrentCycle;
			period = calendar.CurrentPeriod;
			titleStrings = Memory.New<List<KeyString>>();
			textStrings = Memory.New<List<KeyString>>();
		}
		protected void FinalizeMessage()
		{
			BuildTitleAndText();
		}
		/// <summary>
		/// Joins the stored pieces through KeyString.ToString, which resolves keys at call time.
		/// OnChangeLanguage reruns this to refresh title and text.
		/// </summary>
		private void BuildTitleAndText()
		{
			title = KeyString.ToString( titleStrings );
			text = KeyString.ToString( textStrings );
		}

		/// <summary>
		/// Example: "The city fell" becomes "The city fell.", while null, empty and text already
		/// ending in a period come back unchanged.
		/// </summary>
		private string CorrectText( string text )
		{
			if( !string.IsNullOrEmpty( text ) && text[ text.Length - 1 ] != '.' )
			{
				text += '.';
			}
			return text;
		}

		/// <summary>
		/// The name is added as literal text, so it is shown as written and never looked up as a
		/// key. Title selects the title list instead of the text list. The piece lands at the
		/// current end of the list, which is how the constructors place a name between key parts.
		/// </summary>
		public void AddCityName( City city, bool Title )
		{
			if( Title )
			{
				titleStrings.Add( KeyString.Text( city.CityName ) );
			}
			else
			{
				textStrings.Add( KeyString.Text( city.CityName ) );
			}
		}
		/// <summary>
		/// HistoryEvent is a plain class, so nothing calls this automatically, and whoever drops an
		/// event must call it. Until then the manager's delegate keeps a reference to the event.
		/// The HasInstance check skips the detach when no manager exists.
		/// </summary>
		public void OnDestroy()
		{
			if( LanguageManager.HasInstance )
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		/// <summary>
		/// Rebuilding from the stored pieces makes the keys resolve in the new language, while
		/// literal pieces such as city names stay unchanged.
		/// </summary>
		private void OnChangeLanguage( LanguageManager p_manager )
		{
			BuildTitleAndText();
		}
		/// <summary>
		/// Gives debug text such as "Event War. cycle 2, period 1".
		/// </summary>
		public override string ToString()
		{
			return "Event " + type.ToString() + ". cycle " + cycle.ToString() + ", period " + period.ToString();
		}
	}
	/// <summary>
	/// Message for an event about one city: CityBuilt, CityRebuilt or CityRazed. The variation
	/// decides whether the city name comes before, between or after the text keys. For any other
	/// type the title and text stay empty.
	/// </summary>
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventCity : HistoryEvent
	{
		#region Constructors
		public HistoryEventCity() : base()
		{ }
		public HistoryEventCity( EventType type, City city ) : base( type )
		{
			InitializeMessage();
			switch( type )
			{
				case EventType.CityBuilt:
					titleStrings.Add( KeyString.Key( HistoryManager.GetKeyTitle( type ) ) );
					switch( randomVariation )
					{
						case 1:
							AddCityName( city, false );
							textStrings.Add( KeyString.Key( HistoryManager.GetKeyText( type, randomVariation ) ) );
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( city, false );
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( city, false );
							break;
					}
					break;
				case EventType.CityRebuilt:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( city, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( city, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							AddCityName( city, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
				case EventType.CityRazed:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							AddCityName( city, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( city, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							AddCityName( city, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventCityRenamed : HistoryEvent
	{
		#region Constructors
		public HistoryEventCityRenamed() : base()
		{ }
		/// <summary>
		/// Ignores the variation and reads old name, key, new name. With old name A and new name B
		/// the text is A, a space, the localized key, a space and B. The separating spaces come
		/// from the literal pieces.
		/// </summary>
		public HistoryEventCityRenamed( string oldName, string newName ) : base( EventType.CityRenamed )
		{
			InitializeMessage();
			titleStrings.Add( KeyString.Key( HistoryManager.GetKeyTitle( EventType.CityRenamed ).TrimSpaces() ) );
			textStrings.Add( KeyString.Text( oldName + " " ) );
			textStrings.Add( KeyString.Key( HistoryManager.GetKeyText( EventType.CityRenamed ).TrimSpaces() ) );
			textStrings.Add( KeyString.Text( " " + newName ) );
			FinalizeMessage();
		}
		#endregion
	}
	/// <summary>
	/// Message for AllianceFormed, TradeEstablished or TradeEnded. In each variation cityOne is
	/// named before cityTwo, and the variation only moves the key parts around them.
	/// </summary>
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventTwoCities : HistoryEvent
	{
		#region Constructors
		public HistoryEventTwoCities() : base()
		{ }
		public HistoryEventTwoCities( EventType type, City cityOne, City cityTwo ) : base( type )
		{
			InitializeMessage();
			switch( type )
			{
				case EventType.AllianceFormed:
					titleStrings.Add( KeyString.Key( HistoryManager.GetKeyTitle( type ) ) );
					switch( randomVariation )
					{
						case 1:
							textStrings.Add( KeyString.Key( HistoryManager.GetKeyText( type, randomVariation ) ) );
							AddCityName( cityOne, false );
							textStrings.Add( KeyString.Key( HistoryManager.GetKeyText( type, randomVariation ) ) );
							AddCityName( cityTwo, false );
							textStrings.Add( KeyString.Key( HistoryManager.GetKeyText( type, randomVariation ) ) );
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
				case EventType.TradeEstablished:
					titleStrings.Add( KeyString.Key( HistoryManager.GetKeyTitle( type ) ) );
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							break;
					}
					break;
				case EventType.TradeEnded:
					titleStrings.Add( KeyString.Key( HistoryManager.GetKeyTitle( type ) ) );
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							AddCityName( cityOne, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( cityTwo, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventInt : HistoryEvent
	{
		#region Properties
		/// <summary>
		/// Tag 1 does not clash with the base class's tag 1, because protobuf-net writes subclass
		/// members inside their own ProtoInclude sub-message. The same holds for the tags in the
		/// other subclasses.
		/// </summary>
		[ProtoMember( 1 )]
		public int number;
		#endregion

		#region Constructors
		public HistoryEventInt() : base()
		{ }
		/// <summary>
		/// number is cast to the enum that type implies, and that member's upper-cased name becomes
		/// part of a key. Example: for FollowerDeath, a member named Fall makes the text key the
		/// variation's key plus "_FALL". DoctrineDominance prefixes "GENERAL_DOCTRINE_" and
		/// WordDiscovered prefixes "WORDTABLET_WORD_TOOLTIP_". Renaming an enum member therefore
		/// changes the localization key it needs.
		/// </summary>
		public HistoryEventInt( EventType type, int number ) : base( type )
		{
			this.number = number;
			InitializeMessage();
			switch( type )
			{
				case EventType.FollowerActivity:
					HistoryFollowerAction action = ( HistoryFollowerAction ) number;
					string actionName = action.ToString().ToUpper();
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + "_" + actionName));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + "_" + actionName));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + "_" + actionName));
							break;
					}
					break;
				case EventType.FollowerDeath:
					CauseOfDeath cause = ( CauseOfDeath ) number;
					string causeName = cause.ToString().ToUpper();
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + "_" + causeName));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + "_" + causeName));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + "_" + causeName));
							break;
					}
					break;
				case EventType.DoctrineDominance:
					DoctrineType doctrine = ( DoctrineType ) number;
					string doctrineName = "GENERAL_DOCTRINE_" + doctrine.ToString().ToUpper();
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(doctrineName));
							break;
						case 2:
							textStrings.Add(KeyString.Key(doctrineName));
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(doctrineName));
							break;
					}
					break;
				case EventType.WordDiscovered:
					Word word = ( Word ) number;
					string wordName = word.ToString().ToUpper();
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key("WORDTABLET_WORD_TOOLTIP_" + wordName + ""));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key("WORDTABLET_WORD_TOOLTIP_" + wordName + ""));
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key("WORDTABLET_WORD_TOOLTIP_" + wordName + ""));
							break;
					}
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventCommandment : HistoryEvent
	{
		#region Properties
		[ProtoMember( 1 )]
		public CommandmentFoundation cmd;
		#endregion
		#region Constructors
		public HistoryEventCommandment() : base()
		{ }
		public HistoryEventCommandment( EventType type, Commandment cmd ) : base( type )
		{
			// Stores the commandment's current foundation, while the city liking below is judged
			// against its original foundation.
			this.cmd = cmd.CurrentFoundation;
			InitializeMessage();
			switch( type )
			{
				case EventType.CommandmentProclaimed:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					// Counts unrazed cities whose traits mark the original foundation as Liked.
					// Razed cities and any other like state are not counted.
					int citiesLiked = 0;
					foreach( City city in Map.current.cities )
					{
						if( city.isRazed )
						{ continue; }
						CityFaith.CommandmentLikeState state = city.cProps.cityTraits.JudgeCommandmentFoundation( cmd.OriginalFoundation );
						if( state == CityFaith.CommandmentLikeState.Liked )
						{
							citiesLiked++;
						}
					}
					// Example for variation 1: with 3 unrazed cities it appends CITY_PLURAL. With
					// one city it appends CITY_PLURAL when that city doesn't like the commandment
					// and CITY_SINGULAR when it does. With no unrazed city isThereOnly1CityInTotal
					// is false, so CITY_PLURAL is used.
					bool allDislike = citiesLiked == 0;
					int citiesInTotal = Map.current.GetUnrazedCityCount();
					bool isThereOnly1CityInTotal = citiesInTotal == 1;
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(citiesLiked.ToString()));
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(Map.current.GetUnrazedCityCount().ToString()));

							if( !isThereOnly1CityInTotal )
							{
								textStrings.Add(KeyString.Key("CITY_PLURAL"));
							}

							if( allDislike && isThereOnly1CityInTotal )
							{
								textStrings.Add(KeyString.Key("CITY_PLURAL"));
							}
							if( isThereOnly1CityInTotal && !allDislike )
							{
								textStrings.Add(KeyString.Key("CITY_SINGULAR"));
							}
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						// Variations 2 and 3 give only the liking count. A count of 2 or more adds
						// the count and CITY_PLURAL, exactly 1 adds "1" and CITY_SINGULAR, and 0
						// adds the all-dislike key instead. The three cases are exclusive, so
						// exactly one phrase is added.
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							if( citiesLiked > 1 )
							{
								textStrings.Add(KeyString.Text(citiesLiked.ToString()));
								textStrings.Add(KeyString.Key("CITY_PLURAL"));
							}
							if( citiesLiked == 1 )
							{
								textStrings.Add(KeyString.Text(citiesLiked.ToString()));
								textStrings.Add(KeyString.Key("CITY_SINGULAR"));
							}
							if( allDislike )
							{
								textStrings.Add(KeyString.Key("HISTORY_EVENT_COMMANDMENTPROCLAIMED_ALL_DISLIKE"));
							}
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							if( citiesLiked > 1 )
							{
								textStrings.Add(KeyString.Text(citiesLiked.ToString()));
								textStrings.Add(KeyString.Key("CITY_PLURAL"));
							}
							if( citiesLiked == 1 )
							{
								textStrings.Add(KeyString.Text(citiesLiked.ToString()));
								textStrings.Add(KeyString.Key("CITY_SINGULAR"));
							}
							if( allDislike )
							{
								textStrings.Add(KeyString.Key("HISTORY_EVENT_COMMANDMENTPROCLAIMED_ALL_DISLIKE"));
							}
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
				// For variations 1 to 3 this is a title key and a single text key.
				case EventType.CommandmentForgotten:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventFaith : HistoryEvent
	{
		#region Properties
		[ProtoMember( 1 )]
		public int faithlessCount;
		[ProtoMember( 2 )]
		public int undecidedCount;
		[ProtoMember( 3 )]
		public int faithfulCount;
		#endregion
		#region Constructors
		public HistoryEventFaith() : base()
		{ }
		/// <summary>
		/// The three counts are stored on the event, but the text is one formatted key whose only
		/// argument is the cycle. That cycle is stamped by InitializeMessage, which is why
		/// InitializeMessage runs before the switch. The variation is not used.
		/// </summary>
		public HistoryEventFaith( EventType type, int faithlessCount, int undecidedCount, int faithfulCount ) : base( type )
		{
			this.faithlessCount = faithlessCount;
			this.undecidedCount = undecidedCount;
			this.faithfulCount = faithfulCount;
			InitializeMessage();
			switch( type )
			{
				case EventType.NewCycleFaith:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					textStrings.Add(KeyString.KeyFormat("HISTORY_EVENT_NEWCYCLEFAITH_TEXT", cycle.ToString()));
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventAssociation : HistoryEvent
	{
		[ProtoMember( 1 )]
		public CommandmentFoundation fromCmdFoundation;
		[ProtoMember( 2 )]
		public CommandmentFoundation toCmdFoundation;
		#region Constructors
		public HistoryEventAssociation() : base()
		{ }
		/// <summary>
		/// Keeps both foundations as fields, and for AssociationManifested the message is only a
		/// title key and one text key.
		/// </summary>
		public HistoryEventAssociation( EventType type, CommandmentFoundation fromCmdFoundation, CommandmentFoundation toCmdFoundation ) : base( type )
		{
			this.fromCmdFoundation = fromCmdFoundation;
			this.toCmdFoundation = toCmdFoundation;
			InitializeMessage();
			switch( type )
			{
				case EventType.AssociationManifested:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventWar : HistoryEvent
	{
		#region Constructors
		public HistoryEventWar() : base()
		{ }
		public HistoryEventWar( War.Instance warInstance ) : base( EventType.War )
		{
			InitializeMessage();
			// The losing city is the defender when the attacker won, and the attacker otherwise.
			City looser = warInstance.attackerWin ? warInstance.defendCity : warInstance.attackCity;
			ReasonForWar reason = warInstance.warReason;
			string reasonName = reason.ToString().ToUpper();
			// Range(1, 4) on ints excludes 4, so Hate reasons get a suffix from 1 to 3, giving for
			// example HISTORY_EVENT_WAR_REASON_HATE2.
			if( reason == ReasonForWar.Hate )
			{
				reasonName += UnityEngine.Random.Range( 1, 4 );
			}
			titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
			// Each variation names the attacker, then the defender, then the reason key, a literal
			// ". " and the loser.
			switch( randomVariation )
			{
				case 1:
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName( warInstance.attackCity, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName( warInstance.defendCity, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					textStrings.Add(KeyString.Key("HISTORY_EVENT_WAR_REASON_" + reasonName));
					textStrings.Add(KeyString.Text(". "));
					AddCityName( looser, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
				case 2:
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName( warInstance.attackCity, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName( warInstance.defendCity, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					textStrings.Add(KeyString.Key("HISTORY_EVENT_WAR_REASON_" + reasonName));
					textStrings.Add(KeyString.Text(". "));
					AddCityName( looser, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
				case 3:
					AddCityName( warInstance.attackCity, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName( warInstance.defendCity, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					textStrings.Add(KeyString.Key("HISTORY_EVENT_WAR_REASON_" + reasonName));
					textStrings.Add(KeyString.Text(". "));
					AddCityName( looser, false );
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
			}
			// At most one pillage line is added. When both farms and mines were pillaged, Range(0,
			// 2) yields 0 or 1 and drops one of the two. This runs after the variation switch, so
			// the pillage line ends the text.
			bool pillagedFarms = warInstance.pillagedFarms > 0;
			bool pillagedMines = warInstance.pillagedMines > 0;
			if( pillagedFarms && pillagedMines )
			{
				if( UnityEngine.Random.Range( 0, 2 ) == 0 )
				{ pillagedFarms = false; }
				else { pillagedMines = false; }
			}
			if( pillagedFarms )
			{
				textStrings.Add(KeyString.Key("HISTORY_EVENT_WAR_EXTRA_FARMSPILLAGED"));
			}
			else if( pillagedMines )
			{
				textStrings.Add(KeyString.Key("HISTORY_EVENT_WAR_EXTRA_MINESPILLAGED"));
			}
			FinalizeMessage();
		}
		#endregion
	}
	[ProtoContract( AsReferenceDefault = true )]
	public class HistoryEventCommandmentConverted : HistoryEvent
	{
		#region Properties
		[ProtoMember( 3 )]
		public CommandmentFoundation fromFoundation;
		[ProtoMember( 4 )]
		public CommandmentFoundation toFoundation;
		[ProtoMember( 5 )]
		public CommandmentFoundation originalCommandment;
		#endregion
		#region Constructors
		public HistoryEventCommandmentConverted() : base()
		{ }
		/// <summary>
		/// Stores the three foundations on the event. Variation 3 names the converted city first
		/// and the converting city last, while variations 1 and 2 name the converting city first.
		/// </summary>
		public HistoryEventCommandmentConverted( EventType type, City convertingCity, City convertedCity, CommandmentFoundation fromFoundation, CommandmentFoundation toFoundation, CommandmentFoundation originalCommandment ) : base( type )
		{
			this.fromFoundation = fromFoundation;
			this.toFoundation = toFoundation;
			this.originalCommandment = originalCommandment;
			InitializeMessage();
			switch( type )
			{
				case EventType.CommandmentConverted:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));
					switch( randomVariation )
					{
						case 1:
							AddCityName( convertingCity, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( convertedCity, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( convertingCity, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( convertedCity, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							AddCityName( convertedCity, false );
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							AddCityName( convertingCity, false );
							break;
					}
					break;
			}
			FinalizeMessage();
		}
		#endregion
	}
}
