/*
 * Defines small value-type event payloads for the game: each struct pairs a kind tag with the data
 * that kind needs, is built through static factory methods, and is read back through boolean
 * properties that each test for its own kind. Because the tag field of most of these structs is
 * private, a consumer can tell kinds apart only through those properties. A default-constructed
 * struct reads as whichever enum member comes first, since that member is 0. Being structs, they
 * are copied on assignment, so changing one copy's fields leaves other copies as they were.
 */
using System;
using Smooth.Algebraics;
using Smooth.Delegates;


namespace GameEvents
{
    /// <summary>
    /// Records who died, a follower on the Left or an animal on the Right of an Either, together
    /// with either a cause or an optional killer; the factories set one or the other, and when a
    /// killer is given the cause is Unassigned.
    /// </summary>
    public struct DeathEvent
    {
        /// <summary>
        /// Left holds a follower and Right an animal; IsFollower and IsAnimal read which side is
        /// set, so for an event from a factory exactly one of them is true.
        /// </summary>
        public Either<Follower, Animal> target;
        public CauseOfDeath cause;
        /// <summary>
        /// None when the death came from a cause; the killer-based factories wrap the killer here,
        /// and the killer, like the victim, may be either a follower or an animal.
        /// </summary>
        public Option<Either<Follower, Animal>> killer;

        public bool IsFollower
        {
            get { return target.isLeft; }
        }

        public bool IsAnimal
        {
            get { return target.isRight; }
        }

        public bool IsKillerFollower
        {
            // Select maps the killer to its side flag only when a killer is present; ValueOr
            // supplies false when it is absent, so a cause-based event reads false here and in
            // IsKillerAnimal.
            get
            {
                return killer
                    .Select(e => e.isLeft)
                    .ValueOr(false);
            }
        }

        public bool IsKillerAnimal
        {
            // Same as IsKillerFollower but tests the Right side; with a killer present exactly one
            // of the two reads true.
            get
            {
                return killer
                    .Select(e => e.isRight)
                    .ValueOr(false);
            }
        }

        /// <summary>
        /// True only for the four listed causes. Events built from a killer carry
        /// CauseOfDeath.Unassigned, so for them this is false even when the killer is an animal.
        /// </summary>
        public bool IsDeathUnfortunate
        {
            get
            {
                return cause == CauseOfDeath.Cannibalized || cause == CauseOfDeath.KilledByHippo 
                    || cause == CauseOfDeath.KilledByHyena || cause == CauseOfDeath.KilledByLion;
            }
        }

        public static DeathEvent Follower(Follower follower, CauseOfDeath cause)
        {
            // None marks that no killer is known, so both IsKiller properties read false for this
            // event.
            return new DeathEvent
            {
                target = Either<Follower, Animal>.Left(follower),
                cause = cause,
                killer = Option<Either<Follower, Animal>>.None
            };
        }

        /// <summary>
        /// Killer-based factory: the cause is set to Unassigned, so IsDeathUnfortunate reads false
        /// for this event whoever the killer is.
        /// </summary>
        public static DeathEvent Follower(Follower follower, Either<Follower, Animal> killer)
        {
            return new DeathEvent
            {
                target = Either<Follower, Animal>.Left(follower),
                cause = CauseOfDeath.Unassigned,
                killer = Option.Create(killer)
            };
        }

        /// <summary>
        /// Animal counterpart of the killer-based follower factory; the victim goes on the Right
        /// side.
        /// </summary>
        public static DeathEvent Animal(Animal animal, Either<Follower, Animal> killer)
        {
            return new DeathEvent
            {
                target = Either<Follower, Animal>.Right(animal),
                cause = CauseOfDeath.Unassigned,
                killer = Option.Create(killer)
            };
        }

        /// <summary>
        /// Animal counterpart of the cause-based factory, with no killer recorded.
        /// </summary>
        public static DeathEvent Animal(Animal animal, CauseOfDeath cause)
        {
            return new DeathEvent
            {
                target = Either<Follower, Animal>.Right(animal),
                cause = cause,
                killer = Option<Either<Follower, Animal>>.None
            };
        }
    }

    /// <summary>
    /// Carries a newborn as ChildData on the Left or an Animal on the Right; unlike DeathEvent, a
    /// born follower is described by ChildData rather than by a Follower.
    /// </summary>
    public struct BirthEvent
    {
        public Either<ChildData, Animal> born;

