// Stand-in for UnityEngine.JsonUtility (Unity engine): public and [SerializeField] fields, nested [Serializable]
// classes, structs, lists and arrays, written and read as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, SkipValidation = true };
                using (var w = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(w, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Malformed JSON makes JsonDocument.Parse throw JsonException here, where Unity's
            // FromJson throws ArgumentException.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return (T)ReadValue(typeof(T), doc.RootElement, null, 0);
            }
        }

        // The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized],
        // of a type it can serialize; base class fields first.
        static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    fields.Add(f);
                }
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !IsList(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]) && !IsList(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || t == typeof(decimal)) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type t)
        {
            return t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            Type type = obj.GetType();
            foreach (FieldInfo f in SerializedFields(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type type, object value, int depth)
        {
            if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type == typeof(float)) WriteFloat(w, (float)value);
            else if (type == typeof(double)) WriteFloat(w, (double)value);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (type == typeof(char)) w.WriteNumberValue((char)value);
            else if (type == typeof(ulong)) w.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                // Object references are written as Unity does, by instance id.
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null && depth <= MaxDepth)
                {
                    foreach (object item in (IEnumerable)value) WriteValue(w, element, item, depth);
                }
                w.WriteEndArray();
            }
            else
            {
                if (depth > MaxDepth)
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                    return;
                }
                WriteObject(w, value ?? NewInstance(type), depth);
            }
        }

        static void WriteFloat(Utf8JsonWriter w, double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                w.WriteRawValue(double.IsNaN(value) ? "NaN" : value > 0 ? "Infinity" : "-Infinity", true);
                return;
            }
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) text += ".0";
            w.WriteRawValue(text, true);
        }

        static void WriteFloat(Utf8JsonWriter w, float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                WriteFloat(w, (double)value);
                return;
            }
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) text += ".0";
            w.WriteRawValue(text, true);
        }

        static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object obj = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            return obj;
        }

        // Unity never leaves a serialized field null: strings become "", lists and arrays empty,
        // nested classes new instances.
        static void FillNulls(object obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (f.FieldType == typeof(string)) f.SetValue(obj, "");
                else if (f.FieldType.IsArray) f.SetValue(obj, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (IsList(f.FieldType)) f.SetValue(obj, Activator.CreateInstance(f.FieldType));
                else if (!f.FieldType.IsValueType && depth < MaxDepth)
                {
                    object nested = NewInstance(f.FieldType);
                    FillNulls(nested, depth + 1);
                    f.SetValue(obj, nested);
                }
            }
        }

        static object ReadValue(Type type, JsonElement e, object existing, int depth)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : existing ?? "";
            if (type == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetBoolean();
                if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
                return existing ?? false;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (e.ValueKind != JsonValueKind.Number) return existing ?? Activator.CreateInstance(type);
                if (type == typeof(float)) return e.GetSingle();
                if (type == typeof(double)) return e.GetDouble();
                double number = e.GetDouble();
                if (type.IsEnum) return Enum.ToObject(type, (long)number);
                return Convert.ChangeType(Math.Truncate(number), type, CultureInfo.InvariantCulture);
            }
            // At the top level this gives null for a type derived from UnityEngine.Object, because
            // no existing value is passed in; Unity's FromJson throws ArgumentException for such a
            // type.
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (IsList(type))
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(element, item, null, depth + 1));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return existing;
            object obj = existing ?? NewInstance(type);
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (e.TryGetProperty(f.Name, out JsonElement value))
                {
                    f.SetValue(obj, ReadValue(f.FieldType, value, f.GetValue(obj), depth + 1));
                }
            }
            if (depth < MaxDepth) FillNulls(obj, depth);
            return obj;
        }
    }
}
