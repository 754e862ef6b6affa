// Part of the engine stand-in (replaces Unity): which RectTransform properties a layout drives, and the record of them.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        Anchors = AnchorMinX | AnchorMinY | AnchorMaxX | AnchorMaxY,
        SizeDelta = SizeDeltaX | SizeDeltaY
    }

    /// <summary>Records the RectTransforms a layout drives. The engine records them only in the editor, to lock them
    /// in the inspector; while the game plays, as here, it records nothing.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }

        public void Clear() { }
    }
}