        public bool IsFollower
        {
            get { return born.isLeft; }
        }

        public bool IsAnimal
        {
            get { return born.isRight; }
        }

        public static BirthEvent Follower(ChildData follower)
        {
            // Each factory wraps its argument on the matching side, so IsFollower is true here and
            // IsAnimal is true for the Animal factory.
            return new BirthEvent { born = Either<ChildData, Animal>.Left(follower) };
        }

        public static BirthEvent Animal(Animal animal)
        {
            return new BirthEvent { born = Either<ChildData, Animal>.Right(animal) };
        }
    }

    /// <summary>
    /// Tags a construction with one BuildType. The tag is private, so consumers test it only
    /// through the properties; a BuildEvent that never went through Build has BerryBush, the enum's
    /// zero member, and reads BuiltBush as true.
    /// </summary>
    public struct BuildEvent
    {
        BuildType type;

        public bool BuiltBush
        {
            get { return type == BuildType.BerryBush; }
        }

        public bool BuiltMonument
        {
            get { return type == BuildType.Monument; }
        }

        public bool BuiltExpertiseBuilding
        {
            get { return type == BuildType.ExpertiseBuilding; }
        }

        public bool BuiltFarm
        {
            get { return type == BuildType.Farm; }
        }

        /// <summary>
        /// Reaching the monument's maximum level is its own tag, separate from Monument, so
        /// BuiltMonument reads false for such an event and MonumentFinished reads false for a plain
        /// Monument event.
        /// </summary>
        public bool MonumentFinished
        {
            get { return type == BuildType.MonumentMaxLevel; }
        }

        public static BuildEvent Build(BuildType t)
        {
            return new BuildEvent() { type = t };
        }

        public enum BuildType
        {
            BerryBush,
            Monument,
            ExpertiseBuilding,
            Farm,
            MonumentMaxLevel
        }
    }

    /// <summary>
    /// Reports a resource kind with an amount. Only amount is public; the kind is read through the
    /// properties, each true for exactly one ResourceType.
    /// </summary>
    public struct ResourceEvent
    {
        public enum ResourceType
        {
            Berry,
            Metal,
            Gold,
            Gems,
            Obsidian,
            Fish,
            FarmStuff,
            /// <summary>
            /// Travels in the same struct as the gathered resources; OutOfOre is the only property
            /// that reads true for it, and its amount is whatever the caller passed.
            /// </summary>
            IslandOutOfOre,
            Food,
        };

        /// <summary>
        /// Set together with the kind by ResourceRecived; a default event has amount 0 and kind
        /// Berry.
        /// </summary>
        public int amount;
        ResourceType type;

        /// <summary>
        /// Stores kind and amount unchanged; for example ResourceRecived(ResourceType.Gold, 5)
        /// reads MinedGold true with amount 5 and every other property false.
        /// </summary>
        public static ResourceEvent ResourceRecived(ResourceType t , int a)
        {
            return new ResourceEvent() { type = t, amount = a };
        }

        public bool PickedBerries
        {
            get { return type == ResourceType.Berry; }
        }

        public bool MinedMetal
        {
            get { return type == ResourceType.Metal; }
        }

        public bool MinedGold
        {
            get { return type == ResourceType.Gold; }
        }

        public bool MinedGems
        {
            get { return type == ResourceType.Gems; }
        }

        public bool MinedObsidian
        {
            get { return type == ResourceType.Obsidian; }
        }

        public bool FishedFish
        {
            get { return type == ResourceType.Fish; }
        }

        public bool FarmedFarm
        {
            get { return type == ResourceType.FarmStuff; }
        }

        public bool OutOfOre
        {
            get { return type == ResourceType.IslandOutOfOre; }
        }
        /// <summary>
        /// True only for the Food tag; an event tagged Berry or Fish reads false here, since each
        /// property compares against a single member.
        /// </summary>
        public bool GetAnyFood
        {
            get { return type == ResourceType.Food; }
        }
    }

    /// <summary>
    /// Tags one of two island occurrences with no further data; a default IslandEvent reads as
    /// AllDessert because that member is 0.
    /// </summary>
    public struct IslandEvent
    {
        public enum IslandEvntType
        {
            AllDessert,
            FoundWhale,
        }

        IslandEvntType type;

        /// <summary>
        /// Since the tag is private, this factory is the way code outside the struct chooses it.
        /// </summary>
        public static IslandEvent OnIslandEvent(IslandEvntType t)
        {
            return new IslandEvent() { type = t };
        }

