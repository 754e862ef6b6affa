// Part of the engine stand-in (replaces Unity): LineRenderer, which keeps its points, colors and width and draws nothing.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] private Color startColorValue = Color.white;
        [SerializeField] private Color endColorValue = Color.white;
        [SerializeField] private float widthMultiplierValue = 1f;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return positions[index];
        }

        public Color startColor
        {
            get { return startColorValue; }
            set { startColorValue = value; }
        }

        public Color endColor
        {
            get { return endColorValue; }
            set { endColorValue = value; }
        }

        public float widthMultiplier
        {
            get { return widthMultiplierValue; }
            set { widthMultiplierValue = value; }
        }
    }
}
