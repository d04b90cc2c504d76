// Stand-in for Unity's serialiser as Instantiate uses it: public and [SerializeField] fields are
// copied, references into the copied hierarchy point at the copies, other fields keep their
// initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                copy.name = asset.name + "(Clone)";
                CopyFields(asset, copy, new Dictionary<Object, Object>());
                return copy;
            }

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            EngineLoop.Build(() =>
            {
                root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map);
                }
                root.transform.SetParent(parent, false);
                if (placed)
                {
                    root.transform.position = position;
                    root.transform.rotation = rotation;
                }
            });
            EngineLoop.Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.activeSelf = source.activeSelf;
            if (source.transform is RectTransform)
                go.AddComponent<RectTransform>();
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source.Components)
            {
                if (component is Transform || component.IsDestroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                return false;
            return field.IsPublic || field.IsDefined(typeof(SerializeField));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy here; Unity's serialiser does not keep null
                // for a string, array, List or [Serializable] class field and gives the copy an
                // empty one.
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object copy) ? copy : obj;
                case string _:
                    return value;
                case UnityEventBase unityEvent:
                    return unityEvent.Copy();
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            // A value of a class without [Serializable], such as a Dictionary, is handed to the
            // copy as the same reference; Unity does not serialise such a field, so its copy keeps
            // the value its constructor gives.
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute)))
                return value;
            // A serializable struct or class is copied field by field, so its references are
            // remapped too.
            object result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, result, map);
            return result;
        }
    }
}
