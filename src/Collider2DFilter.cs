/*
 * Lets UI raycasts hit this object only at points inside one of its 2D colliders, so clicks
 * outside every collider fall through to whatever lies behind.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Collider2DFilter : MonoBehaviour, ICanvasRaycastFilter
{
	private Collider2D[] colliders;

	private void Awake()
	{
		// Colliders are cached once, so colliders added after Awake are never tested.
		colliders = GetComponents<Collider2D>();
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		int i = 0;
		for (int count = colliders.Length; i < count; i++)
		{
			Collider2D collider2D = colliders[i];
			if (collider2D.OverlapPoint(sp))
			{
				return true;
			}
		}
		return false;
	}
}
