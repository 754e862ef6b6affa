using System;

/// <summary>
/// Counts time added to it and reports each time delay is reached, starting over then. Reset
/// starts it over by hand.
/// </summary>
[Serializable]
public struct Timer
{
    public float delay;

    private float time;

    public Timer(float delay)
    {
        this.delay = delay;
        time = 0f;
    }

    /// <summary>
    /// True when the added time reaches delay; the count then starts over.
    /// </summary>
    public bool AddTime(float deltaTime)
    {
        time += deltaTime;
        if (time >= delay)
        {
            time = 0f;
            return true;
        }
        return false;
    }

    public void Reset()
    {
        time = 0f;
    }

    /// <summary>
    /// 0 after a start, 1 at delay (and always 1 for a zero delay).
    /// </summary>
    public float GetPercentDone()
    {
        return delay > 0f ? UnityEngine.Mathf.Clamp01(time / delay) : 1f;
    }
}
