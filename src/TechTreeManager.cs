/*
 * Builds randomized tech trees and a set of tasks whose point rewards add up to the trees' index
 * count. It grants tech points when completed tasks are collected and takes one point for each
 * unlocked tech. On a fresh world, Start routes world-finished-loading to Initialize, which
 * creates trees and tasks. On a loaded save, OnDeserialized only reattaches handlers to the trees
 * and tasks that protobuf restored. Whichever handler runs first unsubscribes both, so only one
 * path runs per world. The tasks, techTrees and techPoints fields are the shared state written by
 * the ProtoMember attributes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using Smooth.Algebraics;
using Smooth.Delegates;

[ProtoContract]
public class TechTreeManager : MonoBehaviour
{
    [SerializeField]
    TechTree.TaskDescriptions taskDescriptions;

    [SerializeField]
    TechTree.TechTreeValues techValues;

    /// <summary>
    /// Starts with an empty handler so AddTask can raise the event without a null check.
    /// </summary>
    public event Action<TechTree.Task> OnTaskAdded = (a) => { };

    #region Notifiers
    [Header("Notifiers")]
    [SerializeField]
    [ProtoMember(4)]
    private Notifier completedTaskNotifier;

    [SerializeField]
    [ProtoMember(5)]
    private Notifier techPointsAvailableNotification;
    #endregion

    [ProtoMember(2)]
    private Reactive<TechTree.Points> techPoints = new Reactive<TechTree.Points>();

    [ProtoMember(1)]
    private List<TechTree.Task> tasks = new List<TechTree.Task>();

    [ProtoMember(3)]
    private List<TechTree.Tree> techTrees = new List<TechTree.Tree>();

    /// <summary>
    /// NonSerialized keeps this out of Unity's serializer, while ProtoMember 6 still writes it to
    /// the protobuf save.
    /// </summary>
    [NonSerialized]
    [ProtoMember(6)]
    public int totalPoints;

    #region Properties
    public TechTree.TaskDescriptions TaskDescriptions { get { return taskDescriptions; } }

    public TechTree.TechTreeValues TechValues { get { return techValues; } }

    public Reactive<TechTree.Points> TechPoints { get { return techPoints; } }

    public IEnumerable<TechTree.Task> Tasks { get { return tasks; } }

    public IEnumerable<TechTree.Tree> TechTrees { get { return techTrees; } }
    #endregion

    #region Properties
    /// <summary>
    /// Returns true when every node wrapper in every tree has at least one unlocked tech, and also
    /// when there are no trees or nodes.
    /// </summary>
    public bool AllTechsUnlocked
    {
        get
        {
            foreach(var tree in techTrees)
            {
                foreach(var wrapper in tree.techNodes)
                {
                    // A node counts as done as soon as any one of its alternative techs is
                    // unlocked.
                    bool oneResultIsUnlocked = false;
                    foreach(var tech in wrapper.techs)
                    {
                        if(tech.IsUnlocked) { oneResultIsUnlocked = true; }                        
                    }
                    if(!oneResultIsUnlocked) { return false; }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Returns true when no task of this type is incomplete, including when no task has this type.
    /// </summary>
    public bool AllTasksCompletedByType(TechTree.TaskType taskType)
    {
        foreach(var task in tasks)
        {
            if(task.TaskType == taskType && !task.Completed.Value)
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    private void Start()
    {
        Map.current.OnWorldFinishedLoading += Initialize;
        Map.current.OnWorldDeserializesationFinished += OnDeserialized;
    }

    /// <summary>
    /// The Unity object check skips unsubscribing when the map is already gone; tasks and tree
    /// handlers are still released.
    /// </summary>
    private void OnDestroy()
    {
        // Cleanup subscriptions
        if(Map.current)
        {
            Map.current.OnWorldFinishedLoading -= Initialize;
            Map.current.OnWorldDeserializesationFinished -= OnDeserialized;
        }
		Tasks.ForEach(t =>
		{
			t.Dispose();
		});
        foreach(var tree in techTrees)
        {
            tree.OnTechUnlocked -= OnAnyTechUnlocked;            
        }        
    }

    /// <summary>
    /// Trees must exist before SetupTasks, because the task reward budget is the sum of the trees'
    /// IndexCount.
    /// </summary>
    private void Initialize()
    {
        AddAnimalStartWords();

        SetUpTechTrees();
        SetupTasks();

        // Removing both handlers keeps OnDeserialized from also running for this world.
        Map.current.OnWorldFinishedLoading -= Initialize;
        Map.current.OnWorldDeserializesationFinished -= OnDeserialized;

       
        EventManager.Invoke(GameEvents.TechTreeEvent.TechTreesInitialized());
        Statistics.GetInstance().Data.numTechsInTree = TechTrees.Sum(t => t.TechCount);
    }

    /// <summary>
    /// Trees and tasks already come from the save, so no start words are chosen and no statistics
    /// are recorded here.
    /// </summary>
    private void OnDeserialized()
    {
        ReGenerateTechTrees();
        ReGenerateTasks();

        Map.current.OnWorldDeserializesationFinished -= OnDeserialized;
        Map.current.OnWorldFinishedLoading -= Initialize;

        EventManager.Invoke(GameEvents.TechTreeEvent.TechTreesInitialized());
    }

    /// <summary>
    /// Chooses two start words near the first city: one from the antelope or ostrich habitats and
    /// one from the hippo, hyena or lion habitats. One pooled list is cleared and reused for both
    /// passes. This assumes at least one city exists.
    /// </summary>
    private void AddAnimalStartWords()
    {
        City firstCity = Map.current.cities[0];

        List<Habitat> wideRangeAnimals = ListPool<Habitat>.Instance.Borrow();//antelope, ostrich
        wideRangeAnimals.AddRange(Map.current.antelopeHabitats);
        wideRangeAnimals.AddRange(Map.current.ostrichHabitats);
        AddClosestAnimalWord(wideRangeAnimals, firstCity);

        wideRangeAnimals.Clear();
        wideRangeAnimals.AddRange(Map.current.hippoHabitats);
        wideRangeAnimals.AddRange(Map.current.hyenaHabitats);
        wideRangeAnimals.AddRange(Map.current.lionHabitats);
        AddClosestAnimalWord(wideRangeAnimals, firstCity);

        ListPool<Habitat>.Instance.Release(wideRangeAnimals);
    }

    /// <summary>
    /// Only habitats on the first city's island qualify. The strict comparison keeps the first
    /// habitat found among equal distances. Word.All marks that none was found, which logs a
    /// warning instead of unlocking anything.
    /// </summary>
    private void AddClosestAnimalWord(List<Habitat> habitats, City firstCity)
    {
        if(habitats.Count == 0)
        {
            return;
        }

        float currentMin = float.MaxValue;
        Word animalWordToUnlock = Word.All;
        foreach(var habitat in habitats)
        {
            if(habitat.island == firstCity.island)
            {
                int dist = TileHelpers.Distance(habitat.centerTile, firstCity.centerTile);
                if(dist< currentMin)
                {
                    currentMin = dist;
                    animalWordToUnlock = habitat.AnimalValues.identityWord;
                }
            }
        }

        if(animalWordToUnlock != Word.All)
        {
            WordDiscovery.instance.SetWordToDiscovered(animalWordToUnlock, true);
            WordDiscovery.instance.SetWordAsStartWord(animalWordToUnlock);
        }
        else
        {
            Debug.LogWarning("Did not find a valid animal word to unlock as a start word.");
        }
    }

    /// <summary>
    /// Called after the native tech trees are created. Spawns the tasks.
    /// </summary>
    private void SetupTasks()
    {
        
        // Target for the total task reward. The final adjustment step makes the task rewards match
        // this sum as closely as it can.
        int languageTechCount = TechTrees.Sum(t => t.IndexCount);

        // Add the cultural tasks
        var culturalTasksThatAlwaysExist = taskDescriptions.Practical.permanent
            .Concat(taskDescriptions.Spiritual.permanent)
            .Concat(taskDescriptions.Dedication.permanent)
            .Concat(taskDescriptions.Ascendence.permanent);

        int point_reward_for_cultural_tasks_that_always_exist = culturalTasksThatAlwaysExist.Sum(t => (int)t.pointReward);

        foreach(TechTree.TaskDescription taskDescription in culturalTasksThatAlwaysExist)
        {
            AddTask(new TechTree.Task(taskDescription));
        }

        // Add a EASY and HARD critical ascendance task
        TechTree.TaskDescription criticalEasy = taskDescriptions.Ascendence.easy.RandomElement();
        TechTree.TaskDescription criticalHard = taskDescriptions.Ascendence.hard.RandomElement();
        int point_reward_for_critical_ascendence_tasks = (int)(criticalEasy.pointReward + criticalHard.pointReward);

        AddTask(new TechTree.Task(criticalEasy));
        AddTask(new TechTree.Task(criticalHard));

        // Points still to be handed out by optional tasks after the permanent and critical rewards
        // are subtracted.
        int pointsToGetByAddingOptionalTasks = languageTechCount - point_reward_for_cultural_tasks_that_always_exist - point_reward_for_critical_ascendence_tasks;
        
        // The remainder is split across the three optional categories: Practical, Spiritual and
        // Dedication. For example, 20 points gives ceil(6.67) = 7 per category. With an
        // easyHardTasksRatio of 0.4, easy gets round(2.8) = 3 and hard gets 4.
        int averagePointsForOptionalTasks = Mathf.CeilToInt(pointsToGetByAddingOptionalTasks / (float)3);
        
        int maxPointsForEasyTasks = Mathf.RoundToInt(averagePointsForOptionalTasks * taskDescriptions.easyHardTasksRatio);
        int maxPointsForHardTasks = averagePointsForOptionalTasks - maxPointsForEasyTasks;

        Func<TechTree.TaskDescription, int> pointRewardOf = t => (int)t.pointReward;

        // Each FillUp picks shuffled descriptions within a budget. Each later step's budget is its
        // easy or hard share plus the leftover (_2) from the option passed in, or no extra when
        // that option is empty.
        List<Smooth.Algebraics.Tuple<TechTree.TaskDescription, int>> optionalTasks = FillUp(maxPointsForEasyTasks, taskDescriptions.Practical.easy.ShuffleEnumerable())
            .ContinueWith(t => FillUp((t.isSome ? t.value._2 : 0) + maxPointsForHardTasks, taskDescriptions.Practical.hard.ShuffleEnumerable()))
            .ContinueWith(t => FillUp((t.isSome ? t.value._2 : 0) + maxPointsForEasyTasks, taskDescriptions.Spiritual.easy.ShuffleEnumerable()))
            .ContinueWith(t => FillUp((t.isSome ? t.value._2 : 0) + maxPointsForHardTasks, taskDescriptions.Spiritual.hard.ShuffleEnumerable()))
            .ContinueWith(t => FillUp((t.isSome ? t.value._2 : 0) + maxPointsForEasyTasks, taskDescriptions.Dedication.easy.ShuffleEnumerable()))
            .ContinueWith(t => FillUp((t.isSome ? t.value._2 : 0) + maxPointsForHardTasks, taskDescriptions.Dedication.hard.ShuffleEnumerable()))
            .ToList();

        int optionalTasksPointReward = optionalTasks.Sum(t => { var text = t._1; return (int)text.pointReward; });

        int point_reward_for_tasks = point_reward_for_cultural_tasks_that_always_exist + point_reward_for_critical_ascendence_tasks + optionalTasksPointReward;

        foreach (var task in optionalTasks)
        {
            AddTask(new TechTree.Task(task._1));
        }

        // Positive means the tasks overshoot the target and negative means they fall short. For
        // example, a target of 30 with 32 points of tasks gives 2, so two of the highest-reward
        // tasks lose one point.
        int adjustment = point_reward_for_tasks - languageTechCount;

        if (adjustment > 0)
        {
            // Only tasks worth more than 1 are lowered, so no reward reaches 0. Shuffling before
            // the stable sort breaks ties at random. Take limits each task to one point of change.
            tasks
                .Where(t => t.PointReward > 1).ShuffleEnumerable()
                .OrderByDescending(t => t.PointReward)
                .Take(adjustment)
                .ForEach(t => --t.PointReward);
        }
        else
        {
            // When short, the lowest-reward tasks (ties shuffled) each gain one point.
            tasks
                .ShuffleEnumerable()
                .OrderBy(t => t.PointReward)
                .Take(Mathf.Abs(adjustment))
                .ForEach(t => ++t.PointReward);
        }

        // The permanent Ascendance task's goal is set to the number of non-Ascendance tasks.
        tasks.FirstOrDefault(t => t.TaskType == TechTree.TaskType.Ascendance && t.Difficulty == TechTree.TaskDifficulty.Permanent).ToOption().ForEach(t => t.Goal = tasks.Where(t_ => t_.TaskType != TechTree.TaskType.Ascendance).Count());                
    }


    /// <summary>
    /// Scan carries the remaining budget, starting from maxPoints, and pairs each description with
    /// the budget left after its reward. Skip(1) drops the seed pair. TakeWhile stops at the first
    /// description that would go below zero, even if a later, cheaper one would fit. For example, a
    /// budget of 5 with rewards 2, 2, 3 yields the first two and leaves 1.
    /// </summary>
    public static IEnumerable<Smooth.Algebraics.Tuple<TechTree.TaskDescription, int>> FillUp(int maxPoints, IEnumerable<TechTree.TaskDescription> tasks)
    {
        return tasks
            .Scan(Smooth.Algebraics.Tuple.Create<TechTree.TaskDescription, int>(default(TechTree.TaskDescription), maxPoints), (acc, item) => Smooth.Algebraics.Tuple.Create(item, acc._2 - (int)item.pointReward))
            .Skip(1)
            .TakeWhile(t => t._2 >= 0);
    }


    /// <summary>
    /// Restored tasks need the same one-shot completion handler that AddTask attaches, because
    /// event subscriptions are not part of the save.
    /// </summary>
    private void ReGenerateTasks()
    {
        foreach(var task in tasks)
        {
            task.OnDeserialized();
            Action onCompleted = null;
            onCompleted = () =>
            {
                ++completedTaskNotifier.Notifications;
                SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.teachingsTaskCompleted, 1f);
                EventManager.Invoke(GameEvents.TechTreeEvent.TaskCompleted(task));
                SteamAchievements.OnTaskCompleted.SafeInvoke();
                // The handler removes itself, so the completion feedback fires at most once per
                // task.
                task.OnCompleted -= onCompleted;
            };
            task.OnCompleted += onCompleted;
        }
    }

    /// <summary>
    /// Adds a task for the first description in the list whose reward matches, taking it out via
    /// TakeAt. Returns false when no reward matches.
    /// </summary>
    private bool AddTeachingByReward(List<TechTree.TaskDescription> list, int pointReward)
    {
        for(int i = 0; i < list.Count; ++i)
        {
            if(list[i].pointReward == pointReward)
            {
                var item = list.TakeAt(i);
                AddTask(new TechTree.Task(item));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Appends the task, announces it, and wires completion feedback.
    /// </summary>
    public void AddTask(TechTree.Task task)
    {
        tasks.Add(task);
        OnTaskAdded(task);

        Action onCompleted = null;
        onCompleted = () =>
        {
            // This count goes back down in CollectTechPointsFromCompletedTask, so it tracks
            // completed tasks whose points are not yet collected.
            ++completedTaskNotifier.Notifications;
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.teachingsTaskCompleted, 1f);
            EventManager.Invoke(GameEvents.TechTreeEvent.TaskCompleted(task));
            SteamAchievements.OnTaskCompleted.SafeInvoke();
            task.OnCompleted -= onCompleted;
        };
        task.OnCompleted += onCompleted;
    }

    /// <summary>
    /// Used when a task is completed, as feedback is displayed to the user in the TasksUI. Updates the notifier.
    /// </summary>
    /// <param name="task"></param>
    public void CollectTechPointsFromCompletedTask(TechTree.Task task)
    {
        // Points are credited only for a task that is in this manager's list and already
        // completed. The notifier is refreshed in every case.
        if(Tasks.Where(t => t.Completed.Value).Contains(task))
        {
            techPoints.Value += (TechTree.Points)task.PointReward;
            totalPoints += task.PointReward;
            --completedTaskNotifier.Notifications;
        }
        UpdateTechTreeNotifier();
    }

    public void UpdateTechTreeNotifier()
    {
        // The available-points badge mirrors the current point balance.
        techPointsAvailableNotification.Notifications = techPoints.Value.value;
    }

    /// <summary>
    /// Spawns the native tech trees.
    /// </summary>
    private void SetUpTechTrees()
    {
        // The two trees are created in this fixed order, and both get the unlock handler.
        CreateAndAddTree(techValues.followerAnimalsTechTree);
        CreateAndAddTree(techValues.biomesResourcesTechTree);

        foreach(var tree in techTrees)
        {
            tree.OnTechUnlocked += OnAnyTechUnlocked;
        }
    }

    /// <summary>
    /// Only handlers are reattached here; the tree contents come from the save.
    /// </summary>
    private void ReGenerateTechTrees()
    {                
        foreach(var tree in techTrees)
        {
            tree.OnTechUnlocked += OnAnyTechUnlocked;            
        }
    }

    /// <summary>
    /// Builds a copy of the tier layout in which each tier keeps its own techs in a random order.
    /// Only bonus and word are copied into the new descriptions.
    /// </summary>
    private void CreateAndAddTree(TechTree.TechTier[] techTiers)
    {
        TechTree.TechTier[] techArray = new TechTree.TechTier[techTiers.Length];

        List<List<int>> indexLists = new List<List<int>>();

        foreach(int i in Enumerable.Range(0, techTiers.Length))
        {
            // One index list per tier. Drawn indices are removed, so each description is used at
            // most once in its tier.
            List<int> indices = techTiers[i].techs.GetIndicesAsEnumerable().ToList();
            indexLists.Add(indices);
        }

        foreach(int i in Enumerable.Range(0, techArray.Length))
        {
            List<TechTree.TechDescriptions> techs = new List<TechTree.TechDescriptions>();
            TechTree.TechTier tier = new TechTree.TechTier();

            int numElements = techTiers[i].techs.Count;

            foreach(int x in Enumerable.Range(0, numElements))
            {
                List<int> indexList = indexLists[i];
                // Random.Range with integers excludes the upper bound. With 3 indices left it
                // returns 0 to 2, and after removal the next draw picks from the remaining 2.
                int randomRangeValue = UnityEngine.Random.Range(0, indexList.Count);
                int techVectorIndex = indexList[randomRangeValue];
                TechTree.TechDescriptions t = techTiers[i].techs[techVectorIndex];
                TechTree.TechDescriptions a = new TechTree.TechDescriptions()
                {
                    bonus = t.bonus,
                    word = t.word
                };

                indexList.RemoveAt(randomRangeValue);

                techs.Add(a);
            }

            // Assigning tech and initializing properties
            tier.techs = new List<TechTree.TechDescriptions>();

            tier.techs.AddRange(techs);

            techArray[i] = tier;
        }

        // The finished tiers and the shared techValues are handed to Tree.Create, and the result
        // is appended to techTrees.
        techTrees.Add(TechTree.Tree.Create(techArray, techValues));
    }

    /// <summary>
    /// Callback for when a tech is unlocked.
    /// </summary>
    /// <param name="tech"></param>
    private void OnAnyTechUnlocked(TechTree.Tech tech)
    {
        // Remove cost
        techPoints.Value -= 1;
        // Every unlock costs one point. Word.All marks a tech that reveals no word.
        if(tech.word != Word.All)
        {
            WordDiscovery.instance.SetWordToDiscovered(tech.word, false);
        }
        EventManager.Invoke(GameEvents.TechTreeEvent.TechUnlocked(tech));
    }

    public void AddBonusOnLoad(TechTree.Tech tech)
    {
        // Forwards the tech to the TechBonus component on the same GameObject.
        this.GetComponent<TechBonus>().OnTechUnlocked(tech);
    }

    /// <summary>
    /// Goes through the same path as a fresh world, creating both trees again and subscribing their
    /// unlock handlers.
    /// </summary>
    public void BuildTechTrees()
    {
        SetUpTechTrees();
    }

    public void ClearTechTrees()
    {
        // Only empties the list; the point balance and tasks stay as they are.
        techTrees.Clear();
    }

    public void ModifyPoints(int amount)
    {
        // Adds to the balance directly; a negative amount subtracts.
        techPoints.Value += amount;        
    }

}
