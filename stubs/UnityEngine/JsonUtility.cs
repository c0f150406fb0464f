// Stand-in for Unity's JsonUtility (UnityEngine): the public and [SerializeField] fields of
// [Serializable] types, arrays and lists, with ISerializationCallbackReceiver; the JSON text itself
// is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            // Unity's ToJson writes only a class or struct object, including a MonoBehaviour or
            // ScriptableObject, field by field; here an array, list or primitive at the top
            // becomes a JSON array or value, and a UnityEngine.Object gets no node from Write.
            return obj == null ? "" : Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            return string.IsNullOrEmpty(json) ? null : Read(JsonNode.Parse(json), type);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                // Unity also leaves out fields whose own class or struct lacks [Serializable];
                // this filter does not look at the field's type.
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly));
            }
            return fields;
        }

        // Types with no parameterless constructor are made without one, as Unity does.
        internal static object Create(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt32(e));
                case float f: return float.IsFinite(f) ? JsonValue.Create(f) : JsonValue.Create(f.ToString(CultureInfo.InvariantCulture));
                case double d: return double.IsFinite(d) ? JsonValue.Create(d) : JsonValue.Create(d.ToString(CultureInfo.InvariantCulture));
                case IConvertible c when value.GetType().IsPrimitive: return JsonValue.Create(c.ToInt64(CultureInfo.InvariantCulture));
                // Unity writes a UnityEngine.Object field as an object holding its instance ID;
                // this stub writes null.
                case Object _: return null;
                case IList list:
                    JsonArray array = new JsonArray();
                    foreach (object item in list) array.Add(Write(item));
                    return array;
            }
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            JsonObject node = new JsonObject();
            foreach (FieldInfo field in Fields(value.GetType()))
            {
                node[field.Name] = Write(field.GetValue(value));
            }
            return node;
        }

        static object Read(JsonNode node, Type type)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
            if (type == typeof(float) || type == typeof(double))
            {
                double d = node.GetValueKind() == JsonValueKind.String ? double.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture) : node.GetValue<double>();
                return Convert.ChangeType(d, type);
            }
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<long>(), type);
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (type.IsArray)
            {
                JsonArray items = node.AsArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            object result = Create(type);
            if (result is IList list && type.IsGenericType)
            {
                foreach (JsonNode item in node.AsArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            JsonObject obj = node.AsObject();
            foreach (FieldInfo field in Fields(type))
            {
                if (obj.TryGetPropertyValue(field.Name, out JsonNode child)) field.SetValue(result, Read(child, field.FieldType));
            }
            (result as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return result;
        }
    }
}
