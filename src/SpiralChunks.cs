using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The time spiral: one chunk per overlay button, laid along a spiral that turns with offset, so
/// that the chunk at index offset sits in front; each overlay button follows its chunk on screen.
/// </summary>
public class SpiralChunks : MonoBehaviour
{
    public struct Interval
    {
        public float min;
        public float max;

        public Interval(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float Clamp(float value)
        {
            return Mathf.Clamp(value, min, max);
        }
    }

    /// <summary>
    /// Position along the spiral in chunks: 0 puts the first chunk in front, 2.5 halfway between
    /// the third and the fourth.
    /// </summary>
    public float offset;

    [SerializeField] private GameObject chunkPrefab;
    [SerializeField] private new Camera camera;
    [SerializeField] private float radius = 4f;
    [SerializeField] private float degreesPerChunk = 30f;
    [SerializeField] private float heightPerChunk = 0.4f;

    private readonly List<Transform> chunks = new List<Transform>();
    private List<HistoryEventButton> overlayButtons = new List<HistoryEventButton>();

    /// <summary>
    /// From the first chunk to the last; 0 to 0 without any.
    /// </summary>
    public Interval OffsetInterval
    {
        get { return new Interval(0f, Mathf.Max(0, overlayButtons.Count - 1)); }
    }

    /// <summary>
    /// Makes one chunk for each button, in the buttons' order.
    /// </summary>
    public void SetOverlayButtons(List<HistoryEventButton> buttons)
    {
        overlayButtons = buttons;
        while (chunks.Count < buttons.Count)
        {
            chunks.Add(Instantiate(chunkPrefab, transform).transform);
        }
        while (chunks.Count > buttons.Count)
        {
            Destroy(chunks[chunks.Count - 1].gameObject);
            chunks.RemoveAt(chunks.Count - 1);
        }
    }

    private void LateUpdate()
    {
        for (var i = 0; i < chunks.Count; i++)
        {
            // Chunks after the offset wind up and around, earlier ones down.
            var steps = i - offset;
            var rotation = Quaternion.Euler(0f, steps * degreesPerChunk, 0f);
            chunks[i].localPosition = rotation * (Vector3.back * radius) + Vector3.up * (steps * heightPerChunk);
            chunks[i].localRotation = rotation;
            overlayButtons[i].transform.position = camera.WorldToScreenPoint(chunks[i].position);
        }
    }
}
