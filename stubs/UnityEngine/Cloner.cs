// Stand-in for Unity's Instantiate: own code. Copies a GameObject tree with its components' serialized fields
// (references into the copied tree point into the copy), or a ScriptableObject's fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                EngineLoop.Message(copy, "Awake");
                EngineLoop.Message(copy, "OnEnable");
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = Shell(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (position.HasValue) { t.localPosition = position.Value; t.localRotation = rotation.Value; }
            if (parent != null)
            {
                if (position.HasValue) { t.SetParent(parent, true); }
                else if (worldPositionStays) { t.localPosition = source.transform.position; t.localRotation = source.transform.rotation; t.SetParent(parent, true); }
                else t.SetParent(parent, false);
            }
            Awaken(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = Shell(child.gameObject, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void Awaken(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                foreach (Component c in t.gameObject.components.ToArray()) EngineLoop.Track(c);
            if (root.activeInHierarchy) EngineLoop.ActivationChanged(root, true);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }
        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (f.DeclaringType.Assembly == engine || f.DeclaringType.Assembly.GetName().Name == "Mirror") return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))) && SerializableType(f.FieldType);
        }
        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType && !t.IsValueType && t.Assembly != engine) return false;
            return t.IsValueType || t.IsSerializable || t.Assembly == engine || t.IsInterface || t.IsAbstract;
        }

        /// <summary>As deserialization does: serialized fields left null get an empty string, array, list or object.</summary>
        internal static void FillSerializedNulls(object o)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType || f.FieldType.IsAbstract || f.FieldType.IsInterface || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (f.DeclaringType.Assembly == engine || f.DeclaringType.Assembly.GetName().Name == "Mirror") continue;
                if (f.FieldType == typeof(string)) f.SetValue(o, "");
                else if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(o, Activator.CreateInstance(f.FieldType));
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
            // Unity serializes plain class fields by value, so one instance shared by two fields
            // comes out as two separate copies and cycles are not kept. Here the map makes every
            // shared instance or cycle inside the copied tree resolve to one shared copy.
            if (map.TryGetValue(v, out object done)) return done;
            // Unity does not serialize delegate fields, so its clone keeps the value the new
            // instance was constructed with. Here the delegate is rebuilt, and each target that
            // lies in the copied tree is swapped for its copy.
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    object target = part.Target != null && map.TryGetValue(part.Target, out object nt) ? nt : part.Target;
                    result = Delegate.Combine(result, target == part.Target ? part : Delegate.CreateDelegate(t, target, part.Method));
                }
                return result;
            }
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == engine && t.Namespace == "UnityEngine") return v;
                object boxed = RuntimeHelpers.GetObjectValue(v);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(boxed, CopyValue(f.GetValue(boxed), map));
                return boxed;
            }
            if (!t.IsSerializable && t.Assembly != engine) return v;
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = obj;
            // Nested objects copy every field not marked NonSerialized here, private ones included
            // and whatever their type. Unity's serializer keeps only public or SerializeField
            // fields of serializable types inside nested classes.
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(obj, CopyValue(f.GetValue(v), map));
            return obj;
        }
    }
}
