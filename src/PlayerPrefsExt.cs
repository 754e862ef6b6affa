/*
 * Stores bools in PlayerPrefs as ints, 1 for true and 0 for false. On read, any nonzero int counts
 * as true, and a missing key returns defaultValue.
 */
using UnityEngine;

public static class PlayerPrefsExt {
    private static int b2i(bool b) {
        return b ? 1 : 0;
    }

    private static bool i2b(int i) {
        return i != 0;
    }

    public static bool GetBool(string key, bool defaultValue = false) {
        return i2b(PlayerPrefs.GetInt(key, b2i(defaultValue)));
    }

    public static void SetBool(string key, bool value) {
        PlayerPrefs.SetInt(key, b2i(value));
    }
}
