// Stand-in for Unity's Transform and RectTransform (not Unity's code): only what the game's scripts call.
// Geometry has no rotation: world = parent world + parent lossyScale * local (component-wise).
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent => parentTransform;
        public int childCount => children.Count;

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Mul(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransform(value); }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Mul(lossyScale, point);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            Link(parent);
            if (worldPositionStays)
            {
                localPosition = parent == null ? worldPosition : parent.InverseTransform(worldPosition);
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                Vector3 ls = localScale;
                localScale = new Vector3(Div(worldScale.x, ps.x, ls.x), Div(worldScale.y, ps.y, ls.y), Div(worldScale.z, ps.z, ls.z));
            }
            Engine.OnHierarchyChange(gameObject, was);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        // Re-links without keeping world values or running lifecycle messages.
        internal void Link(Transform parent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        // World point to this transform's local space (a zero scale axis maps to 0).
        Vector3 InverseTransform(Vector3 world)
        {
            Vector3 p = position;
            Vector3 s = lossyScale;
            return new Vector3(Div(world.x - p.x, s.x, 0f), Div(world.y - p.y, s.y, 0f), Div(world.z - p.z, s.z, 0f));
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static float Div(float a, float b, float fallback)
        {
            return b == 0f ? fallback : a / b;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // Maps straight onto localPosition x and y. Unity measures anchoredPosition from the
            // anchors instead.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // The size here is always sizeDelta. In Unity, rect's size equals sizeDelta only when
            // the anchors meet at one point.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        // Order: bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCorners)
        {
            Rect r = rect;
            fourCorners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCorners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCorners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCorners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
