using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The thoughts currently triggered on a follower or on a city, each with what it is about. A
/// thought triggered anew stays recent until the follower has shown it.
/// </summary>
[ProtoContract]
public class ThoughtCollection : MonoBehaviour
{
    [ProtoMember(1, OverwriteList = true)]
    private ProtoWrap.Dictionary<ThoughtTrigger, Thought.ArgumentTarget> triggered = new ProtoWrap.Dictionary<ThoughtTrigger, Thought.ArgumentTarget>();

    [ProtoMember(2, OverwriteList = true)]
    private ProtoWrap.HashSet<ThoughtTrigger> recent = new ProtoWrap.HashSet<ThoughtTrigger>();

    public void TriggerThought(ThoughtTrigger trigger, Thought.ArgumentTarget argument = null)
    {
        if (!triggered.ContainsKey(trigger))
        {
            recent.Add(trigger);
        }
        triggered[trigger] = argument;
    }

    /// <summary>
    /// With storyMode the thought also stops being recent, because what it was about is over.
    /// </summary>
    public void UnTriggerThought(ThoughtTrigger trigger, bool storyMode = false)
    {
        triggered.Remove(trigger);
        if (storyMode)
        {
            recent.Remove(trigger);
        }
    }

    /// <summary>
    /// Triggers the thought (or untriggers it) in every follower of the city holding this
    /// collection.
    /// </summary>
    public void TriggerThoughtInAllFollowers(ThoughtTrigger trigger, bool untrigger, Thought.ArgumentTarget argument = null)
    {
        City city = GetComponent<City>();
        foreach (Follower follower in city.followers)
        {
            if (untrigger)
            {
                follower.thoughtCollection.UnTriggerThought(trigger, true);
            }
            else
            {
                follower.thoughtCollection.TriggerThought(trigger, argument);
            }
        }
    }

    public bool IsThoughtTriggered(ThoughtTrigger trigger)
    {
        return triggered.ContainsKey(trigger);
    }

    public Thought.ArgumentTarget GetArgumentTarget(ThoughtTrigger trigger)
    {
        Thought.ArgumentTarget argument;
        triggered.TryGetValue(trigger, out argument);
        return argument;
    }

    /// <summary>
    /// A quick refresh leaves out the slow thoughts, which only a full refresh picks.
    /// </summary>
    public IEnumerable<KeyValuePair<ThoughtTrigger, Thought.ArgumentTarget>> GetAllActiveThoughts(bool quick)
    {
        var thoughtVs = Values.Thoughts;
        foreach (var pair in triggered)
        {
            if (quick && thoughtVs.GetThoughtFromTrigger(pair.Key).slow) continue;
            yield return pair;
        }
    }

    public bool ThoughtIsRecent(ThoughtTrigger trigger)
    {
        return recent.Contains(trigger);
    }

    public void ClearThoughtFromRecent(ThoughtTrigger trigger)
    {
        recent.Remove(trigger);
    }
}
