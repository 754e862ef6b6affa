/*
 * Turns the map's commandments into priority changes on one follower's TaskQueue. AddPriorities
 * walks the commandment list and drops spent ones. It also drops ones the home city dislikes while
 * it does not believe in the player. Every other commandment goes through Interpret, which checks
 * the condition and picks a handler by verb. Each handler maps the target Word to one or more
 * tasks: raises carry the foundation, and lowerings carry the negated amount and, mostly,
 * Reason.Commandment. ForbidNegativeCommandments is a separate pass that nets applicable
 * commandments by verb and target and pushes each surviving negative one through
 * DeprioritizeNegativeActionTarget at infinite priority.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Smooth.Pools;
using Sylatro.Actions;

namespace Sylatro
{
    /// <summary>
    /// Holds no state of its own. Everything it reads or changes comes from the passed TaskQueue,
    /// the follower, its home city, the follower's map and the CommandmentManager singleton.
    /// </summary>
    static class CommandmentInterpreter
    {
        /// <summary>
        /// Scales secondary or broader effects below the main one. With a priority of 10, building
        /// a mine gets 6 while mining gets 10, so mining outranks building a new mine when both are
        /// possible. It also sets the general boost in the Old and MiddleAged branches and the
        /// broad lowering in NotMigrate and NotDistribute.
        /// </summary>
        const float LowerPrioMultiplier = 0.6f;

        /// <summary>
        /// Only adds to whatever priorities the queue already holds and never resets them. If it is
        /// called twice on the same queue, every commandment's effect is applied twice.
        /// Commandments are handled in list order, and each accepted one goes straight into
        /// Interpret.
        /// </summary>
        public static void AddPriorities(TaskQueue actions, Follower follower)
        {
            // The same map-wide list is read for every follower. Which commandments apply to this
            // follower is decided later, by the condition check in Interpret.
            var commandments = follower.map.cmdManager.commandments;
            // Records whether any commandment was refused during this pass. It is read once, after
            // the loop, to decide whether the refusal thought should be cleared.
            bool disliked = false;
            for(int i = 0; i < commandments.Count; i++)
            {
                var commandment = commandments[i];
                // A spent commandment is skipped before its liked state is asked for. It gives no
                // priority, triggers no refusal and is not judged.
                if(commandment.IsLifeForceSpent) continue;
                // The liked state belongs to the home city's faith, not to the follower, so every
                // follower of one city gets the same answer for a commandment. The call is made
                // for every unspent commandment, before belief is checked.
                var likedState = follower.homeCity.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(commandment);
                // Refusal needs both conditions. A city that believes in the player follows even a
                // disliked commandment, and any state other than Disliked always goes on to
                // Interpret.
                if(likedState == CityFaith.CommandmentLikeState.Disliked && !follower.homeCity.cProps.faith.BelievesInPlayer)
                {
                    disliked = true;
                    // This fires once for each refused commandment in the pass. With two disliked
                    // commandments, TriggerThought is called twice.
                    follower.thoughtCollection.TriggerThought(ThoughtTrigger.RefuseFollowingCommandment);
                }
                else
                {
                    // A commandment not yet interpreted gets the fixed commandmentPrio. Later
                    // passes draw a fresh random value from associationPrio on each call, so the
                    // same commandment can weigh differently from tick to tick. Nothing in this
                    // method sets HasBeenInterpreted.
                    var firstTime = !commandment.HasBeenInterpreted;
                    Interpret(actions, follower, commandment, firstTime ? Values.commandment.commandmentPrio : Values.commandment.associationPrio.RandomValue());
                }
            }
            // The refusal thought is cleared only when no commandment was refused in this pass. So
            // the thought stays up exactly as long as at least one refusal keeps recurring.
            if(!disliked) follower.thoughtCollection.UnTriggerThought(ThoughtTrigger.RefuseFollowingCommandment);
        }

        /// <summary>
        /// Uses the commandment's CurrentFoundation, meaning its condition, verb and target, and
        /// passes the given priority unchanged to the verb handler. The handler decides signs and
        /// scaling.
        /// </summary>
        static void Interpret(TaskQueue actions, Follower follower, Commandment commandment, float priority)
        {
            var foundation = commandment.CurrentFoundation;
            // A follower for whom the condition does not hold gets nothing from this commandment.
            // The check happens before any verb handling.
            if(!follower.IsApplicable(foundation.condition)) return;
            switch(foundation.action)
            {
                case Verb.Produce                   : Produce                   (actions, follower, foundation, priority); break;
                case Verb.NotProduce                : NotProduce                (actions, follower, foundation, priority); break;
                case Verb.Consume                   : Consume                   (actions, follower, foundation, priority); break;
                case Verb.NotConsume                : NotConsume                (actions, follower, foundation, priority); break;
                case Verb.Migrate                   : Migrate                   (actions, follower, foundation, priority); break;
                case Verb.NotMigrate                : NotMigrate                (actions, follower, foundation, priority); break;
                case Verb.Destroy                   : Destroy                   (actions, follower, foundation, priority); break;
                case Verb.NotDestroy                : NotDestroy                (actions, follower, foundation, priority); break;
                case Verb.Distribute                : Distribute                (actions, follower, foundation, priority); break;
                case Verb.NotDistribute             : NotDistribute             (actions, follower, foundation, priority); break;
                case Verb.Praise                    : Praise                    (actions, follower, foundation, priority); break;
                case Verb.NotPraise                 : NotPraise                 (actions, follower, foundation, priority); break;
                // These six verbs are accepted silently and change none of this follower's tasks,
                // so unlike an unknown verb they log no error.
                case Verb.War                       :
                case Verb.NotWar                    :
                case Verb.Alliance                  :
                case Verb.NotAlliance               :
                case Verb.Trade                     :
                case Verb.NotTrade                  : break;
                // Any verb not listed logs an error with the follower as context and adds no
                // priority. A newly added Verb value lands here until it gets a case.
                default                             : Debug.LogErrorFormat(follower, "Unimplemented verb: {0}", foundation.action); break;
            }
        }

        /// <summary>
        /// Reuses the negative-verb handlers to forbid a verb and target pair outright. It builds a
        /// fresh foundation instead of using a commandment's own.
        /// </summary>
        static void DeprioritizeNegativeActionTarget(TaskQueue actions, Follower follower, Verb action, Word target)
        {
            // The condition is Word.Unassigned, and this method does no condition check of its
            // own. The caller has already filtered by each commandment's condition while counting.
            var foundation = new CommandmentFoundation(Word.Unassigned, action, target);
            // Each Not handler negates this, so the task it lowers gets negative infinity. Scaling
            // by LowerPrioMultiplier keeps it infinite. A handler that raises a counter task
            // passes +priority on, so that task gets positive infinity; for example NotProduce
            // Hungry raises eat by infinity.
            var priority = float.PositiveInfinity;
            switch(foundation.action)
            {
                case Verb.NotProduce                : NotProduce                (actions, follower, foundation, priority); break;
                case Verb.NotConsume                : NotConsume                (actions, follower, foundation, priority); break;
                case Verb.NotMigrate                : NotMigrate                (actions, follower, foundation, priority); break;
                case Verb.NotDestroy                : NotDestroy                (actions, follower, foundation, priority); break;
                case Verb.NotDistribute             : NotDistribute             (actions, follower, foundation, priority); break;
                case Verb.NotPraise                 : NotPraise                 (actions, follower, foundation, priority); break;
                case Verb.NotWar                    :
                case Verb.NotAlliance               :
                case Verb.NotTrade                  : break;
                // Any verb outside the six handled negative ones, including a positive verb, logs
                // this error and changes nothing.
                default                             : Debug.LogErrorFormat(follower, "VetoActionTarget: Unimplemented verb {0}", foundation.action); break;
            }
        }

        #region commandment verbs
        /// <summary>
        /// For a positive Produce, most target words raise both the task's general priority and its
        /// priority for that specific target. The general raise makes the task more likely overall;
        /// the target raise steers it toward the named biome or animal.
        /// </summary>
        static void Produce(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Savannah                  :
                // All three biome words drive terraforming, with the word itself as the favoured
                // target.
                case Word.Jungle                    : actions.terraform.AddPriority(priority, foundation);
                                                      actions.terraform.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Antelope                  :
                // Friendly and dangerous animals feed into separate tasks, so one animal group's
                // priority does not spill into the other.
                case Word.Ostrich                   : actions.feedFriendly.AddPriority(priority, foundation);
                                                      actions.feedFriendly.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Lion                      :
                case Word.Hyena                     :
                case Word.Hippo                     : actions.feedDangerous.AddPriority(priority, foundation);
                                                      actions.feedDangerous.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Young                     :
                // Young and Birth both raise reproduction. No target priority is set here, so
                // reproduction is favoured in general.
                case Word.Birth                     : actions.reproduce.AddPriority(priority, foundation);
                                                      break;
                // Beside the general raise for killing a follower, every follower age gets a small
                // target priority. The task then has targets to weigh, even though no single age
                // is named.
                case Word.Death                     : actions.killFollower.AddPriority(priority, foundation);
                                                      actions.killFollower.AddSmallPrioToAllFollowerAges();
                                                      break;
                // Raises fasting and lowers eating by the same amount. With priority 10, fast goes
                // up by 10 and eat goes down by 10. The lowering is tagged with Reason.Commandment
                // instead of the foundation.
                case Word.Hungry                    : actions.fast.AddPriority(priority, foundation);
                                                      actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // The mirror of Hungry: eating goes up and fasting goes down by the same amount.
                case Word.Overfed		            : actions.eat.AddPriority(priority, foundation);
                                                      actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
	            // Mining gets the full priority and building a mine gets 0.6 of it. With priority
	            // 10 that is 10 and 6. The same pattern is used for Gems, Gold and the two
	            // obsidian words.
	            case Word.Metals		            : actions.buildMetalMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      actions.mineMetal.AddPriority(priority, foundation);
                                                      break;
	            case Word.Gems			            : actions.buildGemMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      actions.mineGem.AddPriority(priority, foundation);
                                                      break;
	            case Word.Gold			            : actions.buildGoldMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      actions.mineGold.AddPriority(priority, foundation);
                                                      break;
	            // Obsidian and Volcanic share one branch, so both words favour the obsidian mine
	            // and obsidian mining.
	            case Word.Obsidian		            :
	            case Word.Volcanic		            : actions.buildObsidianMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      actions.mineObsidian.AddPriority(priority, foundation);
                                                      break;
                // Only followers younger than retirementAge get doNothing raised. At or past that
                // age this word has no effect on them.
                case Word.Old                       : if(follower.age < follower.retirementAge)
                                                          actions.doNothing.AddPriority(priority, foundation);
                                                      break;
                // Only followers younger than adulthoodAge get doNothing raised. Adults are
                // unaffected.
                case Word.MiddleAged                : if(follower.age < follower.adulthoodAge)
                                                          actions.doNothing.AddPriority(priority, foundation);
                                                      break;
                // Farming gets the full priority and building a farm gets 0.6 of it. With priority
                // 10 that is 10 and 6.
                case Word.Farm                      : actions.buildFarm.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      actions.farm.AddPriority(priority, foundation);
                                                      break;
                case Word.Socialise                 : actions.socialise.AddPriority(priority, foundation);
                                                      break;
                // All three water words map to feeding fish, with no per-target priority.
                case Word.Fish                      :
                case Word.Ocean                     :
                case Word.Coast                     : actions.feedFish.AddPriority(priority, foundation);
                                                      break;
                case Word.Berries                   : actions.pickBerries.AddPriority(priority, foundation);
                                                      break;
                // Words without a case here, such as Food or Wealth, log an error and add nothing.
                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// Mostly mirrors Produce with negated amounts tagged Reason.Commandment. For biome and
        /// animal words it lowers only the target priority, so the task stays available for other
        /// targets. Forbidding desert still leaves terraforming toward jungle untouched.
        /// </summary>
        static void NotProduce(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Savannah                  :
                // Only the named biome's target priority drops. The general terraform priority is
                // left as it is.
                case Word.Jungle                    : actions.terraform.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Antelope                  :
                case Word.Ostrich                   : actions.feedFriendly.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Lion                      :
                case Word.Hyena                     :
                case Word.Hippo                     : actions.feedDangerous.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Young                     :
                // Young and Birth both lower reproduction as a whole, because reproduction has no
                // per-target priority here.
                case Word.Birth                     : actions.reproduce.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Death                     : actions.killFollower.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // Reverses the Produce case: fasting goes down and eating goes up. The raise keeps
                // the foundation as its reason.
                case Word.Hungry                    : actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      actions.eat.AddPriority(priority, foundation);
                                                      break;
                case Word.Overfed		            : actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      actions.fast.AddPriority(priority, foundation);
                                                      break;
                // Mining is lowered by the full amount and building a mine by 0.6 of it. With
                // priority 10 that is -10 and -6.
                case Word.Metals                    : actions.mineMetal        .AddPriority(-priority,                                       FollowerOrder.Reason.Commandment);
                                                      actions.buildMetalMine   .AddPriority(-priority * LowerPrioMultiplier,                FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Gems                      : actions.mineGem          .AddPriority(-priority,                                       FollowerOrder.Reason.Commandment);
                                                      actions.buildGemMine     .AddPriority(-priority * LowerPrioMultiplier,                 FollowerOrder.Reason.Commandment);
	                                                  break;
                case Word.Gold                      : actions.mineGold         .AddPriority(-priority,                                       FollowerOrder.Reason.Commandment);
                                                      actions.buildGoldMine    .AddPriority(-priority * LowerPrioMultiplier,                 FollowerOrder.Reason.Commandment);
	                                                  break;
	            case Word.Obsidian		            :
	            // Unlike the other mine words, both obsidian mining and building an obsidian mine
	            // get the full negative amount, with no 0.6 factor.
	            case Word.Volcanic		            : actions.mineObsidian     .AddPriority(-priority,                                       FollowerOrder.Reason.Commandment);
                                                      actions.buildObsidianMine.AddPriority(-priority          ,                            FollowerOrder.Reason.Commandment);
	                                                  break;
                // For followers younger than retirementAge, this lowers doing nothing and raises
                // every task by 0.6 of the priority. With priority 10, every task except doNothing
                // ends 6 higher. Older followers are left untouched.
                case Word.Old                       : if(follower.age < follower.retirementAge)
                                                      {
                                                          actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                          // This adds to every task in allTasks, including
                                                          // doNothing for a finite priority, so doNothing ends at -0.4 of the
                                                          // priority. With priority 10 that is -10 + 6 = -4.
                                                          foreach(var action in actions.allTasks)
                                                              if(!float.IsInfinity(priority) || !ReferenceEquals(action, actions.doNothing))
                                                                  action.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                          // After the general boost, each task that picks
                                                          // targets gets a small priority across its whole
                                                          // target set. These sets are friendly, dangerous or
                                                          // all animals, every follower age, or the standard
                                                          // biomes, instead of one named target, so the
                                                          // boosted tasks have somewhere to aim.
                                                          actions.huntFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.huntDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.destroyAnimals        .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.scareOffAnimals       .AddSmallPrioToAllAnimals();
                                                          actions.killFollower          .AddSmallPrioToAllFollowerAges();
                                                          actions.eatFollower           .AddSmallPrioToAllFollowerAges();
                                                          actions.terraform             .AddSmallPrioToStandardBiomes();
                                                      }
                                                      break;
                // Same pattern as Old, but the gate is being younger than adulthoodAge instead of
                // retirementAge.
                case Word.MiddleAged                : if(follower.age < follower.adulthoodAge)
                                                      {
                                                          actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                          // The test fails only when the priority is infinite
                                                          // and the task is doNothing. A finite priority also
                                                          // raises doNothing, which yields the net shown in
                                                          // the Old branch. Under the infinite forbid,
                                                          // doNothing is skipped so that it does not get
                                                          // positive infinity on top of the negative infinity
                                                          // it just received, while every other task gets
                                                          // positive infinity.
                                                          foreach(var action in actions.allTasks)
                                                              if(!float.IsInfinity(priority) || !ReferenceEquals(action, actions.doNothing))
                                                                  action.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                          actions.huntFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.huntDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.destroyAnimals        .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.scareOffAnimals       .AddSmallPrioToAllAnimals();
                                                          actions.killFollower          .AddSmallPrioToAllFollowerAges();
                                                          actions.eatFollower           .AddSmallPrioToAllFollowerAges();
                                                          actions.terraform             .AddSmallPrioToStandardBiomes();
                                                      }
                                                      break;
                // Building a farm is lowered by 0.6 of the priority and farming by the full
                // amount. With priority 10 that is -6 and -10.
                case Word.Farm                      : actions.buildFarm.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                                                      actions.farm.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Socialise                 : actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Fish                      :
                case Word.Ocean                     :
                // All three water words lower feeding fish as a whole.
                case Word.Coast                     : actions.feedFish.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // Only picking berries is lowered. Planting berries is handled by the Distribute
                // verbs.
                case Word.Berries                   : actions.pickBerries.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }

        }

        /// <summary>
        /// For Consume, biome words and follower-state words all raise eating followers, with the
        /// word as target. Animals raise hunting, and the remaining words mostly go to eating,
        /// monuments or socialising.
        /// </summary>
        static void Consume(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Savannah                  :
                // Biome words do not touch terraforming under this verb. They raise eatFollower,
                // keyed by the biome word, just like the follower-state words below.
                case Word.Jungle                    : actions.eatFollower.AddPriority(priority, foundation);
                                                      actions.eatFollower.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Antelope                  :
                // Friendly animals are hunted through huntFriendly and dangerous ones through
                // huntDangerous, each aimed at the named animal.
                case Word.Ostrich                   : actions.huntFriendly.AddPriority(priority, foundation);
                                                      actions.huntFriendly.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Lion                      :
                case Word.Hyena                     :
                case Word.Hippo                     : actions.huntDangerous.AddPriority(priority, foundation);
                                                      actions.huntDangerous.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Overfed                   :
                case Word.Hungry                    :
                case Word.Young                     :
                case Word.Old                       :
                case Word.Birth                     :
                case Word.Death                     :
                case Word.Ocean                     :
                case Word.Coast                     :
                case Word.Volcanic                  :
                // Each of these words raises eating followers in general and also adds a target
                // priority under that same word.
                case Word.MiddleAged                : actions.eatFollower.AddPriority(priority, foundation);
                                                      actions.eatFollower.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                // Hunting is raised only when FollowerHunt.GetMetalCost, given this follower and
                // the storage's metals per follower, comes out above zero. Building expertise is
                // raised in every case. Dangerous hunting gets 0.6 of the friendly amount: with
                // priority 10 that is 10 and 6. Both hunts then get small priorities across their
                // animal groups.
                case Word.Metals                    : var mine = FollowerHunt.GetMetalCost(follower, follower.homeCity.cProps.storage.GetMetalsPerFollower()) > 0;
                                                      if(mine)
                                                      {
                                                          actions.huntFriendly.AddPriority(priority, foundation);
                                                          actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                                                          actions.huntDangerous.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                          actions.huntDangerous.AddSmallPrioToDangerousAnimals();
                                                      }
                                                      actions.buildExpertise.AddPriority(priority, foundation);
	                                                  break;
                // Without a monument project, nothing happens. The null test guards the
                // GetCostByResource call, and the monument is favoured only when the project
                // actually costs gems. Gold and Obsidian follow the same rule with their own
                // resource.
                case Word.Gems                      : if(follower.homeCity.cProps.monument.buildingProject != null)
                                                      {
                                                          var need = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gems) > 0;
                                                          if(need) actions.buildMonument.AddPriority(priority, foundation);
                                                      }
	                                                  break;
                case Word.Gold                      : if(follower.homeCity.cProps.monument.buildingProject != null)
                                                      {
                                                          var need = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gold) > 0;
                                                          if(need) actions.buildMonument.AddPriority(priority, foundation);
                                                      }
	                                                  break;
                case Word.Obsidian                  : if(follower.homeCity.cProps.monument.buildingProject != null)
                                                      {
                                                          var need = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Obsidian) > 0;
                                                          if(need) actions.buildMonument.AddPriority(priority, foundation);
                                                      }
	                                                  break;
                // Farm and Berries both simply raise eating. Neither raises farming nor picking.
                case Word.Farm                      :
	                case Word.Berries                   : actions.eat.AddPriority(priority, foundation);
	                                                  break;
                case Word.Socialise                 : actions.socialise.AddPriority(priority, foundation);
                                                      break;
                // Consuming fish raises fishing at sea. Produce and Distribute map Fish to feeding
                // fish instead.
                case Word.Fish                      : actions.fishAtSea.AddPriority(priority, foundation);
                                                    break;

                // Words with no case here, such as Food or Wealth, log an error and add nothing.
                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// Mirrors Consume with negated amounts. For follower-state, biome and animal words, only
        /// the per-target priority is lowered, and the general eatFollower and hunting priorities
        /// are left alone.
        /// </summary>
        static void NotConsume(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Overfed                   :
                case Word.Hungry                    :
                case Word.Young                     :
                case Word.Old                       :
                case Word.Birth                     :
                case Word.Death                     :
                case Word.Savannah                  :
                case Word.Jungle                    :
                case Word.Ocean                     :
                case Word.Coast                     :
                case Word.Volcanic                  :
                // This lowers eating followers only for the named word's target. It passes no
                // foundation.
                case Word.MiddleAged                : actions.eatFollower.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Antelope                  :
                case Word.Ostrich                   : actions.huntFriendly.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Lion                      :
                case Word.Hyena                     :
                case Word.Hippo                     : actions.huntDangerous.AddTargetPriority(foundation.target, -priority);
                                                      break;
                // Uses the same GetMetalCost gate as Consume. Here both hunts drop by the full
                // amount, without the 0.6 factor Consume applies to dangerous hunting. Building
                // expertise is lowered regardless of the gate.
                case Word.Metals                    : if(FollowerHunt.GetMetalCost(follower, follower.homeCity.cProps.storage.GetMetalsPerFollower()) > 0)
                                                      {
                                                          actions.huntFriendly.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                          actions.huntDangerous.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      }
                                                      actions.buildExpertise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  break;
                // Mirrors the monument check in Consume. The lowering happens only when a project
                // exists and needs gems; Gold and Obsidian below follow the same rule.
                case Word.Gems                      : if(follower.homeCity.cProps.monument.buildingProject != null)
                                                      {
                                                          var need = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gems) > 0;
                                                          if(need) actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      }
	                                                  break;
                case Word.Gold                      : if(follower.homeCity.cProps.monument.buildingProject != null)
                                                      {
                                                          var need = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gold) > 0;
                                                          if(need) actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      }
	                                                  break;
                case Word.Obsidian                  : if(follower.homeCity.cProps.monument.buildingProject != null)
                                                      {
                                                          var need = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Obsidian) > 0;
                                                          if(need) actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      }
	                                                  break;
                case Word.Farm                      :
                // Eating is lowered and fasting raised by the same amount. With priority 10 that
                // is -10 for eat and +10 for fast.
                case Word.Berries                   : actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      actions.fast.AddPriority(priority, foundation);
	                                                  break;
                case Word.Socialise                 : actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // Only fishing at sea is lowered. Feeding fish is left to the Produce and
                // Distribute verbs.
                case Word.Fish                      : actions.fishAtSea.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                    break;

                // Words with no case here log an error and add nothing.
                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// Destroy maps follower words to killing followers and animal words to destroying animals,
        /// each with a target priority. Resource words destroy the matching mine, and Farm, Fish
        /// and Berries raise their own destroy tasks.
        /// </summary>
        static void Destroy(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Overfed                   :
                case Word.Hungry                    :
                case Word.Young                     :
                case Word.Old                       :
                case Word.Birth                     :
                case Word.Death                     :
                case Word.Savannah                  :
                case Word.Jungle                    :
                case Word.Ocean                     :
                case Word.Coast                     :
                case Word.Volcanic                  :
                // Biome words join the follower-state words here, so they raise killing followers
                // with the word as target.
                case Word.MiddleAged                : actions.killFollower.AddPriority(priority, foundation);
                                                      actions.killFollower.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Antelope                  :
                case Word.Lion                      :
                case Word.Ostrich                   :
                case Word.Hyena                     :
                // All five animals, friendly and dangerous alike, go through the single
                // destroyAnimals task.
                case Word.Hippo                     : actions.destroyAnimals.AddPriority(priority, foundation);
                                                      actions.destroyAnimals.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Metals                    : actions.destroyMetalMine.AddPriority(priority, foundation);
	                                                  break;
                case Word.Gems                      : actions.destroyGemMine.AddPriority(priority, foundation);
	                                                  break;
                case Word.Gold                      : actions.destroyGoldMine.AddPriority(priority, foundation);
	                                                  break;
                // Only the Obsidian word has a case here. Volcanic is handled as a follower target
                // in the group above.
                case Word.Obsidian                  : actions.destroyObsidianMine.AddPriority(priority, foundation);
	                                                  break;
                case Word.Farm                      : actions.destroyFarm.AddPriority(priority, foundation);
	                                                  break;
                // Destroying socialising lowers the socialise task instead of raising a destroy
                // task.
                case Word.Socialise                 : actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Fish                      : actions.destroyFish.AddPriority(priority, foundation);
                                                    break;
                case Word.Berries                   : actions.destroyBerries.AddPriority(priority, foundation);
	                                                  break;

                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// NotDestroy lowers only per-target priorities for follower and animal words, passing the
        /// foundation along. Resource words lower the matching destroy task as a whole.
        /// </summary>
        static void NotDestroy(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Overfed                   :
                case Word.Hungry                    :
                case Word.Young                     :
                case Word.Old                       :
                case Word.Birth                     :
                case Word.Death                     :
                case Word.Savannah                  :
                case Word.Jungle                    :
                case Word.Ocean                     :
                case Word.Coast                     :
                case Word.Volcanic                  :
                // Only the named target's kill priority drops. The general killFollower priority
                // is not changed.
                case Word.MiddleAged                : actions.killFollower.AddTargetPriority(foundation.target, -priority, foundation);
                                                      break;
                case Word.Antelope                  :
                case Word.Lion                      :
                case Word.Ostrich                   :
                case Word.Hyena                     :
                case Word.Hippo                     : actions.destroyAnimals.AddTargetPriority(foundation.target, -priority, foundation);
                                                      break;
                case Word.Metals                    : actions.destroyMetalMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  break;
                case Word.Gems                      : actions.destroyGemMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  break;
                case Word.Gold                      : actions.destroyGoldMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  break;
                case Word.Obsidian                  : actions.destroyObsidianMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  break;
                case Word.Farm                      : actions.destroyFarm.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  break;
                // Instead of a negation, the Socialise case raises socialising, at 0.6 of the
                // priority.
                case Word.Socialise                 : actions.socialise.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      break;
                // Fish and Berries lower their destroy tasks but keep the foundation as the
                // reason, unlike the mine and farm cases above.
                case Word.Fish                      : actions.destroyFish.AddPriority(-priority, foundation);
                                                    break;
                case Word.Berries                   : actions.destroyBerries.AddPriority(-priority, foundation);
	                                                  break;

                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// Ocean raises moving to another island; every other word raises ordinary moving, with the
        /// word as target. The home city's MigratePriorityAdjust is added only to the general
        /// priority. With priority 10 and an adjustment of 2, move gets 12 and its target entry
        /// gets 10.
        /// </summary>
        static void Migrate(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Ocean                     : actions.moveIsland.AddPriority(priority + follower.homeCity.TraitBonuses.MigratePriorityAdjust, foundation);
                                                      break;
                // The default branch takes every word except Ocean, so any target, biome or not,
                // becomes a move target.
                default                             : actions.move.AddPriority(priority + follower.homeCity.TraitBonuses.MigratePriorityAdjust, foundation);
                                                      actions.move.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
            }
        }

        /// <summary>
        /// NotMigrate applies no trait adjustment. Ocean lowers island moves by the full amount,
        /// and other words lower moving in general by 0.6 and the named target by the full amount:
        /// with priority 10, that is -6 and -10.
        /// </summary>
        static void NotMigrate(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Ocean                     : actions.moveIsland.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // The general move drops by less than the named target, so moving toward other
                // places stays relatively more attractive than moving toward the forbidden one.
                default                             : actions.move.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                                                      actions.move.AddTargetPriority(foundation.target, -priority, foundation);
                                                      break;
            }
        }

        /// <summary>
        /// For Distribute, biome words raise terraforming and animal words raise scaring animals
        /// off, each with a target. Resource words raise trading, and follower-state words mirror
        /// Produce, except that the age gates differ.
        /// </summary>
        static void Distribute(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Savannah                  :
                case Word.Jungle                    : actions.terraform.AddPriority(priority, foundation);
                                                      actions.terraform.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Antelope                  :
                case Word.Lion                      :
                case Word.Ostrich                   :
                case Word.Hyena                     :
                // Friendly and dangerous animals share the scareOffAnimals task, each as its own
                // target.
                case Word.Hippo                     : actions.scareOffAnimals.AddPriority(priority, foundation);
                                                      actions.scareOffAnimals.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                case Word.Young                     :
                case Word.Birth                     : actions.reproduce.AddPriority(priority, foundation);
                                                      break;
                case Word.Death                     : actions.killFollower.AddPriority(priority, foundation);
                                                      break;
                case Word.Hungry                    : actions.fast.AddPriority(priority, foundation);
                                                      actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Overfed                   : actions.eat.AddPriority(priority, foundation);
                                                      actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Metals                    :
                case Word.Gems                      :
                case Word.Gold                      :
                // The four resource words raise trading, with the resource word as the target.
                case Word.Obsidian                  : actions.trade.AddPriority(priority, foundation);
                                                      actions.trade.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                // Only followers strictly older than retirementAge get doNothing raised. A
                // follower exactly at retirementAge is unaffected, as is any younger one.
                case Word.Old                       : if(follower.age > follower.retirementAge)
                                                          actions.doNothing.AddPriority(priority, foundation);
                                                      break;
                // Only followers strictly between adulthoodAge and retirementAge get doNothing
                // raised. Both boundary ages are excluded.
                case Word.MiddleAged                : if(follower.age > follower.adulthoodAge && follower.age < follower.retirementAge)
                                                          actions.doNothing.AddPriority(priority, foundation);
                                                      break;
                // Only building farms is raised, at full priority. Farming itself is not touched.
                case Word.Farm                      : actions.buildFarm.AddPriority(priority, foundation);
                                                      break;
                case Word.Socialise                 : actions.socialise.AddPriority(priority, foundation);
                                                      break;
                case Word.Fish                      :
                case Word.Ocean                     :
                case Word.Coast                     : actions.feedFish.AddPriority(priority, foundation);
                                                      break;
                // Volcanic favours obsidian the same way Produce does: mining gets the full
                // priority and building the mine gets 0.6. The Obsidian word goes to trading
                // above.
                case Word.Volcanic                  : actions.buildObsidianMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                      actions.mineObsidian.AddPriority(priority, foundation);
                                                      break;
                // Distributing berries raises planting them. Produce raises picking instead.
                case Word.Berries                   : actions.plantBerries.AddPriority(priority, foundation);
                                                      break;
                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// NotDistribute mirrors Distribute with negated amounts. The exceptions are the resource
        /// words, which raise a separate don't-trade task, and the Old and MiddleAged words, which
        /// use the same general-boost pattern as NotProduce.
        /// </summary>
        static void NotDistribute(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            switch(foundation.target)
            {
                case Word.Desert                    :
                case Word.Savannah                  :
                // Terraforming in general is lowered by 0.6 of the priority and the named biome by
                // the full amount: with priority 10, that is -6 and -10.
                case Word.Jungle                    : actions.terraform.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                                                      actions.terraform.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Antelope                  :
                case Word.Lion                      :
                case Word.Ostrich                   :
                case Word.Hyena                     :
                // Same split as the biome case: scaring any animal drops by 0.6 of the priority,
                // and the named animal drops by the full amount.
                case Word.Hippo                     : actions.scareOffAnimals.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                                                      actions.scareOffAnimals.AddTargetPriority(foundation.target, -priority);
                                                      break;
                case Word.Young                     :
                case Word.Birth                     : actions.reproduce.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Death                     : actions.killFollower.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Hungry                    : actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      actions.eat.AddPriority(priority, foundation);
                                                      break;
                case Word.Overfed                   : actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      actions.fast.AddPriority(priority, foundation);
                                                      break;
                case Word.Metals                    :
                case Word.Gems                      :
                case Word.Gold                      :
                // Rather than lowering trade, this raises dontTradeProperty with a positive
                // priority, both in general and for the named resource.
                case Word.Obsidian                  : actions.dontTradeProperty.AddPriority(priority, foundation);
                                                      actions.dontTradeProperty.AddTargetPriority(foundation.target, priority, foundation);
                                                      break;
                // Follows the NotProduce Old branch: it applies to followers younger than
                // retirementAge and boosts all tasks by 0.6 of the priority. The foreach skips
                // doNothing only when the priority is infinite.
                case Word.Old                       : if(follower.age < follower.retirementAge)
                                                      {
                                                          actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                          foreach(var action in actions.allTasks)
                                                              if(!float.IsInfinity(priority) || !ReferenceEquals(action, actions.doNothing))
                                                                  action.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                          actions.huntFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.huntDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.destroyAnimals        .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.scareOffAnimals       .AddSmallPrioToAllAnimals();
                                                          actions.killFollower          .AddSmallPrioToAllFollowerAges();
                                                          actions.eatFollower           .AddSmallPrioToAllFollowerAges();
                                                          actions.terraform             .AddSmallPrioToStandardBiomes();
                                                      }
                                                      break;
                // Same as the Old branch above, gated on being younger than adulthoodAge.
                case Word.MiddleAged                : if(follower.age < follower.adulthoodAge)
                                                      {
                                                          actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                          foreach(var action in actions.allTasks)
                                                              if(!float.IsInfinity(priority) || !ReferenceEquals(action, actions.doNothing))
                                                                  action.AddPriority(priority * LowerPrioMultiplier, foundation);
                                                          actions.huntFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.huntDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.destroyAnimals        .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedFriendly          .AddSmallPrioToFriendlyAnimals();
                                                          actions.feedDangerous         .AddSmallPrioToDangerousAnimals();
                                                          actions.scareOffAnimals       .AddSmallPrioToAllAnimals();
                                                          actions.killFollower          .AddSmallPrioToAllFollowerAges();
                                                          actions.eatFollower           .AddSmallPrioToAllFollowerAges();
                                                          actions.terraform             .AddSmallPrioToStandardBiomes();
                                                      }
                                                      break;
                // Only building farms is lowered, matching Distribute Farm, which only raises
                // building them.
                case Word.Farm                      : actions.buildFarm.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Socialise                 : actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                case Word.Fish                      :
                case Word.Ocean                     :
                case Word.Coast                     : actions.feedFish.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // Both obsidian tasks drop by the full amount. The positive Volcanic case uses 0.6
                // for building the mine.
                case Word.Volcanic                  : actions.mineObsidian.AddPriority(-priority, FollowerOrder.Reason.Commandment);
	                                                  actions.buildObsidianMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                // Only planting berries is lowered. Picking berries is governed by the Produce
                // verbs.
                case Word.Berries                   : actions.plantBerries.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                                                      break;
                default                             : Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target); break;
            }
        }

        /// <summary>
        /// Has no switch on the target, so any word becomes a praise target. There is therefore no
        /// unknown-word error for this verb.
        /// </summary>
        static void Praise(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            actions.praise.AddPriority(priority, foundation);
            actions.praise.AddTargetPriority(foundation.target, priority, foundation);
        }

        /// <summary>
        /// Negates both the general and the target priority, but still passes the foundation rather
        /// than Reason.Commandment.
        /// </summary>
        static void NotPraise(TaskQueue actions, Follower follower, CommandmentFoundation foundation, float priority)
        {
            actions.praise.AddPriority(-priority, foundation);
            actions.praise.AddTargetPriority(foundation.target, -priority, foundation);
        }
        #endregion commandment verbs

        /// <summary>
        /// Adds up the entries in priorities whose word matches the item. A biome word matches when
        /// the item's center tile has that type. An animal word matches when the item is that
        /// animal, or when its center tile lies in one of the map's habitats for that animal. For
        /// example, {Lion: 5, Savannah: 3} scores 8 for a lion on savannah. An empty dictionary
        /// scores 0.
        /// </summary>
        public static float GetItemPriority(Follower follower, ITarget item, Dictionary<Word, float> priorities)
        {
            var prio = 0f;
            foreach(var priority in priorities)
            {
                switch(priority.Key)
                {
                    // The Jungle word matches only tiles of type DryJungle.
                    case Word.Jungle                    :   if(item.centerTile.type == Tile.Type.DryJungle)prio += priority.Value; break;
                    case Word.Desert                    :   if(item.centerTile.type == Tile.Type.Desert   )prio += priority.Value; break;
                    // These words never change the score. They log a warning each time they are
                    // met, so a dictionary holding one logs once for every item scored.
                    case Word.Food                      :
                    case Word.Metals                    :
                    case Word.Overfed                   :
                    case Word.Hungry                    :
                    case Word.Young                     :
                    case Word.Old                       :
                    case Word.Birth                     :
                    case Word.Wealth                    :
                    case Word.Fish                      :
                    case Word.Ocean                     :
                    case Word.MiddleAged                :
                    case Word.Berries                   :   Debug.LogWarningFormat(follower, "GetTilePriority(): {0} does nothing", priority.Key); break;
                    // An antelope itself matches, and so does any item whose center tile lies
                    // inside an antelope habitat. The break stops at the first habitat containing
                    // the tile, so overlapping habitats add the value only once.
                    case Word.Antelope                  :   if(item is Antelope) prio += priority.Value;
                                                            else
                                                            {
                                                                var tile = item.centerTile;
                                                                foreach(var habitat in follower.map.antelopeHabitats)
                                                                {
                                                                    if(habitat.Tiles.Contains(tile))
                                                                    {
                                                                        prio += priority.Value;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            break;
                    // The same rule as Antelope, but checked against the Lion type and the map's
                    // lion habitats.
                    case Word.Lion                      :   if(item is Lion) prio += priority.Value;
                                                            else
                                                            {
                                                                var tile = item.centerTile;
                                                                foreach(var habitat in follower.map.lionHabitats)
                                                                {
                                                                    if(habitat.Tiles.Contains(tile))
                                                                    {
                                                                        prio += priority.Value;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            break;
                    case Word.Hyena                     :   if(item is Hyena) prio += priority.Value;
                                                            else
                                                            {
                                                                var tile = item.centerTile;
                                                                foreach(var habitat in follower.map.hyenaHabitats)
                                                                {
                                                                    if(habitat.Tiles.Contains(tile))
                                                                    {
                                                                        prio += priority.Value;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            break;
                    case Word.Hippo                     :   if(item is Hippo) prio += priority.Value;
                                                            else
                                                            {
                                                                var tile = item.centerTile;
                                                                foreach(var habitat in follower.map.hippoHabitats)
                                                                {
                                                                    if(habitat.Tiles.Contains(tile))
                                                                    {
                                                                        prio += priority.Value;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            break;
                    // A plain tile-type comparison, like Jungle and Desert. It does no habitat
                    // lookup.
                    case Word.Savannah                  :   if(item.centerTile.type == Tile.Type.Savannah)prio += priority.Value; break;
                    case Word.Ostrich                   :   if(item is Ostrich) prio += priority.Value;
                                                            else
                                                            {
                                                                var tile = item.centerTile;
                                                                foreach(var habitat in follower.map.ostrichHabitats)
                                                                {
                                                                    if(habitat.Tiles.Contains(tile))
                                                                    {
                                                                        prio += priority.Value;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            break;
                    // Words without a case here, such as Coast, Gems or Farm, log an error and add
                    // nothing to the score.
                    default                             :   Debug.LogErrorFormat(follower, "Unimplemented word: {0}", priority.Key); break;
                }
            }
            // The result can be negative, since the dictionary may hold negated entries from the
            // Not verbs.
            return prio;
        }

        /// <summary>
        /// Leaves matching to the item's own IsApplicable and sums the values of the words it
        /// accepts. For {Young: 4, Old: -2} and an item applicable only to Young, the result is 4.
        /// An empty dictionary gives 0.
        /// </summary>
        public static float GetWordApplicablePriority(Follower follower, IWordApplicable item, Dictionary<Word, float> priorities)
        {
            var prio = 0f;
            foreach(var priority in priorities)
            {
                if(item.IsApplicable(priority.Key)) prio += priority.Value;
            }
            return prio;
        }

        /// <summary>
        /// Forbids outright the negative verb and target pairs that the applicable commandments
        /// still favour after netting. It does so only when the home city's faith is at or above
        /// love, and it adds to the queue on top of whatever AddPriorities put there.
        /// </summary>
        public static void ForbidNegativeCommandments(TaskQueue actions, Follower follower)
        {
            var commandments = follower.map.cmdManager.commandments;
            // Returning before any pool is borrowed means this path has nothing to release.
            if(commandments.Count == 0) return;

            // Both dictionaries come from shared pools. They are released at the end on both sides
            // of the faith check, so they must not be kept past this method.
            var actionTargetMentions = DictionaryPool<ActionTarget, int>.Instance.Borrow();
            var balancedForbids = DictionaryPool<ActionTarget, int>.Instance.Borrow();

            // When faith is below love, no forbids are applied, but control still falls through to
            // release both pooled dictionaries.
            if(follower.homeCity.cProps.faith.IsFaithAtOrAboveLove)
            {
                // Only the condition filters this count. Unlike AddPriorities, spent commandments
                // and the city's liked state are not checked.
                foreach(var commandment in commandments)
                {
                    var cmd = commandment.CurrentFoundation;
                    if(!follower.IsApplicable(cmd.condition)) continue;
                    var at = new ActionTarget(cmd.action, cmd.target);
                    // Counts how many applicable commandments name each verb and target pair. Two
                    // identical commandments give a count of 2.
                    if(actionTargetMentions.ContainsKey(at)) actionTargetMentions[at]++;
                    else                                     actionTargetMentions.Add(at, 1);
                }

                // A negative verb adds its count under its own key. A positive verb subtracts its
                // count under the key with the flipped verb. If Destroy's contradiction is
                // NotDestroy, then NotDestroy Lion twice and Destroy Lion once net to 1 under the
                // NotDestroy Lion key.
                foreach(var actionTarget in actionTargetMentions)
                {
                    var isNegative = Commandment.VerbIsNegative(actionTarget.Key.action);
                    if(isNegative)
                    {
                        if(!balancedForbids.ContainsKey(actionTarget.Key)) balancedForbids.Add(actionTarget.Key,  actionTarget.Value);
                        else                                               balancedForbids[actionTarget.Key] += actionTarget.Value;
                    }
                    else
                    {
                        var flippedActionTarget = FlipVerbOfActionTarget(actionTarget.Key);
                        if(!balancedForbids.ContainsKey(flippedActionTarget)) balancedForbids.Add(flippedActionTarget, -actionTarget.Value);
                        else                                                  balancedForbids[flippedActionTarget] -= actionTarget.Value;
                    }
                }

                // The ignore list is read from the CommandmentManager singleton, not from the
                // follower's map.
                var ignoredForbids = CommandmentManager.instance.ignoredForbids;
                var ignoredKeys = ListPool<ActionTarget>.Instance.Borrow();

                // Drops every key whose net count is zero or below, which covers keys made only by
                // positive verbs. It also drops any key on the ignore list. Keys are gathered into
                // a list first, because removing from a Dictionary while enumerating it throws.
                foreach(var actionTarget in balancedForbids)
                {
                    if(actionTarget.Value <= 0 && !ignoredKeys.Contains(actionTarget.Key)) ignoredKeys.Add(actionTarget.Key);
                    else if(ignoredForbids.Contains(actionTarget.Key)) ignoredKeys.Add(actionTarget.Key);
                }

                // Removal happens only after enumeration has finished. ContainsKey guards each
                // Remove call.
                foreach(var key in ignoredKeys)
                {
                    if(balancedForbids.ContainsKey(key)) balancedForbids.Remove(key);
                }
                // The key list is returned to its pool as soon as the removals are done.
                ListPool<ActionTarget>.Instance.Release(ignoredKeys);

                // Each surviving key is forbidden at infinite priority. A net count of 1 has the
                // same effect as 5.
                foreach(var actionTarget in balancedForbids) DeprioritizeNegativeActionTarget(actions, follower, actionTarget.Key.action, actionTarget.Key.target);
            }
            // Both dictionaries are released here on every path that borrowed them, whether or not
            // the faith branch ran.
            DictionaryPool<ActionTarget, int>.Instance.Release(actionTargetMentions);
            DictionaryPool<ActionTarget, int>.Instance.Release(balancedForbids);
        }

        /// <summary>
        /// Keeps the target and replaces the verb with its contradiction. This lets a positive
        /// mention be counted against the matching negative key.
        /// </summary>
        static ActionTarget FlipVerbOfActionTarget(ActionTarget actionTarget)
        {
            return new ActionTarget(Commandment.GetContradictionVerb(actionTarget.action), actionTarget.target);
        }

        /// <summary>
        /// Returns true only for Savannah, Jungle and Desert, the three biome words that
        /// terraforming handles. Ocean, Coast and Volcanic return false.
        /// </summary>
        public static bool IsBiomeWord(Word word)
        {
            return word == Word.Savannah || word == Word.Jungle || word == Word.Desert;
        }
    }
}
