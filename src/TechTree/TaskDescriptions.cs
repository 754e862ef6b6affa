using System;
using UnityEngine;

namespace TechTree
{
    [CreateAssetMenu(fileName = "TaskDescriptions", menuName = "Assets/Values/Task Descriptions", order = 33)]
    public class TaskDescriptions : ScriptableObject
    {
        /// <summary>
        /// The tasks of one TaskType: the permanent ones are always given, easy and hard ones are
        /// the pools that tasks are picked from.
        /// </summary>
        [Serializable]
        public class Category
        {
            public TaskDescription[] permanent;
            public TaskDescription[] easy;
            public TaskDescription[] hard;
        }

        [SerializeField]
        private Category practical;
        [SerializeField]
        private Category spiritual;
        [SerializeField]
        private Category dedication;
        [SerializeField]
        private Category ascendence;

        /// <summary>
        /// The share of each optional category's points that goes to easy tasks; the rest goes to
        /// hard ones.
        /// </summary>
        [Range(0, 1)]
        public float easyHardTasksRatio;

        public Category Practical { get { return practical; } }
        public Category Spiritual { get { return spiritual; } }
        public Category Dedication { get { return dedication; } }
        public Category Ascendence { get { return ascendence; } }
    }
}
