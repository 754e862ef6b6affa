using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tunable settings of the thoughts followers show: how many at a time, which are slow or shown
/// once, and which triggers belong to the city rather than the follower.
/// </summary>
[CreateAssetMenu(fileName = "ThoughtValues", menuName = "Values/Thought Values")]
public class ThoughtValues : ScriptableObject
{
    [Tooltip("Does a quick refresh keep the slow, once-only thoughts a follower shows?")]
    public bool quickThoughts = true;
    [Tooltip("How many thoughts does a follower show at a time?")]
    public int thoughtCount = 3;
    [Tooltip("Every thought, by trigger. A trigger with no entry is a plain thought.")]
    public List<Thought> thoughts = new List<Thought>();
    [Tooltip("Triggers that the city holds for all its followers.")]
    public List<ThoughtTrigger> cityTriggers = new List<ThoughtTrigger>();

    public Thought GetThoughtFromTrigger(ThoughtTrigger trigger)
    {
        var thought = thoughts.Find(t => t.trigger == trigger);
        return thought ?? new Thought { trigger = trigger };
    }

    public bool IsCityTrigger(ThoughtTrigger trigger)
    {
        return cityTriggers.Contains(trigger);
    }
}
