using System;
using UnityEngine;

/// <summary>
/// An inclusive range of whole numbers, edited in the inspector as a pair.
/// </summary>
[Serializable]
public struct MinMaxInt
{
    public int min;
    public int max;

    public MinMaxInt(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    /// <summary>
    /// The middle of the range, rounded down: (2, 5) gives 3.
    /// </summary>
    public int average { get { return (min + max) / 2; } }

    /// <summary>
    /// Both ends can come up: (1, 2) gives 1 or 2.
    /// </summary>
    public int RandomValue()
    {
        return UnityEngine.Random.Range(min, max + 1);
    }
}
