using System;
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// A float kept within 0..1, such as a need's level. Made with ToFloat01, which clamps.
/// </summary>
[Serializable]
[ProtoContract]
public struct Float01
{
    [ProtoMember(1)]
    [UnityEngine.SerializeField]
    private float value;

    public Float01(float value)
    {
        this.value = UnityEngine.Mathf.Clamp01(value);
    }

    public float Value { get { return value; } }

    /// <summary>
    /// A need is frustrated below the follower values' low need level.
    /// </summary>
    public bool FrustratedThresholdReached { get { return value < Values.follower.lowNeedLevel; } }

    /// <summary>
    /// An empty sequence gives 0.
    /// </summary>
    public static Float01 Average(IEnumerable<Float01> values)
    {
        float sum = 0f;
        int count = 0;
        foreach (var v in values)
        {
            sum += v.value;
            count++;
        }
        return new Float01(count > 0 ? sum / count : 0f);
    }

    public static bool operator ==(Float01 a, Float01 b) { return a.value == b.value; }
    public static bool operator !=(Float01 a, Float01 b) { return a.value != b.value; }

    public override bool Equals(object obj) { return obj is Float01 && ((Float01)obj).value == value; }
    public override int GetHashCode() { return value.GetHashCode(); }
    public override string ToString() { return value.ToString(); }
}
