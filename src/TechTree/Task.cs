/*
 * Each task tracks progress toward a goal by subscribing to a single game event type through
 * EventManager, with the event type picked from its task ID. The constructor copies display and
 * reward values from a TaskDescription. It then chains Progress to Completed, Completed to
 * OnCompleted, and OnCompleted to Dispose, so reaching the goal releases the event subscription.
 * Handlers either add a per-event amount to progress or overwrite progress with a current count,
 * and both clamp to 0..Goal. The parameterless constructor wires nothing, so a restored instance
 * needs OnDeserialized to resubscribe.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;
using Smooth.Collections;
using GameEvents;
using Application = UnityEngine.Application;

namespace TechTree
{
    [ProtoContract]
    public class Task : IDisposable
    {
        /// <summary>
        /// A sentinel, not a count: SetProgression selectors return it for events that don't
        /// concern the task, and SetProgress returns early on it. As a result, no selector can
        /// report this exact value as real progress.
        /// </summary>
        private const int magicNumberForDoNothing = 999999;

        /// <summary>
        /// The wiring order matters: Progress drives Completed, Completed raises OnCompleted, and
        /// Dispose is hooked before SubscribeTask. That way the very first event can already
        /// complete the task and unsubscribe it.
        /// </summary>
        public Task(TaskDescription description)
        {
            Progress = new Reactive<int>(0);
            Completed = new Reactive<bool>(false);
            // For PopulateIsland the goal is the number of islands in the world when the task is
            // built. Otherwise the description's goal is cast to int and raised to at least 1, so
            // a goal of 0 becomes 1 and the task cannot start out complete.
            Goal = description.task == TaskID.PopulateIsland ? World.GetInstance().islands.Count : Mathf.Max(1, (int)description.goal);
            Title = description.taskHeader;
            // A brace marks the text as a composite format string with Goal as item {0}. For
            // example, "Build {0} cities" with Goal 5 becomes "Build 5 cities". Text with a brace
            // that is not a valid format item makes string.Format throw FormatException.
            Description = description.taskDescription.Contains('{') ? string.Format(description.taskDescription, Goal) : description.taskDescription;
            Difficulty = description.difficulty;
            TaskType = description.type;
            // The reward is truncated to a whole number by the int cast.
            PointReward = (int)description.pointReward;
            showAsPercentage = description.showAsPercentage;
            taskID = description.task;

            // Completed is recomputed on every progress change. Because both setters clamp to
            // Goal, progress that reaches Goal sets it true. Changing Goal later through its
            // public setter does not re-check Completed until progress changes again.
            Progress.OnValueChanged += x => Completed.Value = x >= Goal;
            // Only a true value raises OnCompleted. A false value does nothing.
            Completed.OnValueChanged += b =>
                                       {
                                           if(b) OnCompleted();
                                       };
            // Delegates run in the order they were added, so Dispose runs after the initial no-op
            // and before any handler attached to OnCompleted later. The event subscription is
            // therefore already released when those later handlers run.
            OnCompleted += Dispose;
            SubscribeTask();
        }

        /// <summary>
        /// Leaves Progress, Completed and the event subscription unset. OnDeserialized reads
        /// Completed.Value, so those members must be restored before it is called.
        /// </summary>
        public Task()
        {
        }

        /// <summary>
        /// Calls Dispose so the stored disposer runs even when the task was never completed or
        /// disposed explicitly. The isDisposed flag keeps it from running twice.
        /// </summary>
        ~Task()
        {
            Dispose();
        }
        
        /// <summary>
        /// A display flag copied from the description and persisted as field 1. Nothing in this
        /// class reads it.
        /// </summary>
        [ProtoMember(1)]
        public bool showAsPercentage;
        /// <summary>
        /// Persisted so that, after loading, SubscribeTask picks the same event handler the task
        /// had before saving.
        /// </summary>
        [ProtoMember(10)]
        private TaskID taskID;
        /// <summary>
        /// Repeats the constructor's wiring for a restored task. Each call adds another set of
        /// handlers and overwrites the stored disposer, so call it once per restored instance.
        /// </summary>
        public void OnDeserialized()
        {
            // A task that was already complete stays unsubscribed. Its OnCompleted is not hooked
            // to Dispose either, and disposer stays a no-op.
            if(Completed.Value) return;
            Progress.OnValueChanged += x => Completed.Value = x >= Goal;
            Completed.OnValueChanged += b =>
                                        {
                                            if(b) OnCompleted();
                                        };
            OnCompleted += Dispose;
            SubscribeTask();
        }
        // The things strings shown in the UI
        [ProtoMember(2)]
        public string Title { get; private set; }
        /// <summary>
        /// Formatted once at construction, so the persisted text already includes the goal number.
        /// </summary>
        [ProtoMember(3)]
        public string Description { get; private set; }
        
        // The Status
        [ProtoMember(4)]
        public int Goal { get; set; }
        /// <summary>
        /// Whole points granted for the task. This class only stores the value.
        /// </summary>
        [ProtoMember(5)]
        public int PointReward { get; set; }
        [ProtoMember(6)]
        public TaskDifficulty Difficulty { get; private set; }
        [ProtoMember(7)]
        public TaskType TaskType { get; private set; }
        /// <summary>
        /// Kept within 0..Goal by ModifyProgress and SetProgress. Its change handler is what
        /// updates Completed.
        /// </summary>
        [ProtoMember(8)]
        public Reactive<int> Progress { get; private set; }
        [ProtoMember(9)]
        public Reactive<bool> Completed { get; private set; }
        
        /// <summary>
        /// Starts false and is persisted as field 11. No code in this class changes it.
        /// </summary>
        [ProtoMember(11)]
        public bool collected = false;

        /// <summary>
        /// Each case makes exactly one Progression or SetProgression call, so a task holds one
        /// event subscription. Progression adds the selector's value per event. SetProgression
        /// replaces progress with it, unless the value is the sentinel. An ID without a case
        /// throws, whether from the constructor or from OnDeserialized.
        /// </summary>
        private void SubscribeTask()
        {
            switch(taskID)
            {
                case TaskID.XCompletedInCategory:
                    // completedTask is an optional value: Where keeps it only if its TaskType
                    // matches this task's, and isSome then turns the result into 1 or 0.
                    Progression<TechTreeEvent>(e => e.completedTask.Where(t => t.TaskType == TaskType).isSome ? 1 : 0);
                    break;
                case TaskID.XCompletedInOtherCatagories:
                    Progression<TechTreeEvent>(e => e.completedTask.Where(t => t.TaskType != TaskType).isSome ? 1 : 0);
                    break;
                case TaskID.AllYouNeedIsLove:
                    // Recounts alliances across all cities on each cycle event and overwrites
                    // progress with the result. The count is not accumulated.
                    SetProgression<GameTimeEvent>(e =>
                                                  {
                                                      if(e.unit == GameTimeEvent.Unit.Cycle)
                                                      {
                                                          var allianceCount = 0;
                                                          foreach(var city in Map.current.cities)
                                                          {
                                                              foreach(var relation in city.cityRelations.opinionsOfOthers.Values)
                                                              {
                                                                  if(relation.areAllied) allianceCount++;
                                                              }
                                                          }
                                                          // Halved so an alliance recorded in both cities'
                                                          // opinions counts once. For example, A allied with B
                                                          // and B allied with A give 2, which becomes 1. An
                                                          // odd total rounds down.
                                                          allianceCount /= 2;
                                                          return allianceCount;
                                                      }
                                                      // For non-cycle time events the current progress is
                                                      // returned, so SetProgress writes back the same
                                                      // value instead of using the sentinel.
                                                      return Progress.Value;
                                                  });
                    break;
                case TaskID.BornFollowers:
                    Progression<BirthEvent>(e => e.IsFollower ? 1 : 0);
                    break;
                case TaskID.KillAntelopes:
                    // The && order makes sure e.target.rightValue is only read once IsAnimal
                    // holds.
                    Progression<DeathEvent>(e => e.IsKillerFollower && e.IsAnimal && e.target.rightValue.animalType == AnimalType.Antelope ? 1 : 0);
                    break;
                case TaskID.KillOstriches:
                    Progression<DeathEvent>(e => e.IsKillerFollower && e.IsAnimal && e.target.rightValue.animalType == AnimalType.Ostrich ? 1 : 0);
                    break;
                case TaskID.SurviveCycles:
                    // Each cycle-unit time event adds 1. Events in other units add 0.
                    Progression<GameTimeEvent>(e => e.unit == GameTimeEvent.Unit.Cycle ? 1 : 0);
                    break;
                case TaskID.DeathFromOldAge:
                    Progression<DeathEvent>(e => e.IsFollower && e.cause == CauseOfDeath.OldAge ? 1 : 0);
                    break;
                case TaskID.BuildCities:
                    Progression<CityEvent>(e => e.IsBuilt ? 1 : 0);
                    break;
                case TaskID.RenameCities:
                    Progression<CityEvent>(e => e.IsRenamed ? 1 : 0);
                    break;
                case TaskID.RenameFollowers:
                    Progression<FollowerEvent>(e => e.IsRenamed ? 1 : 0);
                    break;
                case TaskID.CitiesWithHarbour:
                    Progression<CityEvent>(e => e.IsBuilt && e.city.HasHarbor ? 1 : 0);
                    break;
                case TaskID.CreateAlliances:
                    Progression<CityEvent>(e => e.IsAllianceStarted ? 1 : 0);
                    break;
                case TaskID.Overpopulate:
                    Progression<CityEvent>(e => e.IsOverpopulated ? 1 : 0);
                    break;
                case TaskID.BuildFarm:
                    Progression<BuildEvent>(e => e.BuiltFarm ? 1 : 0);
                    break;
                case TaskID.PlantBerries:
                    Progression<BuildEvent>(e => e.BuiltBush ? 1 : 0);
                    break;
                case TaskID.BuildMonument:
                    Progression<BuildEvent>(e => e.BuiltMonument ? 1 : 0);
                    break;
                case TaskID.BuildExpertiseBuilding:
                    Progression<BuildEvent>(e => e.BuiltExpertiseBuilding ? 1 : 0);
                    break;
                case TaskID.DoTrade:
                    Progression<CityEvent>(e => e.IsDoingTrade ? 1 : 0);
                    break;
                case TaskID.TradeBySea:
                    Progression<CityEvent>(e => e.IsDoingTradeBySea ? 1 : 0);
                    break;
                case TaskID.DeathUnfortunate:
                    Progression<DeathEvent>(e => e.IsDeathUnfortunate ? 1 : 0);
                    break;
                case TaskID.TwoExpertiseBuildings:
                    Progression<CityEvent>(e => e.HaveTwoExpertise ? 1 : 0);
                    break;
                case TaskID.TwoExpertiseMaxLevel:
                    Progression<CityEvent>(e => e.HaveTwoExpertiseMaxLevel ? 1 : 0);
                    break;
                case TaskID.ExpertiseMaxLevel:
                    Progression<CityEvent>(e => e.HaveExpertiseMaxLevel ? 1 : 0);
                    break;
                case TaskID.PickBerry:
                    // Resource events add the amount gathered, so picking 3 berries adds 3.
                    // ModifyProgress clamps the result, so progress never goes below 0 or above
                    // Goal.
                    Progression<ResourceEvent>(e => e.PickedBerries ? e.amount : 0);
                    break;
                case TaskID.MineMetal:
                    Progression<ResourceEvent>(e => e.MinedMetal ? e.amount : 0);
                    break;
                case TaskID.MineGold:
                    Progression<ResourceEvent>(e => e.MinedGold ? e.amount : 0);
                    break;
                case TaskID.MineGems:
                    Progression<ResourceEvent>(e => e.MinedGems ? e.amount : 0);
                    break;
                case TaskID.MineObsidian:
                    Progression<ResourceEvent>(e => e.MinedObsidian ? e.amount : 0);
                    break;
                case TaskID.FishFish:
                    Progression<ResourceEvent>(e => e.FishedFish ? e.amount : 0);
                    break;
                case TaskID.FarmFarmStuff:
                    Progression<ResourceEvent>(e => e.FarmedFarm ? e.amount : 0);
                    break;
                case TaskID.PopulateIsland:
                    // Each newly populated island adds 1. The goal counts islands that existed
                    // when the task was built.
                    Progression<CityEvent>(e => e.PopulatedNewIsland ? 1 : 0);
                    break;
                case TaskID.IslandOutOfOre:
                    Progression<ResourceEvent>(e => e.OutOfOre ? 1 : 0);
                    break;
                case TaskID.IslandIsAllDessert:
                    Progression<IslandEvent>(e => e.IsAllDessert ? 1 : 0);
                    break;
                case TaskID.CityInDesert:
                    // cityCount is the current number of matching cities, so progress can go down
                    // as well as up. For example, with Goal 3, a report of 2 sets progress to 2,
                    // and a later report of 3 completes the task.
                    SetProgression<CityEvent>(e => e.CitiesInDesert ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.CityInJungle:
                    SetProgression<CityEvent>(e => e.CitiesInJungle ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.CityInSavannah:
                    SetProgression<CityEvent>(e => e.CitiesInSavannah ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.CitiesWithFortune:
                    SetProgression<CityEvent>(e => e.FortuneCities ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.CitiesWithRiches:
                    SetProgression<CityEvent>(e => e.WealthCities ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.GetAdviceInUnderworld:
                    Progression<UnderworldEvent>(e => e.ClickedAdvisor ? 1 : 0);
                    break;
                case TaskID.AppreciateAnimals:
                    Progression<AnimalEvent>(e => e.IsAppriciated ? 1 : 0);
                    break;
                case TaskID.GetFood:
                    Progression<ResourceEvent>(e => e.GetAnyFood ? e.amount : 0);
                    break;
                case TaskID.ForgottenCommandments:
                    Progression<CommandmentEvent>(e => e.ForgottenCommandment ? 1 : 0);
                    break;
                case TaskID.CityFaithForCycles:
                    SetProgression<CityEvent>(e => e.FaithCycles ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.NumFaithfulCitiesAtOnce:
                    SetProgression<CityEvent>(e => e.NrFaithfull ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.NumUnfaithfulCitiesAtOnce:
                    SetProgression<CityEvent>(e => e.NrUnfaithfull ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.MonumentMaxLevel:
                    Progression<BuildEvent>(e => e.MonumentFinished ? 1 : 0);
                    break;
                case TaskID.CityNotFaithForCycles:
                    SetProgression<CityEvent>(e => e.UnfaithCycles ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.NewAssociation:
                    Progression<CommandmentEvent>(e => e.NewAssociation ? 1 : 0);
                    break;
                case TaskID.UniqueCommandments:
                    Progression<CommandmentEvent>(e => e.NewUniqueCommandment ? 1 : 0);
                    break;
                case TaskID.AnyWar:
                    Progression<CityEvent>(e => e.IsWar ? 1 : 0);
                    break;
                case TaskID.WarBetweenFaith:
                    Progression<CityEvent>(e => e.IsWarBetweenFaith ? 1 : 0);
                    break;
                case TaskID.UniqueExpertiseAtMaxLevel:
                    Progression<CityEvent>(e => e.HaveUniqueExpertiseMaxLevel ? 1 : 0);
                    break;
                case TaskID.CityHighSafety:
                    SetProgression<CityEvent>(e => e.CitysWithHighSafety ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.UniqueAnimalsApriciated:
                    Progression<AnimalEvent>(e => e.IsUniqueAppriciated ? 1 : 0);
                    break;
                case TaskID.UniqueWordsPraised:
                    Progression<FollowerEvent>(e => e.IsPraisedUnique ? 1 : 0);
                    break;
                case TaskID.HatefulCitiesAtOnce:
                    SetProgression<CityEvent>(e => e.HatefulCities ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.RazeCities:
                    Progression<CityEvent>(e => e.IsRazed ? 1 : 0);
                    break;
                case TaskID.CityWithNumNeedsAtMax:
                    SetProgression<CityEvent>(e => e.NumNeedsAtMax ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.OneAnimalTypeLeft:
                    Progression<AnimalEvent>(e => e.IsOneTypeLeft ? 1 : 0);
                    break;
                case TaskID.OnlyDangerousAnimalsLeft:
                    Progression<AnimalEvent>(e => e.IsDangerousLeft ? 1 : 0);
                    break;
                case TaskID.DieInRowOldAge:
                    // The streak length replaces progress. A count of 4 sets progress to 4, capped
                    // at Goal.
                    SetProgression<KilledInRowByEvent>(e => e.IsOldAge ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowKilledByStarvation:
                    SetProgression<KilledInRowByEvent>(e => e.IsStarve ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowCannibalized:
                    SetProgression<KilledInRowByEvent>(e => e.IsCannibal ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowKilledByLion:
                    SetProgression<KilledInRowByEvent>(e => e.IsLion ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowKilledByHyena:
                    SetProgression<KilledInRowByEvent>(e => e.IsHyena ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowKilledByHippo:
                    SetProgression<KilledInRowByEvent>(e => e.IsHippo ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowKilledByFollower:
                    SetProgression<KilledInRowByEvent>(e => e.IsFollower ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.DieInRowKilledInWar:
                    SetProgression<KilledInRowByEvent>(e => e.IsWar ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.NumCitiesLikesACommandment:
                    SetProgression<CityEvent>(e => e.CommandmentLikes ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.AlliedWar:
                    Progression<CityEvent>(e => e.IsAlliedWar ? 1 : 0);
                    break;
                case TaskID.LotsOfFoodForCycles:
                    SetProgression<CityEvent>(e => e.LotsFoodCycles ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.KillDangerousAnimals:
                    Progression<AnimalEvent>(e => e.IsDangerousKilled ? 1 : 0);
                    break;
                case TaskID.OldKillHippo:
                    Progression<AnimalEvent>(e => e.IsHippoKillerOld ? 1 : 0);
                    break;
                case TaskID.WhaleWatcher:
                    // A sighting sets progress to 1. That completes the task only when Goal is 1.
                    SetProgression<IslandEvent>(e => e.IsThatAWhale ? 1 : magicNumberForDoNothing);
                    break;
                case TaskID.CityInCoastSameIsland:
                    SetProgression<CityEvent>(e => e.CitiesInCoastSameIsland ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.CitiesWithMonument:
                    SetProgression<CityEvent>(e => e.CitiesWithMonument ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.ZeroToFullFaith:
                    Progression<CityEvent>(e => e.WasAZeroNowAHero ? 1 : 0);
                    break;
                case TaskID.CityLikesNumCommandments:
                    SetProgression<CityEvent>(e => e.IsLikingNumCommandments ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.RenameCityAndBirthNumChildren:
                    SetProgression<CityEvent>(e => e.IsRenamedCityBirths ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.RenameFollowerAndHaveItMigrateOcean:
                    Progression<FollowerEvent>(e => e.IsRenamedMigrated ? 1 : 0);
                    break;
                case TaskID.XIndifferentForYCycles:
                    SetProgression<CityEvent>(e => e.IsNumIndifferentForXCycles ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.VolcanicCity:
                    Progression<CityEvent>(e => e.IsVolcanicCity ? 1 : 0);
                    break;
                case TaskID.UnlockWords:
                    Progression<CommandmentEvent>(e => e.WordUnlocked ? 1 : 0);
                    break;
                case TaskID.FaithfulOnAllIslands:
                    SetProgression<CityEvent>(e => e.IslandHaveCityFaith ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.HaveCoastCities:
                    SetProgression<CityEvent>(e => e.IsHaveCoastCities ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.XActiveCommandmentsForYCycles:
                    // This branch uses the event's count field rather than cityCount, and replaces
                    // progress like the other SetProgression cases.
                    SetProgression<CommandmentEvent>(e => e.IsActiveCommandmentsCycles ? e.count : magicNumberForDoNothing);
                    break;
                case TaskID.LastFollowerInCityDieInWar:
                    Progression<CityEvent>(e => e.IsRaizedByWar ? 1 : 0);
                    break;
                case TaskID.CityIsAnimalFree:
                    SetProgression<CityEvent>(e => e.IsFreeFromAnimals ? e.cityCount : magicNumberForDoNothing);
                    break;
                case TaskID.CityWithMaxFollowerCap:
                    Progression<CityEvent>(e => e.IsFullyExpanded ? 1 : 0);
                    break;
                case TaskID.BuildDesertCity:
                    Progression<CityEvent>(e => e.IsBuildDesert ? 1 : 0);
                    break;
                case TaskID.BuildJungleCity:
                    Progression<CityEvent>(e => e.IsBuildJungle ? 1 : 0);
                    break;
                case TaskID.BuildSavannhaCity:
                    Progression<CityEvent>(e => e.IsBuildSavannha ? 1 : 0);
                    break;
                case TaskID.BuildCoastCity:
                    Progression<CityEvent>(e => e.IsBuildCoast ? 1 : 0);
                    break;
                case TaskID.Populate:
                    Progression<CityEvent>(e => e.IsPopulate ? 1 : 0);
                    break;
                default:
                    // The message carries the ID's name, which shows which task has no
                    // subscription case.
                    throw new NotImplementedException(taskID.ToString());
            }
        }

        /// <summary>
        /// Treats the value as a delta. With progress 4 and Goal 5, a delta of +3 gives 5, and a
        /// negative delta stops at 0.
        /// </summary>
        private void ModifyProgress(int value)
        {
            Progress.Value = Mathf.Clamp(value + Progress.Value, 0, Goal);
        }
        
        /// <summary>
        /// Treats the value as an absolute count. The sentinel leaves progress untouched. With Goal
        /// 5, a value of 8 sets progress to 5.
        /// </summary>
        private void SetProgress(int value)
        {
            if(value == magicNumberForDoNothing) return;
            Progress.Value = Mathf.Clamp(value , 0, Goal);
        }
        
        /// <summary>
        /// Starts with a no-op handler so it can be invoked without a null check.
        /// </summary>
        public event Action OnCompleted = () => {};

        /// <summary>
        /// A no-op default, so Dispose does nothing harmful when SubscribeTask never ran. That
        /// happens with the parameterless constructor or a task that was complete when loaded.
        /// </summary>
        private EventManager.Disposer disposer = () => { };
        
        /// <summary>
        /// Stores the EventManager disposer for this subscription. Each selector result is passed
        /// to ModifyProgress as a delta.
        /// </summary>
        private void Progression<T>(Func<T, int> selectProgress)
        {
            disposer = EventManager.Subscribe<T>(x => ModifyProgress(selectProgress(x)));
        }
        
        /// <summary>
        /// Like Progression, except each result goes to SetProgress as an absolute value.
        /// </summary>
        private void SetProgression<T>(Func<T, int> setProgress)
        {
            disposer = EventManager.Subscribe<T>(x => SetProgress(setProgress(x)));
        }
        
        private bool isDisposed = false;
        
        /// <summary>
        /// The isDisposed flag makes repeated calls harmless. Completion, an explicit call and the
        /// finalizer can all reach Dispose, and only the first runs the disposer.
        /// </summary>
        public void Dispose()
        {
            if(!isDisposed)
            {
                disposer();
                isDisposed = true;
            }
        }
    }
}
