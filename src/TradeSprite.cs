/*
 * Billboard sprite for a traded resource. SetSprite picks the sprite for the resource, and
 * SetProgress places it beside a point on a LineRenderer. After that, Update keeps it facing the
 * main camera and re-places it above or below that point every frame.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TradeSprite : MonoBehaviour
{
	public Sprite foodSprite;
	public Sprite metalSprite;
	public Sprite gemSprite;
	public Sprite goldSprite;
	public Sprite obsidianSprite;
	public Sprite wealthSprite;
	[System.NonSerialized] public BezierSpline spline; 

	private SpriteRenderer renderer;
	private Camera camera;
	private LineRenderer line;
	public float heightAboveLine = 2.5f;
	private Vector3 splinePos = Vector3.zero;

	void Awake()
	{
		camera = Camera.main;
		renderer = GetComponent<SpriteRenderer>();
	}

	public void SetSprite(Resource resource)
	{
		switch (resource)
		{
			case Resource.Metal: renderer.sprite = metalSprite; break;
			case Resource.Food: renderer.sprite = foodSprite; break;
			case Resource.Gems: renderer.sprite = gemSprite; break;
			case Resource.Gold: renderer.sprite = goldSprite; break;
			case Resource.Obsidian: renderer.sprite = obsidianSprite; break;
			case Resource.Wealth: renderer.sprite = wealthSprite; break;
			// Resources without a case show no sprite.
			default: renderer.sprite = null; break;
		}
	}

	void Update()
	{
		transform.rotation = camera.transform.rotation;
		if (line != null)
			UpdateHeight();
	}

	public void SetProgress(LineRenderer lineRenderer, Vector3 splinePoint)
	{
		line = lineRenderer;
		splinePos = splinePoint;
		UpdateHeight();
	}

	private void UpdateHeight()
	{
		var p = splinePos;
		// The offset used is always 1.4, assigned on each call over the field's value.
		heightAboveLine = 1.4f;
		// The cross product is taken between the line's start-to-end direction and the direction
		// from its start to the camera. A negative y puts the sprite above the point and anything
		// else puts it below, including the no-line case, where the vector is zero.
		p.y += (CrossProduct().y < 0) ? heightAboveLine : -heightAboveLine;
		transform.position = p;
	}

	private Vector3 CrossProduct()
	{
		if (line == null)
			return Vector3.zero;
		Vector3 lineDir = (line.GetPosition(line.positionCount - 1) - line.GetPosition(0)).normalized;
		Vector3 cameraDir = (camera.transform.position - line.GetPosition(0)).normalized;
		return Vector3.Cross(lineDir, cameraDir);
	}
}
