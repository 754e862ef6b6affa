// Part of the engine stand-in (replaces Unity): Transform (position, rotation, scale and the hierarchy) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            parentValue = other.parentValue;
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
            children.AddRange(other.children);
            foreach (Transform child in children)
            {
                child.parentValue = this;
            }
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(other)] = this;
            }
        }

        // Local values ---------------------------------------------------------------------

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        // World values ---------------------------------------------------------------------

        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentValue == null ? local : parentValue.localToWorldMatrix * local;
            }
        }

        /// <summary>
        /// Both localToWorldMatrix and this matrix are internal in this stub, whereas Unity exposes
        /// both as public read-only properties.
        /// </summary>
        internal Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.localToWorldMatrix.MultiplyPoint3x4(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// This property is internal in this stub but public in Unity. It also multiplies local
        /// scales axis by axis up the parent chain and ignores rotation. Unity derives lossyScale
        /// from the world matrix, so under a rotated parent with unequal axis scales the two give
        /// different results.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        /// <summary>
        /// Unlike Unity, where up can also be set, this stub gives up no setter.
        /// </summary>
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotationValue = localRotationValue * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotationValue = localRotationValue * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            position = point + delta * (position - point);
            rotation = delta * rotation;
        }

        // Hierarchy ------------------------------------------------------------------------

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>
        /// This stub makes no check against a parent that is this transform or one of its
        /// descendants. Unity refuses such a parent and leaves the hierarchy unchanged.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parentValue == parent)
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            else
            {
                // A root that goes under another object joins that object's scene.
                gameObject.sceneHandle = 0;
            }
            parentValue = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                gameObject.sceneHandle = Runtime.activeSceneHandle;
                gameObject.isAsset = false;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScaleValue = new Vector3(
                    parentScale.x == 0 ? worldScale.x : worldScale.x / parentScale.x,
                    parentScale.y == 0 ? worldScale.y : worldScale.y / parentScale.y,
                    parentScale.z == 0 ? worldScale.z : worldScale.z / parentScale.z);
            }
            Runtime.OnActiveChanged(gameObject, wasActive);
        }

        /// <summary>
        /// For a root transform this stub always returns 0. Unity returns the root's index among
        /// the root objects of its scene.
        /// </summary>
        public int GetSiblingIndex()
        {
            return parentValue == null ? 0 : parentValue.children.IndexOf(this);
        }

        /// <summary>
        /// For a root transform this stub does nothing. Unity reorders the root among the root
        /// objects of its scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null)
            {
                return;
            }
            List<Transform> siblings = parentValue.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField]
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField]
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Keep(() => m_AnchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Keep(() => m_AnchorMax = value); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        // The rectangle of the parent, when the parent is a RectTransform.
        private Rect ParentRect
        {
            get
            {
                RectTransform parentRect = parent as RectTransform;
                return parentRect == null ? new Rect(0, 0, 0, 0) : parentRect.rect;
            }
        }

        // Where in the parent the anchors put this pivot when anchoredPosition is zero.
        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return new Vector2(
                    p.x + p.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    p.y + p.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        // Changes anchors while the anchored position stays.
        private void Keep(System.Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float width = (m_AnchorMax.x - m_AnchorMin.x) * p.width + m_SizeDelta.x;
                float height = (m_AnchorMax.y - m_AnchorMin.y) * p.height + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            int i = (int)axis;
            Vector2 delta = m_SizeDelta;
            delta[i] = size - (i == 0 ? p.width : p.height) * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = delta;
        }
    }
}
