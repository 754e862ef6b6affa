using UnityEngine;

/// <summary>
/// Guards a loop that might not end: StartupControl sets how many passes it may make, and
/// CheckControl, called once per pass, turns true (and warns) when the loop has used them up.
/// </summary>
public static class LoopControl
{
    private static int maxPasses;
    private static int passes;

    public static void StartupControl(int max)
    {
        maxPasses = max;
        passes = 0;
    }

    /// <summary>
    /// With a limit of 2000, passes 1 to 2000 go on and the 2001st check stops the loop.
    /// </summary>
    public static bool CheckControl(string loopName)
    {
        passes++;
        if (passes > maxPasses)
        {
            Debug.LogWarningFormat("Loop control stopped {0} after {1} passes", loopName, maxPasses);
            return true;
        }
        return false;
    }
}
