/*
 * Copies another task's priority, task, veto and commandment priority onto the source, and gives
 * the source a new dictionary filled with the other's target priorities, so later edits to either
 * dictionary leave the other unchanged.
 */
namespace Sylatro
{
    public static class PotentialTaskExtensions
    {
        public static void CopyValuesFromOther(this PotentialTask source, PotentialTask other)
        {
            source.priority = other.priority;
            source.task = other.task;
            source.veto = other.veto;
            source.priorityByCommandment = other.priorityByCommandment;

            System.Collections.Generic.Dictionary<Word, float> targets = new System.Collections.Generic.Dictionary<Word, float>(other.targetPriorities);
            source.targetPriorities = targets;
        }
    }
}
