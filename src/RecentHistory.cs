/*
 * Records why an opinion recently changed, as a list of at most eight entries with the newest
 * first, plus the last cause and its sign kept separately; every part is serialized with protobuf.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

// Keeps the latest opinion changes, newest first
[Serializable]
[ProtoContract()]
public class RecentHistory
{
    [ProtoMember(1)]
    public List<RecentChange> _entries;

    [ProtoMember(2)]
    private OpinionAffectedBy _lastChange;

    [ProtoMember(3)]
    private bool _lastWasPositive;

    private const int MaxEntryCount = 8;

    public RecentHistory()
    {
        _entries = new List<RecentChange>();
        _lastChange = OpinionAffectedBy.Undefined;
    }

    public OpinionAffectedBy LastChange
    {
        get { return _lastChange; }
    }

    public bool LastWasPositive
    {
        get { return _lastWasPositive; }
    }

    public void OnOpinionChange(OpinionAffectedBy type, bool positive, int cycle, int period, bool force = false)
    {
        // A change of the same type as the last one is dropped unless force is set, even when its
        // sign differs.
        if (force || _lastChange != type)
        {
            _lastChange = type;
            _lastWasPositive = positive;

            var change = new RecentChange();
            change.type = type;
            change.positive = positive;
            change.cycle = cycle;
            change.period = period;
            AddEntry(change);
        }
    }

    private void AddEntry(RecentChange change)
    {
        // The newest entry goes in front, and the oldest is trimmed from the end, so a ninth entry
        // pushes out the oldest one.
        _entries.Insert(0, change);
        while (_entries.Count > MaxEntryCount)
        {
            _entries.RemoveLast();
        }
    }

    [ProtoContract()]
    public struct RecentChange
    {
        [ProtoMember(1)]
        public OpinionAffectedBy type;

        [ProtoMember(2)]
        public bool positive;

        [ProtoMember(3)]
        public int cycle;

        [ProtoMember(4)]
        public int period;
    }
}
