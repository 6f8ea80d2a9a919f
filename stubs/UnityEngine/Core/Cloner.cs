// Stand-in for Unity's serializer (Unity engine): the default values a new script's serialized
// fields get, and Instantiate's deep copy of a hierarchy whose references into the copied
// hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
            }
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static bool SerializableClass(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>Empty arrays, lists and strings and new [Serializable] objects for a game script's serialized fields.</summary>
        internal static void ApplySerializerDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in AllFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine || !Serialized(f) || f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (SerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    ApplySerializerDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A copy made by MemberwiseClone here shares its arrays, lists and class-typed
                // field values with the original, unlike Unity's Instantiate, which gives the copy
                // its own serialized data.
                var copy = (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            Host.SuspendAwake();
            GameObject clone;
            try
            {
                clone = CopyTree(source, map);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from) CopyFields(from, pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null)
                {
                    if (position.HasValue || worldPositionStays)
                    {
                        t.SetParent(parent, true);
                    }
                    else
                    {
                        t.SetParent(parent, false);
                    }
                }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            }
            finally
            {
                Host.ResumeAwake(map.Values.OfType<GameObject>().Take(1));
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            go.tag = source.tag;
            go.layer = source.layer;
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.attachedTo = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) Host.behaviours.Add(mb);
                if (copy is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in AllFields(from.GetType()))
            {
                Assembly owner = f.DeclaringType.Assembly;
                if (f.DeclaringType.Namespace == "UnityEngine" && CoreTypes.Contains(f.DeclaringType)) continue;
                if (owner != engine && !Serialized(f)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map, owner != engine));
            }
        }

        static readonly HashSet<Type> CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform)
        };

        static object CopyValue(object value, Dictionary<Object, Object> map, bool game)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, game), i);
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map, game));
                    return copy;
            }
            // This copies a value by its runtime type, so a derived instance held in a base-typed
            // field stays derived. Unity's default serializer stores it as the field's declared
            // type and drops the derived part.
            Type t = value.GetType();
            if (SerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(t);
                CopyFields(value, copy, map);
                return copy;
            }
            // Values that are not serialized as copies, such as non-[Serializable] classes and
            // dictionaries, are shared by reference with the original here. In Unity they are not
            // carried over to the clone.
            return value;
        }
    }
}