        public bool IsAllDessert
        {
            get { return type == IslandEvntType.AllDessert; }
        }

        public bool IsThatAWhale
        {
            get { return type == IslandEvntType.FoundWhale; }
        }
    }

    /// <summary>
    /// Tags an animal-related occurrence with no further data; a default event reads as Fed and so
    /// IsAppriciated is true for it.
    /// </summary>
    public struct AnimalEvent
    {
        public enum AnimalEvntType
        {
            Fed,
            Praised,
            uniqueApriciated,
            OneTypeLeft,
            DangerousLeft,
            DangerousKilled,
            OldKilledHippo,
        }

        AnimalEvntType type;

        public static AnimalEvent OnAnimalEvent(AnimalEvntType t)
        {
            return new AnimalEvent() { type = t };
        }

        /// <summary>
        /// The one property here that covers two tags: both Fed and Praised read true, while
        /// uniqueApriciated is kept apart and reads true only in IsUniqueAppriciated.
        /// </summary>
        public bool IsAppriciated
        {
            get { return type == AnimalEvntType.Fed || type == AnimalEvntType.Praised; }
        }

        public bool IsUniqueAppriciated
        {
            get { return type == AnimalEvntType.uniqueApriciated; }
        }

        public bool IsOneTypeLeft
        {
            get { return type == AnimalEvntType.OneTypeLeft; }
        }

        public bool IsDangerousLeft
        {
            get { return type == AnimalEvntType.DangerousLeft; }
        }

        public bool IsDangerousKilled
        {
            get { return type == AnimalEvntType.DangerousKilled; }
        }

        public bool IsHippoKillerOld
        {
            get { return type == AnimalEvntType.OldKilledHippo; }
        }
    }

    /// <summary>
    /// Has a single tag, so ClickedAdvisor is true for every UnderworldEvent, including a default
    /// one.
    /// </summary>
    public struct UnderworldEvent
    {
        public enum UnderworldEvntType
        {
            GotAdvice,
        }

        UnderworldEvntType type;

        public static UnderworldEvent OnUnderworldEvent(UnderworldEvntType t)
        {
            return new UnderworldEvent() { type = t };
        }

        public bool ClickedAdvisor
        {
            get { return type == UnderworldEvntType.GotAdvice; }
        }
    }

    /// <summary>
    /// Pairs a commandment with whether it was created or associated; the nested enum is private,
    /// so code outside the struct picks it only through the two factories, and a default event
    /// reads IsCreation as true.
    /// </summary>
    public struct NewCommandmentEvent
    {
        enum Type
        {
            Creation,
            Association
        }

        Type type;
        public Commandment commandment;

        public static NewCommandmentEvent Creation(Commandment commandment)
        {
            // Creation and Association differ only in the tag; both keep the commandment as
            // passed.
            return new NewCommandmentEvent { type = Type.Creation, commandment = commandment };
        }

        public static NewCommandmentEvent Association(Commandment commandment)
        {
            return new NewCommandmentEvent { type = Type.Association, commandment = commandment };
        }

        public bool IsCreation
        {
            get { return type == Type.Creation; }
        }

        public bool IsAssociation
        {
            get { return type == Type.Association; }
        }
    }

    /// <summary>
    /// Tags a commandment occurrence with an optional count. The single-argument factory leaves
    /// count at 0, so a consumer reading count gets 0 for events built that way.
    /// </summary>
    public struct CommandmentEvent
    {
        public enum CommandmentEvntType
        {
            ForgottenCommandment,
            NewAssociation,
            UniqueCommandment,
            WordUnlocked,
            ActiveCommandmentsForCycles
        }

        /// <summary>
        /// Set only by the two-argument OnCommandmentEvent; nothing here ties a given tag to one
        /// overload or the other.
        /// </summary>
        public int count;
        CommandmentEvntType type;

        public static CommandmentEvent OnCommandmentEvent(CommandmentEvntType t)
        {
            return new CommandmentEvent() { type = t };
        }

        /// <summary>
        /// For example OnCommandmentEvent(CommandmentEvntType.WordUnlocked, 2) reads WordUnlocked
        /// true with count 2.
        /// </summary>
        public static CommandmentEvent OnCommandmentEvent(CommandmentEvntType t, int c)
        {
            return new CommandmentEvent() { type = t, count = c };
        }

