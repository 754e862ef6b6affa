/*
 * Returns a copy of rect moved by offset, keeping its width and height.
 */
using UnityEngine;

public static class RectExtension
{
    public static Rect GetOffset(this Rect rect, Vector2 offset)
    {
        var ret = rect;
        ret.x += offset.x;
        ret.y += offset.y;
        return ret;

    }
}
