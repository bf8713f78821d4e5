// Engine stand-in: the base of every engine object (identity, copies, destruction, look-ups).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";


        // ---- copies ----

        public static Object Instantiate(Object original) => Copy(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Copy(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copy(original, position, rotation);

        static Object Copy(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A source that is neither a GameObject nor a Component is only cloned shallowly
                // here, so its arrays, lists and nested objects stay shared with the original;
                // Unity instead gives the clone its own copy of the serialized data.
                var clone = (Object)original.MemberwiseClone();
                clone.destroyed = false;
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            copy.EnterScene();
            return original is Component oc ? map[oc] : copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false);
            go.activeSelf = src.activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.placeholder = src.placeholder;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = NewComponentLike(c);
                go.AttachComponent(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children.ToArray())
                CopyTree(child.gameObject, map).transform.SetParentNoActivate(go.transform, false);
            return go;
        }

        static Component NewComponentLike(Component c)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly)
            {
                var nc = (Component)c.MemberwiseClone();
                nc.ResetCopy();
                return nc;
            }
            return (Component)Activator.CreateInstance(c.GetType(), true);
        }

        // The engine copies the serialized state: everything of its own components, the public and
        // [SerializeField] fields of the game's, with references into the copied tree pointed at the copies.
        static void CopyFields(Component from, Component to, Dictionary<object, Object> map)
        {
            bool own = from.GetType().Assembly == typeof(Object).Assembly;
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (own) { f.SetValue(to, CopyValue(f.GetValue(from), map, 0)); continue; }
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField")) || !Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Assembly == typeof(Object).Assembly || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
        }

        static object CopyValue(object v, Dictionary<object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map, depth + 1));
                    return nl;
            }
            Type t = v.GetType();
            // an event's listeners added at run time are not part of the copy
            for (Type e = t; e != null; e = e.BaseType)
                if (e == typeof(UnityEvent) || e.IsGenericType && e.GetGenericTypeDefinition() == typeof(UnityEvent<>))
                    return Activator.CreateInstance(t, true);
            if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || depth > 7 || t.Assembly == typeof(Object).Assembly || typeof(Delegate).IsAssignableFrom(t)) return v;
            object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }

        // ---- destruction ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            EngineLoop.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go: go.DestroyTree(); break;
                case Transform t: DestroyNow(t.gameObject); break;
                case Component c: c.gameObject.RemoveComponent(c); break;
                default: obj.destroyed = true; break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // On a child object this stub moves the object's whole root hierarchy to the kept
            // scene; Unity acts only on root GameObjects and, for a child, logs a warning and
            // leaves it alone.
            if (go != null) go.transform.root.gameObject.scene = EngineLoop.KeptScene;
        }

        // ---- look-ups ----

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        internal static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var root in EngineLoop.roots.ToArray())
                Collect(root, type, found);
            return found.ToArray();
        }

        static void Collect(GameObject go, Type type, List<Object> found)
        {
            if (!go.activeInHierarchy) return;
            if (type.IsInstanceOfType(go)) found.Add(go);
            foreach (var c in go.components)
                if (type.IsInstanceOfType(c)) found.Add(c);
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, type, found);
        }
    }
}
