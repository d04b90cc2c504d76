// Stand-in for Unity's UnityEngine.Transform: position, rotation and scale in a parent-child
// hierarchy; enumerating it gives its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable<Transform>
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        internal Transform root => _parent == null ? this : _parent.root;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Inverse(_parent.rotation) * value;
        }

        private Vector3 LossyScale
        {
            get
            {
                Vector3 scale = localScale;
                Vector3 parentScale = _parent == null ? Vector3.one : _parent.LossyScale;
                return new Vector3(scale.x * parentScale.x, scale.y * parentScale.y, scale.z * parentScale.z);
            }
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scale = LossyScale;
            return position + rotation * new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Inverse(rotation) * (point - position);
            Vector3 scale = LossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        private static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        /// <summary>
        /// Keeps the world position and rotation unless told otherwise; the object's active state
        /// follows its new parent.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (_parent == newParent)
                return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = newParent;
            _parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            EngineLoop.ActiveChanged(gameObject, wasActive);
        }

        internal void ReplaceOf(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            _children.AddRange(old._children);
            foreach (Transform child in _children)
                child._parent = this;
            _parent = old._parent;
            if (_parent != null)
                _parent._children[_parent._children.IndexOf(old)] = this;
        }

        internal void Detach()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        /// <summary>
        /// Enumerates a snapshot, so reparenting children mid-loop visits all of them; Unity walks
        /// the live list by index and skips some.
        /// </summary>
        public IEnumerator<Transform> GetEnumerator() => new List<Transform>(_children).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Stand-in for Unity's RectTransform: a UI object's transform.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