        public bool ForgottenCommandment
        {
            get { return type == CommandmentEvntType.ForgottenCommandment; }
        }

        public bool NewAssociation
        {
            get { return type == CommandmentEvntType.NewAssociation; }
        }

        public bool NewUniqueCommandment
        {
            get { return type == CommandmentEvntType.UniqueCommandment; }
        }
        public bool WordUnlocked
        {
            get { return type == CommandmentEvntType.WordUnlocked; }
        }
        public bool IsActiveCommandmentsCycles
        {
            get { return type == CommandmentEvntType.ActiveCommandmentsForCycles; }
        }
    }

    /// <summary>
    /// Tags something that happened to a follower. Born, Killed and Renamed store the follower;
    /// PraisedUnique and RenamedMigratedOcean take no argument and leave follower at its default,
    /// so consumers of those two tags should not read it.
    /// </summary>
    public struct FollowerEvent
    {
        enum Type
        {
            Born,
            Killed,
            Renamed,
            PraiseUnique,
            RenamedMigrateOcean
        }

        public Follower follower;
        Type type;

        public bool IsBorn
        {
            get { return type == Type.Born; }
        }

        public bool IsKilled
        {
            get { return type == Type.Killed; }
        }

        public bool IsRenamed
        {
            get { return type == Type.Renamed; }
        }

        public bool IsPraisedUnique
        {
            get { return type == Type.PraiseUnique; }
        }

        public bool IsRenamedMigrated
        {
            get { return type == Type.RenamedMigrateOcean; }
        }

        public static FollowerEvent Born(Follower follower)
        {
            return new FollowerEvent { type = Type.Born, follower = follower };
        }

        public static FollowerEvent Killed(Follower follower)
        {
            return new FollowerEvent { type = Type.Killed, follower = follower };
        }

        public static FollowerEvent Renamed(Follower follower)
        {
            return new FollowerEvent { type = Type.Renamed, follower = follower };
        }

        /// <summary>
        /// No follower argument: the event carries only the tag.
        /// </summary>
        public static FollowerEvent PraisedUnique()
        {
            return new FollowerEvent { type = Type.PraiseUnique};
        }

        public static FollowerEvent RenamedMigratedOcean()
        {
            return new FollowerEvent { type = Type.RenamedMigrateOcean };
        }
    }

    /// <summary>
    /// Reports a run of deaths of one kind: type says which, count how many. Both fields are
    /// public, so a consumer may switch on type directly or use the properties.
    /// </summary>
    public struct KilledInRowByEvent
    {
        public enum Type
        {
            /// <summary>
            /// Old is the zero member, so a default event reads IsOldAge true with count 0.
            /// </summary>
            Old,
            Starve,
            Cannibal,
            Lion,
            Hyena,
            Hippo,
            Follower,
            War
        }

        public int count;
        public Type type;

        public bool IsOldAge
        {
            get { return type == Type.Old; }
        }

        public bool IsStarve
        {
            get { return type == Type.Starve; }
        }

        public bool IsCannibal
        {
            get { return type == Type.Cannibal; }
        }

        public bool IsLion
        {
            get { return type == Type.Lion; }
        }

        public bool IsHyena
        {
            get { return type == Type.Hyena; }
        }

        public bool IsHippo
        {
            get { return type == Type.Hippo; }
        }

        public bool IsFollower
        {
            get { return type == Type.Follower; }
        }

        public bool IsWar
        {
            get { return type == Type.War; }
        }

        /// <summary>
        /// Stores both values unchanged; for example OnKilled(Type.Lion, 3) reads IsLion true with
        /// count 3.
        /// </summary>
        public static KilledInRowByEvent OnKilled(Type type, int count)
        {
            return new KilledInRowByEvent { type = type, count = count };
        }
    }

