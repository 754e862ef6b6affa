using System.Collections.Generic;
using ProtoBuf;

namespace ProtoWrap
{
    /// <summary>
    /// A HashSet that saves as a protobuf contract: its items go to a list before serializing and
    /// are added back after deserializing.
    /// </summary>
    [ProtoContract(IgnoreListHandling = true)]
    public class HashSet<T> : System.Collections.Generic.HashSet<T>
    {
        [ProtoMember(1)]
        private List<T> items;

        [ProtoBeforeSerialization]
        private void BeforeSerialization()
        {
            items = new List<T>(this);
        }

        [ProtoAfterSerialization]
        private void AfterSerialization()
        {
            items = null;
        }

        [ProtoBeforeDeserialization]
        private void BeforeDeserialization()
        {
            items = null;
        }

        [ProtoAfterDeserialization]
        private void AfterDeserialization()
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }
            items = null;
        }
    }
}
