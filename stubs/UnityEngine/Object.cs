// Stand-in for the Unity engine (UnityEngine): Object with fake null, Destroy, Instantiate (clones a hierarchy with its serialized fields, and the properties of built-in components) and object queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool destroyed;
        private string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => _id;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)CloneObject(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)CloneObject(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)CloneObject(original, parent, position, rotation);

        private static Object CloneObject(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays = false)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                CopySerializedFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src && pair.Value is Component dst) CopySerializedFields(src, dst, map);

            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            else if (parent == null || worldPositionStays) t.rotation = sourceGo.transform.rotation;
            if (parent == null && !position.HasValue) t.position = sourceGo.transform.position;

            Engine.Register(clone, true);
            return original is Component c ? (Object)map[c] : clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.activeSelf, deferRegistration: true) { tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var comp in source.components)
            {
                if (comp is Transform) continue;
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                go.AttachUnawoken(copy);
                map[comp] = copy;
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> SerializedFieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (SerializedFieldCache)
            {
                if (SerializedFieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                        // For built-in components only the backing fields of auto-properties count
                        // as state. A computed property, or state kept elsewhere, is not copied,
                        // unlike Unity, which copies a built-in component's whole native state.
                        bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true)
                            || (BuiltIn(t) && f.Name.EndsWith(">k__BackingField"));
                        if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
                    }
                }
                return SerializedFieldCache[type] = list.ToArray();
            }
        }

        /// <summary>A built-in component (collider, agent, light...): its properties are its serialized state.</summary>
        private static bool BuiltIn(Type t) => t.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(t) && !typeof(MonoBehaviour).IsAssignableFrom(t);

        private static void CopySerializedFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy. Unity's serializer gives a null field of a
                // [Serializable] plain class a new empty instance instead.
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                }
                case IList list when value.GetType().IsGenericType:
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CloneValue(item, map));
                    return copy;
                }
            }
            Type type = value.GetType();
            // An object of a UnityEngine type such as AnimationCurve or Gradient, or of a class
            // without [Serializable], is shared with the original rather than copied. Unity gives
            // the clone its own copy of the former and does not carry the latter over at all.
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "UnityEngine") return value;
            if (type.IsValueType) return value;
            if (value is Delegate) return null;
            object clone = Activator.CreateInstance(type, true);
            CopySerializedFields(value, clone, map);
            return clone;
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectsByType<T>(inactive, FindObjectsSortMode.None).FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => FindFirstObjectByType<T>();
        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, mode);
        /// <summary>
        /// The sort mode is ignored and results come in the order Engine.SceneObjects gives, even
        /// when InstanceID is asked for, unlike Unity.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object
        {
            var result = new List<T>();
            foreach (var go in Engine.SceneObjects())
            {
                if (inactive == FindObjectsInactive.Exclude && !go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (var c in go.components)
                {
                    if (c is T t && (inactive == FindObjectsInactive.Include || !(c is Behaviour b) || b.enabled)) result.Add(t);
                }
            }
            return result.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None);
    }

    /// <summary>Holds a coroutine started by a MonoBehaviour; StopCoroutine takes it back.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour Owner;
        internal object Waiting;
        internal float WaitUntilTime;
        internal bool Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Stack.Push(routine); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }
}
