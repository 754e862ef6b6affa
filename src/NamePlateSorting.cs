/*
 * Orders city name-plate canvases so that nearer plates draw over farther ones. Plates are
 * registered with Add and Remove. On each time-unit tick the list is sorted by squared distance to
 * the game camera, farthest first, and each plate gets an increasing sorting order starting at
 * -100. The static instance points to the last component that woke and is cleared when that
 * component is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NamePlateSorting : GameTimeSystem, ITimeUnitUpdate
{

    [SerializeField] private Camera gameCamera;
    /// <summary>
    /// A plate whose city transform is gone keeps its last dst and still sorts by that value.
    /// </summary>
    private List<Plate> cityPlates = new List<Plate>();
    public static NamePlateSorting instance { get; private set; }


    private void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        instance = null;
    }

    public void Add(Canvas plateCanvas, Transform cityTransform) {
        cityPlates.Add(new Plate(plateCanvas, cityTransform, 0));
    }


    /// <summary>
    /// Removes only the first entry that holds this canvas.
    /// </summary>
    public void Remove(Canvas plateCanvas) {
        for (int i = 0; i < cityPlates.Count; i++) {
            if (cityPlates[i].plateCanvas == plateCanvas) {
                cityPlates.RemoveAt(i);
                return;
            }
        }
    }

    public void TimeUnitUpdate()
    {
        if (gameCamera == null) {
            return;
        }

        foreach (Plate c in cityPlates) {
            if (c.cityTransform != null) {
                // Squared distance skips the square root and keeps the same ordering.
                c.dst = (gameCamera.transform.position - c.cityTransform.position).sqrMagnitude;

            }
        }

        // Descending by distance, so the farthest plate gets index 0.
        cityPlates.Sort(new Comparison<Plate>((a, b) => {
            return b.dst.CompareTo(a.dst);
        }));

        for (int i = 0; i < cityPlates.Count; i++) {
            if (cityPlates[i].plateCanvas != null) {
                // e.g. three plates sorted farthest first get -100, -99 and -98, so the closest
                // draws on top.
                cityPlates[i].plateCanvas.sortingOrder = -100 + i;
            }
        }
    }

    public class Plate {
        public Canvas plateCanvas;
        public Transform cityTransform;
        public float dst;

        public Plate(Canvas plateCanvas, Transform cityTransform, float dst) {
            this.plateCanvas = plateCanvas;
            this.cityTransform = cityTransform;
            this.dst = dst;
        }
    }
}
