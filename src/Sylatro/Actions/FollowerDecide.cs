/*
 * Picks a follower's next orders in a single step. Begin builds a fresh task queue. During a labor
 * strike it vetoes everything except doing nothing. Otherwise it collects vetoes and priorities
 * from own will, word discovery, city traits and commandments, then vetoes tasks without targets
 * or with priority at or below zero, and it updates the migration thoughts. OrderBuilder turns the
 * remaining tasks into orders, the queue is kept on the follower as lastTasks, and the result is
 * Success when any order was added and Running otherwise.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class FollowerDecide : FollowerAction
    {
        public FollowerDecide() : base() {}

        override public FollowerActionType Type {
            get { return FollowerActionType.FollowerDecide; }
        }

        override public void OnClear()
        {
        }

        override protected Status Begin() {
            TaskQueue tasks = Memory.New<TaskQueue>();
            //  if labor strike is about to begin, all decision requests are vetoed
            if (this.follower.homeCity.cProps.faith.IsItStrike()) {
                foreach (PotentialTask t2 in tasks.allTasks) {
                    t2.veto = true;
                }
                // Priority 1 with the WorkStrike reason; the loop above has already set its veto
                // like all the others.
                tasks.doNothing.AddPriority(1f, FollowerOrder.Reason.WorkStrike);
                // The doNothing task is the only one not vetoed
                tasks.doNothing.veto = false;
            } else {
                // Vetoes are applied before priorities are added; the later passes veto further
                // tasks.
                OwnWill.VetoActions(tasks, this.follower);
                WordDiscovery.instance.VetoActions(tasks, this.follower);

                if (OwnWill.Enabled) {
                    follower.AddPrioritiesToTaskQueue(tasks, follower.homeCity.cProps, true, 1f);
                    this.follower.homeCity.cProps.cityTraits.AddPriorities(tasks, follower.homeCity.cProps);
                }
                CommandmentInterpreter.AddPriorities(tasks, follower);
                CommandmentInterpreter.ForbidNegativeCommandments(tasks, follower);
                // Targetless tasks are vetoed first, and then anything at or below 0 is vetoed, so
                // 0 is dropped while 0.01 stays.
                VetoTargetless(tasks);
                VetoLowPrios(tasks, 0f);
                // Either kind of move counts toward the timer, but only a wanted island move
                // counts as birth control.
                bool isTimerActive = tasks.move.priority > 0f || tasks.moveIsland.priority > 0f;
                bool isCityBirthControl = tasks.moveIsland.priority > 0f;
                bool isTimeBlocked = !follower.homeCity.FollowersCanMove;
                if (!isTimerActive) {
                    follower.homeCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.WantMigrateTimerBlocks, true);
                }
                if (!isCityBirthControl) {
                    this.follower.thoughtCollection.UnTriggerThought(ThoughtTrigger.WantMigrateOceanNoFood, true);
                    this.follower.thoughtCollection.UnTriggerThought(ThoughtTrigger.WantMigrateOceanTooOld, true);
                }
                // The city thought is raised only when a move is wanted while the city blocks
                // moving; in every other case it is removed.
                if ((isTimerActive && isTimeBlocked)) {
                    follower.homeCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.WantMigrateTimerBlocks, null);
                }
                else {
                    follower.homeCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.WantMigrateTimerBlocks, true);
                }
            }
            int ordersAdded = OrderBuilder.AddOrders(tasks, (FollowerAgent)this.agent, this.follower);
            this.follower.birthEvent = false;
            this.follower.lastTasks = tasks;
            this.follower.GetNewThoughts(false);
            if (Options.Tutorial) {
                GameObject target = DynamicTargetFinder.instance.GetTarget(DynamicTargetFinder.DynamicTarget.FollowerWithThought);
                if (target == null) {
                    TutorialFlags.Clear(TutorialFlags.Flag.FollowerHasThought);
                }
            }
            // Running means no order was added on this attempt.
            return ordersAdded > 0 ? Status.Success : Status.Running;
        }

        static void VetoLowPrios(TaskQueue tasks, float limit) {
            var taskList = tasks.allTasks;
            for (int count = taskList.Count, i = 0; i < count; i++) {
                PotentialTask task = taskList[i];
                // The limit itself is vetoed, because the comparison uses less-than-or-equal.
                if (task.priority <= limit) {
                    task.veto = true;
                }
            }
        }

        static void VetoTargetless(TaskQueue tasks) {
            foreach (PotentialTask task in tasks.allTasks) {
                // Only tasks that need targets are checked, and they are vetoed when no target has
                // a priority above zero.
                if (task.requiresTargets && !task.AnyTargetPriorityAboveZero) {
                    task.veto = true;
                }
            }
        }

        override public ITarget GetTarget() { return null; }
    }
}
