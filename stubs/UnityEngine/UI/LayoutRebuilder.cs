// Part of the engine stand-in (replaces Unity): LayoutRebuilder: runs the layouts under a root, now or before the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        // The layout roots marked for rebuild, rebuilt when the canvases are brought up to date.
        private static readonly List<RectTransform> s_Marked = new List<RectTransform>();

        private static List<LayoutGroup> EnabledGroups(RectTransform rect)
        {
            return rect.GetComponents<LayoutGroup>().Where(g => g.isActiveAndEnabled).ToList();
        }

        /// <summary>Marks for rebuild the layout the rect is in: the topmost of its unbroken line of parents with layouts.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }
            RectTransform layoutRoot = rect;
            for (RectTransform parent = rect.parent as RectTransform; parent != null && EnabledGroups(parent).Count > 0; parent = parent.parent as RectTransform)
            {
                layoutRoot = parent;
            }
            if (layoutRoot == rect && EnabledGroups(rect).Count == 0)
            {
                return;
            }
            if (!s_Marked.Contains(layoutRoot))
            {
                s_Marked.Add(layoutRoot);
            }
        }

        /// <summary>Lays out at once the layouts under the root: sizes bottom up, then places top down, across then down.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            PerformLayoutCalculation(layoutRoot, g => g.CalculateLayoutInputHorizontal());
            PerformLayoutControl(layoutRoot, g => g.SetLayoutHorizontal());
            PerformLayoutCalculation(layoutRoot, g => g.CalculateLayoutInputVertical());
            PerformLayoutControl(layoutRoot, g => g.SetLayoutVertical());
        }

        /// <summary>Rebuilds the layouts marked for rebuild.</summary>
        internal static void RebuildMarked()
        {
            while (s_Marked.Count > 0)
            {
                RectTransform[] marked = s_Marked.ToArray();
                s_Marked.Clear();
                foreach (RectTransform root in marked)
                {
                    if (root != null && root.gameObject.activeInHierarchy)
                    {
                        try
                        {
                            ForceRebuildLayoutImmediate(root);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e, root);
                        }
                    }
                }
            }
        }

        internal static void Clear()
        {
            s_Marked.Clear();
        }

        // Children before their parents: a parent's size rests on its children's.
        private static void PerformLayoutCalculation(RectTransform rect, Action<LayoutGroup> action)
        {
            List<LayoutGroup> groups = EnabledGroups(rect);
            if (groups.Count == 0)
            {
                return;
            }
            for (int i = 0; i < rect.childCount; i++)
            {
                RectTransform child = rect.GetChild(i) as RectTransform;
                if (child != null)
                {
                    PerformLayoutCalculation(child, action);
                }
            }
            foreach (LayoutGroup group in groups)
            {
                action(group);
            }
        }

        // Parents before their children: a child is laid out in the place its parent gave it.
        private static void PerformLayoutControl(RectTransform rect, Action<LayoutGroup> action)
        {
            List<LayoutGroup> groups = EnabledGroups(rect);
            if (groups.Count == 0)
            {
                return;
            }
            foreach (LayoutGroup group in groups)
            {
                action(group);
            }
            for (int i = 0; i < rect.childCount; i++)
            {
                RectTransform child = rect.GetChild(i) as RectTransform;
                if (child != null)
                {
                    PerformLayoutControl(child, action);
                }
            }
        }
    }
}
