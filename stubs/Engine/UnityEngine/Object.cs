// Stand-in for Unity's UnityEngine.Object: the base of every engine object, with Unity's fake
// null (a destroyed object equals null), Instantiate, Destroy and DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool IsDestroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        private static bool IsNull(Object obj) => obj is null || obj.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public override bool Equals(object other) => other is Object obj ? this == obj : other is null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        /// <summary>
        /// Copies a GameObject hierarchy, a component's GameObject or a ScriptableObject as Unity's
        /// serialiser does, then wakes the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Instantiate(original, null, false, default, default);

        /// <summary>
        /// The copy keeps the original's local position and rotation under the new parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCloner.Instantiate(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)ObjectCloner.Instantiate(original, null, true, position, rotation);

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// Keeps the target's root object across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.KeepOnLoad = true;
        }

        /// <summary>
        /// Objects of the type on active GameObjects of the loaded scenes; prefabs are not searched.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || go.IsPrefab)
                    continue;
                foreach (Component component in go.Components)
                {
                    if (component is T match)
                        found.Add(match);
                }
            }
            return found.ToArray();
        }
    }

    public enum FindObjectsSortMode
    {
        None
    }
}
