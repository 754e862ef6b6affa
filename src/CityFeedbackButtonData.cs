/*
 * Serializable settings for one feedback button: grid offset, per-tier sprites and tooltips, an
 * optional alternative prefab, and an enabled flag.
 */
using System;
using UnityEngine;

[Serializable]
public class CityFeedbackButtonData {
	[SerializeField] public Vector2 gridOffset;
	[SerializeField] public Sprite[] sprite;
	[SerializeField, Multiline] public string[] tooltip;
	[Tooltip("If left as null, default prefab will be used")]
	[SerializeField] public GameObject altPrefab;
	[SerializeField] public bool enabled = true;
}
