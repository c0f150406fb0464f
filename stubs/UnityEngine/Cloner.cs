// Stand-in for Unity's Instantiate (UnityEngine): copies a hierarchy and each component's serialized
// fields (public or [SerializeField]); references inside the copied hierarchy point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object notSerialized = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            // Only a GameObject is accepted, and a component passed in fails this cast, whereas
            // Unity clones the component's GameObject and returns the matching component.
            GameObject source = (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyHierarchy(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                    CopyFields(from, pair.Value, map);
                    (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                }
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            else
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            if (root.activeInHierarchy) Engine.Wake(root.GetComponentsInChildren<MonoBehaviour>(true));
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            map[source] = copy;
            if (!source.activeSelf) copy.SetActive(false);
            Transform from = source.transform;
            Transform to = copy.transform;
            if (from is RectTransform rect)
            {
                copy.components.Clear();
                RectTransform rectCopy = new RectTransform { sizeDelta = rect.sizeDelta };
                copy.Attach(rectCopy);
                to = rectCopy;
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                if (c is Behaviour b) ((Behaviour)made).enabled = b.enabled;
                map[c] = made;
            }
            foreach (Transform child in from.children.ToArray())
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in JsonUtility.Fields(from.GetType()))
            {
                object value = Copy(field.GetValue(from), map);
                if (value != notSerialized) field.SetValue(to, value);
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            // Null stays null here, unlike Unity, where a null field of a serializable class comes
            // back as a new instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            // Any struct, even one without [Serializable], is copied here by value, whereas Unity
            // leaves custom structs that are not marked serializable at their defaults.
            if (value is Delegate || !type.IsSerializable) return type.IsValueType ? value : notSerialized;
            object result = JsonUtility.Create(type);
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            CopyFields(value, result, map);
            (result as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return result;
        }
    }
}
