// Part of the engine stand-in (replaces Unity): CullingGroup and CullingGroupEvent. The group keeps its spheres, camera and distances;
// the engine reports visibility changes found while rendering, and the stand-in renders nothing, so no sphere ever becomes visible.
using System;

namespace UnityEngine
{
    public struct CullingGroupEvent
    {
        private int indexValue;
        private bool wasVisible;
        private bool visible;
        private int currentDistanceValue;
        private int previousDistanceValue;

        public int index { get { return indexValue; } }

        public bool isVisible { get { return visible; } }

        public bool hasBecomeVisible { get { return visible && !wasVisible; } }

        public bool hasBecomeInvisible { get { return !visible && wasVisible; } }

        public int currentDistance { get { return currentDistanceValue; } }

        public int previousDistance { get { return previousDistanceValue; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] spheres;
        private int sphereCount;
        private Transform distanceReference;
        private float[] boundingDistances = new float[0];

        public StateChanged onStateChanged;

        public CullingGroup()
        {
            enabled = true;
        }

        public bool enabled { get; set; }

        public Camera targetCamera { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array;
        }

        public void SetBoundingSphereCount(int count)
        {
            sphereCount = count;
        }

        public void SetDistanceReferencePoint(Transform transform)
        {
            distanceReference = transform;
        }

        public void SetBoundingDistances(float[] distances)
        {
            boundingDistances = (float[])distances.Clone();
        }

        public void Dispose()
        {
            spheres = null;
            sphereCount = 0;
            distanceReference = null;
            onStateChanged = null;
            targetCamera = null;
        }
    }
}
