using System.Collections.Generic;
using ProtoBuf;

namespace ProtoWrap
{
    /// <summary>
    /// A Dictionary that saves as a protobuf contract: its pairs go to a list of entries before
    /// serializing and come back from it after deserializing (merged over what the instance holds).
    /// </summary>
    [ProtoContract(IgnoreListHandling = true)]
    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
        [ProtoContract]
        public class Entry
        {
            [ProtoMember(1)]
            public TKey key;
            [ProtoMember(2)]
            public TValue value;
        }

        [ProtoMember(1)]
        private List<Entry> entries;

        [ProtoBeforeSerialization]
        private void BeforeSerialization()
        {
            entries = new List<Entry>(Count);
            foreach (var pair in this)
            {
                entries.Add(new Entry { key = pair.Key, value = pair.Value });
            }
        }

        [ProtoAfterSerialization]
        private void AfterSerialization()
        {
            entries = null;
        }

        [ProtoBeforeDeserialization]
        private void BeforeDeserialization()
        {
            entries = null;
        }

        [ProtoAfterDeserialization]
        private void AfterDeserialization()
        {
            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    this[entry.key] = entry.value;
                }
            }
            entries = null;
        }
    }
}
