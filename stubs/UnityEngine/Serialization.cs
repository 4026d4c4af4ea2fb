// Plain stand-in for the Unity engine: what Unity's serializer does for the game's scripts.
// New components get their serialized fields filled (empty lists, events, strings), and
// Instantiate copies a hierarchy with the values of its public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Component Create(Type type, GameObject owner)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = owner;
            owner.components.Add(c);
            Engine.Changed();
            foreach (var field in SerializedFields(type))
                if (field.GetValue(c) == null) field.SetValue(c, NewValue(field.FieldType));
            return c;
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var copy = CopyObjects(source, null, map, pairs);
            foreach (var pair in pairs)
            {
                foreach (var field in SerializedFields(pair.Key.GetType()))
                    field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
            }
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, parent != null && source.activeSelf) { tag = source.tag };
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                Engine.Changed();
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform)
                CopyObjects(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (IsSerialized(f)) yield return f;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.FieldType.IsSubclassOf(typeof(Delegate))) return false;
            bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
            if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(t)) return false;
            // Any struct passes this test, and so do lists or arrays whose elements are lists or
            // arrays, but Unity needs [Serializable] on a custom struct and does not serialize
            // containers nested inside containers.
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t);
        }

        static object NewValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) return null;
            var value = Activator.CreateInstance(t, true);
            if (!(value is IList) && !(value is UnityEventBase))
                foreach (var field in SerializedFields(t))
                    if (field.GetValue(value) == null) field.SetValue(value, NewValue(field.FieldType));
            return value;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                // The copy shares the same AnimationCurve object as the source, where Unity's
                // Instantiate gives the copy a curve of its own.
                case AnimationCurve _:
                    return value;
                case UnityEventBase e:
                    return e.Copy(o => map.TryGetValue(o, out var m) ? m : o);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            var copy = Activator.CreateInstance(type, true);
            foreach (var field in SerializedFields(type))
                field.SetValue(copy, CopyValue(field.GetValue(value), map));
            return copy;
        }
    }
}
