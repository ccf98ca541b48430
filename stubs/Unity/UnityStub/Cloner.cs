// Part of the Unity stand-in (not Unity API): Object.Instantiate as Unity does it (the object with
// its children and components; references inside the copy point at the copied objects) and the
// serializer's habit of creating UnityEvent fields that the code leaves null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStub
{
    internal static class Cloner
    {
        static readonly Type[] coreTypes = { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject) };

        /// <summary>
        /// worldSpace is ignored, so a clone given a parent always keeps its local values, as with
        /// Unity's instantiateInWorldSpace false.
        /// </summary>
        internal static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent, bool worldSpace)
        {
            if (original is GameObject go) return CloneGameObject(go, parent);
            if (original is Component c)
            {
                var cloneGo = CloneGameObject(c.gameObject, parent);
                int index = c.gameObject.components.IndexOf(c);
                return cloneGo.components[index];
            }
            var copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = Build(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, pair.Value, map);
            bool active = clone.activeSelf_;
            clone.activeSelf_ = false;
            if (parent != null) clone.transform.SetParent(parent, false);
            clone.activeSelf_ = active;
            if (clone.activeInHierarchy) Host.ActiveChanged(clone, true);
            return clone;
        }

        static GameObject Build(GameObject original, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone.activeSelf_ = original.activeSelf_;
            map[original] = clone;
            CopyTransform(original.transform, clone.transform);
            map[original.transform] = clone.transform;
            foreach (var c in original.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(clone);
                if (c is Behaviour b) ((Behaviour)cc).enabled_ = b.enabled_;
                clone.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in original.transform.children)
            {
                var cg = Build(child.gameObject, map);
                Host.UnregisterRoot(cg);
                cg.transform.SetParentRaw(clone.transform);
            }
            return clone;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.Name != "mParent" && f.Name != "children") f.SetValue(to, f.GetValue(from));
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (f.DeclaringType.Assembly == typeof(Host).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && !coreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        static object CopyValue(object value, Type declared, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is UnityEngine.Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType || value is Delegate) return value;
            // A copied UnityEvent is a new empty one here, so persistent listeners are lost, while
            // Unity's Instantiate copies them.
            if (value is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(type, true);
            if (value is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                // The map keeps one copy per source instance, so shared references stay shared
                // here, while Unity's serializer copies a plain [Serializable] class by value into
                // separate instances.
                if (map.TryGetValue(value, out var done)) return done;
                var copy = Activator.CreateInstance(type, true);
                map[value] = copy;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map));
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Fills the serialized fields the code leaves null as Unity's serializer does: UnityEvents
        /// and [Serializable] classes get an instance (their own fields in turn), strings, lists
        /// and arrays an empty one.
        /// </summary>
        internal static void CreateSerializedDefaults(object c, int depth = 0)
        {
            if (depth > 7) return;
            for (var t = c.GetType(); t != null && !coreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(c) != null || f.FieldType.Assembly == typeof(Host).Assembly && !typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    var type = f.FieldType;
                    if (type == typeof(string)) f.SetValue(c, "");
                    else if (type.IsArray) f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(type));
                    else if (!type.IsAbstract && !type.IsInterface && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                        && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(type);
                        f.SetValue(c, value);
                        CreateSerializedDefaults(value, depth + 1);
                    }
                }
        }
    }
}
