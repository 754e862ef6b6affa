using System.Collections.Generic;
using ProtoBuf;

namespace ProtoWrap
{
    /// <summary>
    /// A Queue that saves as a protobuf contract: its items, front first, go to a list before
    /// serializing and are queued (after what the instance holds) after deserializing.
    /// </summary>
    [ProtoContract(IgnoreListHandling = true)]
    public class Queue<T> : System.Collections.Generic.Queue<T>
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
                    Enqueue(item);
                }
            }
            items = null;
        }
    }
}
