/*
 * Holds one serializable tutorial step: a text key, two alternative sets of flag requirements for
 * completion, and a focus given either as a fixed transform or as a DynamicTargetFinder target. It
 * also carries Unity events for when the step starts and when it completes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Tutorial
{
    [Serializable]
    public class ChainItem
    {
        /// <summary>
        /// Values serialized under the field name text also load into this field.
        /// </summary>
        [FormerlySerializedAs("text")]
        public string key;
        public FlagRequirements completeTrigger = new FlagRequirements();
        public FlagRequirements alternativeCompleteTrigger = new FlagRequirements();
        public Transform focusTarget;
        public DynamicTargetFinder.DynamicTarget dynamicTarget;
        public bool glue;
        public bool highlight;
        public TutorialWindow.Alignment windowAlignment;

        public ChainEvents chainEvents = new ChainEvents();
        [Serializable]
        public class ChainEvents
        {
            public UnityEvent onStartEvent;
            public UnityEvent onCompleteEvent;
        }

        public bool HasRequirements
        {
            get
            {
                return completeTrigger.HasRequirements || alternativeCompleteTrigger.HasRequirements;
            }
        }

        public bool CompleteRequirementsAreMet
        {
            get
            {
                // A trigger with no requirements never counts as met. For example, if
                // completeTrigger is empty and alternativeCompleteTrigger is met, the result is
                // true, and if both are empty it is false.
                return completeTrigger.HasRequirements && completeTrigger.RequirementsMet() ||
                    alternativeCompleteTrigger.HasRequirements && alternativeCompleteTrigger.RequirementsMet();
            }
        }
    }
}
