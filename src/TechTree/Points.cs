/*
 * Wraps a count of tech points so it is saved as protobuf member 1 and can be mixed with plain
 * ints through the implicit conversion. Arithmetic and comparisons work on value alone; for
 * example, 3 minus 1 gives 2.
 */
using ProtoBuf;

namespace TechTree
{
    /// <summary>
    /// Tech points: earned by collecting tasks, one is spent for each unlocked tech.
    /// </summary>
    [ProtoContract]
    public struct Points
    {
        [ProtoMember(1)]
        public int value;

        public Points(int value)
        {
            this.value = value;
        }

        public static implicit operator Points(int value)
        {
            return new Points(value);
        }

        public static Points operator +(Points a, Points b)
        {
            return new Points(a.value + b.value);
        }

        public static Points operator -(Points a, Points b)
        {
            return new Points(a.value - b.value);
        }

        public static bool operator >(Points a, Points b)
        {
            return a.value > b.value;
        }

        public static bool operator <(Points a, Points b)
        {
            return a.value < b.value;
        }
    }
}
