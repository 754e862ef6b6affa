using System;
using UnityEngine;

namespace TechTree
{
    /// <summary>
    /// The configured data a Task is built from. A "{0}" in taskDescription is replaced by the goal.
    /// </summary>
    [Serializable]
    public class TaskDescription
    {
        public TaskID task;
        public TaskType type;
        public TaskDifficulty difficulty;
        public string taskHeader;
        [TextArea] public string taskDescription;
        public float goal;
        public float pointReward;
        public bool showAsPercentage;
    }
}
