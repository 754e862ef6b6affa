/*
 * Draws a pie chart as stacked filled Images under this transform, one per slice. Each is radially
 * filled to its share of the total and rotated to begin where the slices before it end. A slice
 * registers itself in the chart's list when constructed, and constructing it or changing its Value
 * recomputes Sum and lays out every slice again.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PieChart : MonoBehaviour
{
    [SerializeField] Sprite sprite;

    /// <summary>
    /// List order is the angular order of the slices around the chart.
    /// </summary>
    List<Slice> slices = new List<Slice>();

    public float Sum { get; private set; }
    public int Count { get { return slices.Count; } }
    public IEnumerable<Slice> Slices { get { return slices; } }

    public Slice AddSlice(Color color, float value)
    {
        return new Slice(this, color, value);
    }

    public class Slice
    {
        PieChart pieChart;
        Image image;

        private float value;

        public Slice(PieChart pieChart, Color color, float value)
        {
            this.pieChart = pieChart;
            this.value = value;
            // Added before UpdatePieChart runs so the new slice counts toward the sum and gets its
            // own angle.
            this.pieChart.slices.Add(this);

            var go = new GameObject("Slice");

            go.transform.SetParent(this.pieChart.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            this.image = go.AddComponent<Image>();
            this.image.sprite = pieChart.sprite;

            this.image.fillMethod = Image.FillMethod.Radial360;
            // Counterclockwise fill pairs with the positive Z rotations from SlicesAngles, so each
            // slice starts where the previous one's fill ended.
            this.image.fillClockwise = false;
            this.image.type = Image.Type.Filled;
            this.image.color = color;

            UpdatePieChart();
        }

        public float Value
        {
            get { return value; }
            set
            {
                this.value = value;
                UpdatePieChart();
            }
        }

        public Color Color
        {
            get { return image.color; }
            set { image.color = value; }
        }

        /// <summary>
        /// Value divided by the Sum computed at the last layout.
        /// </summary>
        public Float01 Share { get { return (Value / pieChart.Sum).ToFloat01(); } }

        private void UpdatePieChart()
        {
            float sum = 0.0f;
            foreach (var sl in pieChart.slices)
            { sum += sl.value; }
            pieChart.Sum = sum;

            int s = 0;
            foreach (float angle in SlicesAngles())
            {
                var slice = pieChart.slices[s];

                // Values 1 and 3 give fills 0.25 and 0.75 and rotations 0 and 90 degrees. A zero
                // sum leaves every slice empty.
                slice.image.fillAmount = sum > 0.0f ? slice.Value / sum : 0.0f;
                slice.image.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
                s++;
            }
        }

        /// <summary>
        /// Yields exactly one angle per slice: 0 for the first, then the running total of the
        /// earlier slices' shares times 360. The last slice's own extent never starts another
        /// slice, hence SkipLast(1).
        /// </summary>
        private IEnumerable<float> SlicesAngles()
        {
            if (pieChart.slices.Count > 0)
            {
                yield return 0.0f;

                float sum = pieChart.Sum;
                float angle = 0.0f;
                foreach (var slice in pieChart.slices.SkipLast(1))
                {
                    float slice_t = sum > 0.0f ? slice.Value / sum : 0.0f;
                    angle += slice_t * 360.0f;

                    yield return angle;
                }
            }
        }
    }
}
