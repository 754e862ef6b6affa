/*
 * Describes one tech tree change, and each factory fills at most one field. Initialization fills
 * neither field, a completed task fills only completedTask, and an unlocked tech fills only
 * unlockedTech.
 */
using Smooth.Algebraics;

namespace GameEvents
{
    public struct TechTreeEvent
    {
        /// <summary>
        /// Null unless a tech was unlocked.
        /// </summary>
        public TechTree.Tech unlockedTech;
        /// <summary>
        /// None unless a task was completed.
        /// </summary>
        public Option<TechTree.Task> completedTask;

        /// <summary>
        /// Both fields are empty here, which tells listeners this is the initialization case.
        /// </summary>
        public static TechTreeEvent TechTreesInitialized()
        {
            return new TechTreeEvent { unlockedTech = null, completedTask = Option<TechTree.Task>.None };
        }

        public static TechTreeEvent TaskCompleted(TechTree.Task task)
        {
            return new TechTreeEvent { unlockedTech = null, completedTask = Option.Some(task) };
        }

        public static TechTreeEvent TechUnlocked(TechTree.Tech tech)
        {
            return new TechTreeEvent { unlockedTech = tech, completedTask = Option<TechTree.Task>.None };
        }
    }
}
