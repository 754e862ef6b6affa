using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the most recently dead followers in a ring as long as the underworld's hangout spots,
/// and shows them there while the advisors are visited. The ring and the counts live in
/// DeathQueueSaveData, so they are saved with the world.
/// </summary>
public class DeathQueue : MonoBehaviour
{
    [ProtoContract]
    public class DeadFollower
    {
        [ProtoMember(1)]
        public string name;
        [ProtoMember(2)]
        public CauseOfDeath causeOfDeath;
    }

    [ProtoContract]
    public class DeathCounts
    {
        [ProtoMember(1)]
        public ProtoWrap.Dictionary<CauseOfDeath, int> byCause = new ProtoWrap.Dictionary<CauseOfDeath, int>();
    }

    public static DeathQueue instance { get; private set; }

    /// <summary>
    /// One spot per dead follower shown; a Text in a spot shows the name.
    /// </summary>
    [SerializeField]
    private GameObject[] hangoutFollowers = new GameObject[0];

    private List<DeadFollower> deadFollowers;
    private int tailIndex;
    private DeathCounts deathCounts;

    private void Awake()
    {
        instance = this;
        Follower.OnAnyFollowerKilled += OnFollowerKilled;
    }

    private void OnDestroy()
    {
        instance = null;
        Follower.OnAnyFollowerKilled -= OnFollowerKilled;
    }

    /// <summary>
    /// Read each time, since a load replaces what the save data holds.
    /// </summary>
    private bool LoadData()
    {
        if (DeathQueueSaveData.instance == null) return false;
        DeathQueueSaveData.instance.InitializeData(ref deadFollowers, ref tailIndex, ref deathCounts);
        return true;
    }

    private void OnFollowerKilled(Follower follower, CauseOfDeath cause)
    {
        if (!LoadData()) return;

        int count;
        deathCounts.byCause.TryGetValue(cause, out count);
        deathCounts.byCause[cause] = count + 1;

        if (hangoutFollowers.Length == 0) return;

        var dead = new DeadFollower { name = follower.CurrentName, causeOfDeath = cause };
        // The ring fills up first; once full, the oldest entry, at the tail, is replaced.
        if (deadFollowers.Count < hangoutFollowers.Length)
        {
            deadFollowers.Add(dead);
        }
        else
        {
            deadFollowers[tailIndex] = dead;
            tailIndex = (tailIndex + 1) % deadFollowers.Count;
            DeathQueueSaveData.instance.TailIndex = tailIndex;
        }
    }

    public void EnableHangoutFollowers()
    {
        bool loaded = LoadData();
        for (int i = 0; i < hangoutFollowers.Length; i++)
        {
            bool shown = loaded && i < deadFollowers.Count;
            hangoutFollowers[i].SetActive(shown);
            if (shown)
            {
                // Oldest first, from the tail.
                var dead = deadFollowers[(tailIndex + i) % deadFollowers.Count];
                var text = hangoutFollowers[i].GetComponentInChildren<Text>(true);
                if (text != null) text.text = dead.name;
            }
        }
    }

    public void DisableHangoutFollowers()
    {
        foreach (var hangout in hangoutFollowers)
        {
            hangout.SetActive(false);
        }
    }
}
