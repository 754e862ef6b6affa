/*
 * Keeps a single set of bit flags in a static field shared by all instances. Static methods serve
 * code, and the string overloads let editor events change the flags by name.
 */
using System;
using UnityEngine;

public class GlobalFlags : MonoBehaviour {
    [Flags]
    public enum Flag {
        None = 0,
        IntroPlayed = 1 << 0,
    }

    private static Flag flags;

    public static bool IsSet(Flag flag) {
        // True only when every bit of flag is set, so passing None always returns true.
        return (flags & flag) == flag;
    }
    public static void Set(Flag flag) {
        flags |= flag;
    }
    public static void Toggle(Flag flag) {
        flags ^= flag;
    }
    public static void Clear(Flag flag) {
        flags &= ~flag;
    }

    // for usage with editor events
    public void Set(string flag) {
        // Parsing ignores case, and Enum.Parse throws on a name that is not a member of Flag.
        Flag parsedFlag = (Flag)Enum.Parse(typeof(Flag), flag, true);
        flags |= parsedFlag;
    }
    public void Toggle(string flag) {
        Flag parsedFlag = (Flag)Enum.Parse(typeof(Flag), flag, true);
        flags ^= parsedFlag;
    }
    public void Clear(string flag) {
        Flag parsedFlag = (Flag)Enum.Parse(typeof(Flag), flag, true);
        flags &= ~parsedFlag;
    }
}