    /// <summary>
    /// Tags a city-related occurrence. Each factory fills at most one of city and cityCount:
    /// happenings about one city, such as building, razing, trade or war, store the city;
    /// tally-style ones store a count; the rest store neither. The tag is private, so the
    /// properties are the only way to read it.
    /// </summary>
    public struct CityEvent
    {
        /// <summary>
        /// Properties and factories are matched through the member they read or set, not by their
        /// names; for example HaveCitiesWithRiches sets CitiesWithWealth, which WealthCities reads,
        /// and ZeroToFullFaith sets ZeroToHero, which WasAZeroNowAHero reads.
        /// </summary>
        enum Type
        {
            /// <summary>
            /// Built is the zero member, so a CityEvent never set through a factory reads IsBuilt
            /// as true with no city.
            /// </summary>
            Built,
            Razed,
            Unrazed,
            Removed,
            Renamed,
            AllianceStarted,
            AllianceEnded,
            MakingTrade,
            TwoExpertise,
            SeaTrade,
            ExpertiseMaxLevel,
            UniqueExpertiseMaxLevel,
            TwoExpertiseMaxLevel,
            PopulateNewIsland,
            CityInDesert,
            CityInJungle,
            CityInSavannah,
            _NOT_USED_HappyCities,
            _NOT_USED_UnhappyCities,
            CitiesWithFortune,
            CitiesWithWealth,
            CityFaithForCycles,
            CityNotFaithForCycles,
            FaithfulCities,
            UnfaithfulCities,
            WarBetweenFaith,
            AnyWar,
            HighSafety,
            HateAtOnce,
            NeedsAtMax,
            LikeCommandment,
            AlliedWar,
            LotsOfFoodNumCycles,
            CityInCoast,
            CitiesWithMonument,
            ZeroToHero,
            Overpopulate,
            CityLikeNumCommandments,
            RenamedCityBirths,
            IndifferentForXCycles,
            VolcanicCity,
            CityFaithAllIslands,
            HaveCoastCities,
            RaizedByWar,
            AnimalFree,
            FullyExpanded,
            BuildJungleCity,
            BuildDesertCity,
            BuildSavannhaCity,
            BuildCoastCity,
            Populate,
        }

        /// <summary>
        /// Left at its default by every factory that takes no City, which covers all the
        /// count-based ones.
        /// </summary>
        public City city;
        /// <summary>
        /// Set only by factories that take an int; it stays 0 for events about a single city and
        /// for those that carry no data.
        /// </summary>
        public int cityCount;
        Type type;

        public bool IsBuilt
        {
            get { return type == Type.Built; }
        }

        public bool IsRazed
        {
            get { return type == Type.Razed; }
        }

        public bool IsUnrazed
        {
            get { return type == Type.Unrazed; }
        }

        public bool IsRemoved
        {
            get { return type == Type.Removed; }
        }

        public bool IsRenamed
        {
            get { return type == Type.Renamed; }
        }

        public bool IsAllianceStarted
        {
            get { return type == Type.AllianceStarted; }
        }

        public bool IsAllianceEnded
        {
            get { return type == Type.AllianceEnded; }
        }

        /// <summary>
        /// MakingTrade and SeaTrade are separate tags, so an event from MakeSeaTrade reads false
        /// here and true only in IsDoingTradeBySea.
        /// </summary>
        public bool IsDoingTrade
        {
            get { return type == Type.MakingTrade; }
        }

        public bool HaveTwoExpertise
        {
            get { return type == Type.TwoExpertise; }
        }

        /// <summary>
        /// The expertise tags are distinct: an event from OnTwoExpertiseMaxLevel reads false in
        /// HaveTwoExpertise and in HaveExpertiseMaxLevel.
        /// </summary>
        public bool HaveTwoExpertiseMaxLevel
        {
            get { return type == Type.TwoExpertiseMaxLevel; }
        }

        public bool HaveExpertiseMaxLevel
        {
            get { return type == Type.ExpertiseMaxLevel; }
        }

        public bool HaveUniqueExpertiseMaxLevel
        {
            get { return type == Type.UniqueExpertiseMaxLevel; }
        }

        public bool IsDoingTradeBySea
        {
            get { return type == Type.SeaTrade; }
        }

        public bool PopulatedNewIsland
        {
            get { return type == Type.PopulateNewIsland; }
        }

        /// <summary>
        /// Reads the count-based CityInDesert tag set by HaveDesertCities; BuildDesertCity is a
        /// different member read by IsBuildDesert, so each property answers only its own factory.
        /// </summary>
        public bool CitiesInDesert
        {
            get { return type == Type.CityInDesert; }
        }

        public bool CitiesInJungle
        {
            get { return type == Type.CityInJungle; }
        }

        public bool CitiesInSavannah
        {
            get { return type == Type.CityInSavannah; }
        }

        public bool FortuneCities
        {
            get { return type == Type.CitiesWithFortune; }
        }

        public bool WealthCities
        {
            get { return type == Type.CitiesWithWealth; }
        }

