/*
 * Parses a string into TEnum, logging any parse exception and returning false with a default
 * result instead of throwing.
 */
using System;
using UnityEngine;

public static class EnumExtension {
    public static bool TryParse<TEnum>(string value, out TEnum result) {
        try {
            result = (TEnum)Enum.Parse(typeof(TEnum), value);
            return true;
        } catch (Exception e) {
            Debug.LogException(e);
        }

        result = default(TEnum);
        return false;
    }
}
