// Stand-in for Unity's UnityEngine.GameObject: a named object with components, a transform, a
// layer, a tag and an active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeepOnLoad;
        private bool _isPrefabAsset;

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.Register(this);
        }

        /// <summary>
        /// A prefab asset, as the host part builds it: it never wakes or updates, FindObjectsByType
        /// does not see it, and scene loads keep it; Instantiate makes live copies of it.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab._isPrefabAsset = true;
            return prefab;
        }

        internal bool IsPrefab => transform.root.gameObject._isPrefabAsset;

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            EngineLoop.ActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// On an active object Awake and OnEnable run at once, unless a scene is being built.
        /// Adding a RectTransform replaces the Transform, as in Unity.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform newTransform)
            {
                newTransform.ReplaceOf(transform);
                Components[0] = newTransform;
                newTransform.gameObject = this;
                transform = newTransform;
                return newTransform;
            }
            Attach(component);
            EngineLoop.Wake(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
            {
                if (component is T match && !component.IsDestroyed)
                    return match;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>
        /// Depth first from this object, skipping inactive children.
        /// </summary>
        internal T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                    continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default;
        }
    }
}