        public bool FaithCycles
        {
            get { return type == Type.CityFaithForCycles; }
        }

        public bool UnfaithCycles
        {
            get { return type == Type.CityNotFaithForCycles; }
        }

        public bool NrFaithfull
        {
            get { return type == Type.FaithfulCities; }
        }

        public bool NrUnfaithfull
        {
            get { return type == Type.UnfaithfulCities; }
        }

        /// <summary>
        /// Only DoWar's AnyWar tag reads true here; WarBetweenDifferentFaith and WarWithAllies set
        /// their own tags, read by IsWarBetweenFaith and IsAlliedWar.
        /// </summary>
        public bool IsWar
        {
            get { return type == Type.AnyWar; }
        }

        public bool IsWarBetweenFaith
        {
            get { return type == Type.WarBetweenFaith; }
        }

        public bool CitysWithHighSafety
        {
            get { return type == Type.HighSafety; }
        }

        public bool HatefulCities
        {
            get { return type == Type.HateAtOnce; }
        }

        public bool NumNeedsAtMax
        {
            get { return type == Type.NeedsAtMax; }
        }

        public bool CommandmentLikes
        {
            get { return type == Type.LikeCommandment; }
        }

        public bool IsAlliedWar
        {
            get { return type == Type.AlliedWar; }
        }
        public bool LotsFoodCycles
        {
            get { return type == Type.LotsOfFoodNumCycles; }
        }
        /// <summary>
        /// Pairs with HaveCoastCitiesSameIsland; HaveCoastCities sets the separate HaveCoastCities
        /// member read by IsHaveCoastCities.
        /// </summary>
        public bool CitiesInCoastSameIsland
        {
            get { return type == Type.CityInCoast; }
        }

        public bool CitiesWithMonument
        {
            get { return type == Type.CitiesWithMonument; }
        }

        public bool WasAZeroNowAHero
        {
            get { return type == Type.ZeroToHero; }
        }

        public bool IsOverpopulated
        {
            get { return type == Type.Overpopulate; }
        }

        public bool IsLikingNumCommandments
        {
            get { return type == Type.CityLikeNumCommandments; }
        }
        public bool IsRenamedCityBirths
        {
            get { return type == Type.RenamedCityBirths; }
        }

        public bool IsNumIndifferentForXCycles
        {
            get { return type == Type.IndifferentForXCycles; }
        }

        public bool IsVolcanicCity
        {
            get { return type == Type.VolcanicCity; }
        }

        public bool IslandHaveCityFaith
        {
            get { return type == Type.CityFaithAllIslands; }
        }

        public bool IsHaveCoastCities
        {
            get { return type == Type.HaveCoastCities; }
        }

        public bool IsRaizedByWar
        {
            get { return type == Type.RaizedByWar; }
        }

        public bool IsFreeFromAnimals
        {
            get { return type == Type.AnimalFree; }
        }

        public bool IsFullyExpanded
        {
            get { return type == Type.FullyExpanded; }
        }

        public bool IsBuildDesert
        {
            get { return type == Type.BuildDesertCity; }
        }

        public bool IsBuildJungle
        {
            get { return type == Type.BuildJungleCity; }
        }
        public bool IsBuildSavannha
        {
            get { return type == Type.BuildSavannhaCity; }
        }

        public bool IsBuildCoast
        {
            get { return type == Type.BuildCoastCity; }
        }
        public bool IsPopulate
        {
            get { return type == Type.Populate; }
        }

        public static CityEvent Built(City city)
        {
            return new CityEvent { type = Type.Built, city = city };
        }

        public static CityEvent Razed(City city)
        {
            return new CityEvent { type = Type.Razed, city = city };
        }

        public static CityEvent Unrazed(City city)
        {
            return new CityEvent { type = Type.Unrazed, city = city };
        }

        public static CityEvent Removed(City city)
        {
            return new CityEvent { type = Type.Removed, city = city };
        }

        public static CityEvent Renamed(City city)
        {
            return new CityEvent { type = Type.Renamed, city = city };
        }

        public static CityEvent AllianceStarted(City city)
        {
            return new CityEvent { type = Type.AllianceStarted, city = city };
        }

        public static CityEvent AllianceEnded(City city)
        {
            return new CityEvent { type = Type.AllianceEnded, city = city };
        }

        public static CityEvent MakeTrade(City city)
        {
            return new CityEvent { type = Type.MakingTrade, city = city };
        }

