/*
 * Wraps Unity physics raycasts from a Ray so they return optional results instead of a bool plus
 * an out parameter. The overloads with no distance pass float.MaxValue, so their casts have no
 * practical length limit. RaycastIsland builds on the layer-mask overload to turn a terrain hit
 * into the Tile that was struck.
 */
using UnityEngine;

using Smooth.Algebraics;
using Smooth.Pools;

public static class RayExtensions
{
	public static Maybe<RaycastHit> Raycast(this Ray ray)
	{
		RaycastHit hit;
		return Physics.Raycast(ray, out hit) ? Maybe.Just(hit) : Maybe.Nothing;
	}

	/// <summary>
	/// Unlike the other single-hit overloads, this one returns Smooth's Option rather than Maybe.
	/// </summary>
	public static Option<RaycastHit> Raycast(this Ray ray, float maxDistance, LayerMask layerMask)
	{
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, maxDistance, layerMask) ? Option.Some(hit) : Option<RaycastHit>.None;
	}

	public static Maybe<RaycastHit> Raycast(this Ray ray, LayerMask layerMask)
	{
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, float.MaxValue, layerMask) ? Maybe.Just(hit) : Maybe.Nothing;
	}

	public static Maybe<RaycastHit> Raycast(this Ray ray, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
	{
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, float.MaxValue, layerMask, queryTriggerInteraction) ? Maybe.Just(hit) : Maybe.Nothing;
	}

	public static RaycastHit[] RaycastAll(this Ray ray)
	{
		return Physics.RaycastAll(ray, float.MaxValue);
	}

	public static RaycastHit[] RaycastAll(this Ray ray, LayerMask layerMask)
	{
		return Physics.RaycastAll(ray, float.MaxValue, layerMask);
	}

	public static RaycastHit[] RaycastAll(this Ray ray, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
	{
		return Physics.RaycastAll(ray, float.MaxValue, layerMask, queryTriggerInteraction);
	}

	/// <summary>
	/// Yields None when nothing on the Terrain layer is hit or the hit object has no Island above
	/// it. Otherwise the hit transform's sibling index and the hit triangle index pick the tile.
	/// </summary>
	public static Option<Tile> RaycastIsland(this Ray ray)
	{
		var hit_ = ray.Raycast(LayerMask.GetMask("Terrain"));
		if (hit_.HasValue)
		{
			var hit = hit_.Value;
			var island = hit.transform.GetComponentInParent<Island>();

			if (island != null)
			{
				var tile = island.GetTile(hit.transform.GetSiblingIndex(), hit.triangleIndex);
				return Option.Some(tile);
			}
			return Option<Tile>.None;
		}
		return Option<Tile>.None;
	}
}
