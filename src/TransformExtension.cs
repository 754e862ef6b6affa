/*
 * Transform helpers for finding the first active child, resetting local scale and position, and
 * casting to RectTransform.
 */
using UnityEngine;

public static class TransformExtension
{
	/// <summary>
	/// Checks activeSelf, so a child counts even while its parent is inactive. Returns -1 when no
	/// child is active.
	/// </summary>
	public static int FindFirstActiveChildIndex(this Transform parent)
	{
		int firstActiveIndex = -1;
		for(int i = 0, c = parent.childCount; i < c; ++i)
		{
			var child = parent.GetChild(i);
			if(child.gameObject.activeSelf)
			{
				firstActiveIndex = i;
				break;
			}
		}
		return firstActiveIndex;
	}

    public static void ResetScaleAndLocalPosition(this Transform trans)
    {
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
    }

    public static void ResetScale(this Transform trans)
    {
        trans.localScale = Vector3.one;
    }

	public static RectTransform GetRectTransform(this Transform trans)
	{
		// The as cast yields null for a plain Transform.
		return trans as RectTransform;
	}
}