        public static CityEvent OnTwoExpertise(City city)
        {
            return new CityEvent { type = Type.TwoExpertise, city = city };
        }
        public static CityEvent OnTwoExpertiseMaxLevel(City city)
        {
            return new CityEvent { type = Type.TwoExpertiseMaxLevel, city = city };
        }
        public static CityEvent OnExpertiseMaxLevel(City city)
        {
            return new CityEvent { type = Type.ExpertiseMaxLevel, city = city };
        }

        /// <summary>
        /// Unlike OnExpertiseMaxLevel, takes no city, so city stays at its default.
        /// </summary>
        public static CityEvent OnUniqueExpertiseMaxLevel()
        {
            return new CityEvent { type = Type.UniqueExpertiseMaxLevel };
        }

        public static CityEvent MakeSeaTrade(City city)
        {
            return new CityEvent { type = Type.SeaTrade, city = city };
        }

        public static CityEvent PopulateIsland(City city)
        {
            return new CityEvent { type = Type.PopulateNewIsland, city = city };
        }

        /// <summary>
        /// For example HaveDesertCities(3) gives CitiesInDesert true, cityCount 3 and city at its
        /// default.
        /// </summary>
        public static CityEvent HaveDesertCities(int count)
        {
            return new CityEvent { type = Type.CityInDesert, cityCount = count };
        }

        public static CityEvent HaveJungleCities(int count)
        {
            return new CityEvent { type = Type.CityInJungle, cityCount = count };
        }

        public static CityEvent HaveCoastCitiesSameIsland(int count)
        {
            return new CityEvent { type = Type.CityInCoast, cityCount = count };
        }

        public static CityEvent HaveSavannahCities(int count)
        {
            return new CityEvent { type = Type.CityInSavannah, cityCount = count };
        }

        public static CityEvent HaveCitiesWithFortune(int count)
        {
            return new CityEvent { type = Type.CitiesWithFortune, cityCount = count };
        }

        public static CityEvent HaveCitiesWithRiches(int count)
        {
            return new CityEvent { type = Type.CitiesWithWealth, cityCount = count };
        }

        public static CityEvent HadFaithForCycles(int count)
        {
            return new CityEvent { type = Type.CityFaithForCycles, cityCount = count };
        }

        public static CityEvent FaithfulCities(int count)
        {
            return new CityEvent { type = Type.FaithfulCities, cityCount = count };
        }

        public static CityEvent UnfaithfulCities(int count)
        {
            return new CityEvent { type = Type.UnfaithfulCities, cityCount = count };
        }

        public static CityEvent NotHadFaithForCycles(int count)
        {
            return new CityEvent { type = Type.CityNotFaithForCycles, cityCount = count };
        }

        public static CityEvent WarBetweenDifferentFaith()
        {
            return new CityEvent { type = Type.WarBetweenFaith };
        }

        /// <summary>
        /// The only war factory that records a city.
        /// </summary>
        public static CityEvent DoWar(City city)
        {
            return new CityEvent { type = Type.AnyWar, city = city };
        }

        public static CityEvent NumCitiesHighSafety(int count)
        {
            return new CityEvent { type = Type.HighSafety, cityCount = count };
        }

        public static CityEvent NumCitiesHate(int count)
        {
            return new CityEvent { type = Type.HateAtOnce, cityCount = count };
        }

        public static CityEvent NeedsAtMax(int count)
        {
            return new CityEvent { type = Type.NeedsAtMax, cityCount = count };
        }

        public static CityEvent NumCityLikeCommandment(int count)
        {
            return new CityEvent { type = Type.LikeCommandment, cityCount = count };
        }

        public static CityEvent WarWithAllies()
        {
            return new CityEvent { type = Type.AlliedWar };
        }

        public static CityEvent CyclesWithHighFood(int count)
        {
            return new CityEvent { type = Type.LotsOfFoodNumCycles, cityCount = count };
        }

        public static CityEvent CitiesHaveMonument(int count)
        {
            return new CityEvent { type = Type.CitiesWithMonument, cityCount = count };
        }

        public static CityEvent ZeroToFullFaith()
        {
            return new CityEvent { type = Type.ZeroToHero };
        }

        public static CityEvent Overpopulated()
        {
            return new CityEvent { type = Type.Overpopulate };
        }

        public static CityEvent CityLikeNumCommandments(int count)
        {
            return new CityEvent { type = Type.CityLikeNumCommandments, cityCount = count };
        }

