using System;
using UnityEngine;

/// <summary>
/// A range of floats, edited in the inspector as a pair. Randomize picks a value in the range
/// that the range then stands for wherever it is read as a float.
/// </summary>
[Serializable]
public struct MinMaxFloat
{
    public float min;
    public float max;

    private float value;

    public MinMaxFloat(float min, float max)
    {
        this.min = min;
        this.max = max;
        value = min;
    }

    public float RandomValue()
    {
        return UnityEngine.Random.Range(min, max);
    }

    public void Randomize()
    {
        value = RandomValue();
    }

    /// <summary>
    /// The value kept within the range.
    /// </summary>
    public float Clamp(float value)
    {
        return Mathf.Clamp(value, min, max);
    }

    /// <summary>
    /// 0 gives min, 1 gives max; t is clamped to 0..1.
    /// </summary>
    public float Lerp(float t)
    {
        return Mathf.Lerp(min, max, t);
    }

    /// <summary>
    /// The value last picked by Randomize (min until then).
    /// </summary>
    public static implicit operator float(MinMaxFloat range)
    {
        return range.value;
    }
}
