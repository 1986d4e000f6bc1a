// Stand-in for Unity: Transform and RectTransform. Positions carry translation and scale; no rotation
// enters them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        /// <summary>
        /// Read-only in this stub, while Unity's parent can also be assigned, which reparents like
        /// SetParent with worldPositionStays true.
        /// </summary>
        public Transform parent { get { return _parent; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        private Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        /// <summary>
        /// Internal in this stub, while Unity's TransformPoint is public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point) { return position + Vector3.Scale(lossyScale, point); }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 delta = point - position;
            return new Vector3(delta.x / scale.x, delta.y / scale.y, delta.z / scale.z);
        }

        /// <summary>The child joins its parent's scene; with worldPositionStays its world position is kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
                Engine.MoveToScene(gameObject, parent.gameObject._scene);
            }
            if (worldPositionStays) position = world;
        }

        internal void ReplaceWith(Transform replacement)
        {
            replacement._parent = _parent;
            replacement._children = _children;
            replacement.localPosition = localPosition;
            replacement.localScale = localScale;
            replacement.localEulerAngles = localEulerAngles;
            foreach (Transform child in _children) child._parent = replacement;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = replacement;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right, around the pivot at the centre.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            float x = sizeDelta.x * 0.5f;
            float y = sizeDelta.y * 0.5f;
            fourCornersArray[0] = TransformPoint(new Vector3(-x, -y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(-x, y, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(x, y, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(x, -y, 0f));
        }
    }
}