        public static CityEvent RenamedCityBirths(int count)
        {
            return new CityEvent { type = Type.RenamedCityBirths, cityCount = count };
        }

        public static CityEvent NumIndifferentForXCycles(int count)
        {
            return new CityEvent { type = Type.IndifferentForXCycles, cityCount = count };
        }

        public static CityEvent CityOnVolcanicGround()
        {
            return new CityEvent { type = Type.VolcanicCity };
        }

        public static CityEvent NumIslandsHaveFaithfulCity(int count)
        {
            return new CityEvent { type = Type.CityFaithAllIslands, cityCount = count };
        }

        public static CityEvent HaveCoastCities(int count)
        {
            return new CityEvent { type = Type.HaveCoastCities, cityCount = count };
        }

        public static CityEvent RaizedByWar()
        {
            return new CityEvent { type = Type.RaizedByWar };
        }

        public static CityEvent AnimalFreeCities(int count)
        {
            return new CityEvent { type = Type.AnimalFree, cityCount = count };
        }

        public static CityEvent FullyExpanded()
        {
            return new CityEvent { type = Type.FullyExpanded };
        }

        public static CityEvent BuildDesertCity()
        {
            return new CityEvent { type = Type.BuildDesertCity };
        }

        public static CityEvent BuildJungleCity()
        {
            return new CityEvent { type = Type.BuildJungleCity };
        }

        public static CityEvent BuildSavannhaCity()
        {
            return new CityEvent { type = Type.BuildSavannhaCity };
        }
        public static CityEvent BuildCoastCity()
        {
            return new CityEvent { type = Type.BuildCoastCity };
        }
        /// <summary>
        /// Sets the Populate member read by IsPopulate, which is distinct from PopulateNewIsland,
        /// set by PopulateIsland along with a city.
        /// </summary>
        public static CityEvent BuildFirstDistrict()
        {
            return new CityEvent { type = Type.Populate };
        }
    }

    /// <summary>
    /// Carries a trade deal with a one-member type, so IsNewDeal is true for every TradeEvent, a
    /// default one included, even though a default one holds no deal.
    /// </summary>
    public struct TradeEvent
    {
        public enum Type
        {
            NewDeal
        }

        public Type type;
        public TradeDeal deal;

        public bool IsNewDeal
        {
            get { return type == Type.NewDeal; }
        }

        public static TradeEvent NewDeal(TradeDeal deal)
        {
            return new TradeEvent { deal = deal, type = Type.NewDeal };
        }
    }

    /// <summary>
    /// Reports that a time unit reached a number; unit and number are public and each factory sets
    /// both, so Cycle(4) gives unit Cycle and number 4.
    /// </summary>
    public struct GameTimeEvent
    {
        public enum Unit
        {
            /// <summary>
            /// TimeUnit is the zero member, so a default GameTimeEvent reads as TimeUnit with
            /// number 0.
            /// </summary>
            TimeUnit,
            Age,
            Period,
            Cycle,
            Millennium
        }

        public Unit unit;
        public int number;

        public static GameTimeEvent TimeUnit(int number)
        {
            return new GameTimeEvent() { unit = Unit.TimeUnit, number = number };
        }

        public static GameTimeEvent Age(int number)
        {
            return new GameTimeEvent() { unit = Unit.Age, number = number };
        }

        public static GameTimeEvent Period(int number)
        {
            return new GameTimeEvent() { unit = Unit.Period, number = number };
        }

        public static GameTimeEvent Cycle(int number)
        {
            return new GameTimeEvent() { unit = Unit.Cycle, number = number };
        }

        public static GameTimeEvent Millennium(int number)
        {
            return new GameTimeEvent() { unit = Unit.Millennium, number = number };
        }
    }

    /// <summary>
    /// Describes a season change by both ends, so one event gives the season that ended and the one
    /// that started.
    /// </summary>
    public struct SeasonEvent
    {
        public SeasonType seasonEnded;
        public SeasonType seasonStarted;

        /// <summary>
        /// Arguments go in the order ended, then started; swapping them would report the change
        /// backwards.
        /// </summary>
        public static SeasonEvent OnSeasonChanged(SeasonType seasonEnded, SeasonType seasonStarted)
        {
            return new SeasonEvent { seasonEnded = seasonEnded, seasonStarted = seasonStarted };
        }
    }
}
