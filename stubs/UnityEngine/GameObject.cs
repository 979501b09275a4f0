// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour and MonoBehaviour with the engine's lifecycle and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        private bool _activeSelf = true;

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;
        /// <summary>
        /// Every object reports the same scene here, built from a fixed 0, while in Unity this
        /// property gives the scene that actually holds the object.
        /// </summary>
        public Scene scene => new Scene(0);

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, false) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active, bool deferRegistration)
        {
            this.name = name;
            _activeSelf = active;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            if (!deferRegistration) Engine.Register(this, false);
        }

        internal bool InScene => !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy) Engine.ActiveChanged(this, !wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>The required components that the object lacks come right after the new one, and wake first.</summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AttachUnawoken(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Engine.ComponentAdded(c);
            return c;
        }

        internal void AttachUnawoken(Component c)
        {
            c.Attach(this);
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, result);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            // The includeInactive argument is ignored, so components on inactive objects are
            // always included. Unity leaves those out unless includeInactive is true.
            for (Transform t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        public bool CompareTag(string t) => tag == t;
        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null);

        /// <summary>
        /// Only an exact name is matched here, while Unity's Find also accepts a slash-separated
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        /// <summary>
        /// A tag that is not defined is not checked here and simply gives null, unlike Unity, which
        /// throws for an undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }


    public class Component : Object
    {
        private GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public override string name { get => _gameObject?.name ?? base.name; set { if (_gameObject != null) _gameObject.name = value; } }

        internal virtual void Attach(GameObject go) => _gameObject = go;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
        public bool CompareTag(string t) => _gameObject.CompareTag(t);
        public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            // Starting a coroutine on an inactive object throws here, while Unity only logs this
            // as an error and returns null.
            if (!gameObject.activeInHierarchy)
                throw new InvalidOperationException($"Coroutine couldn't be started because the game object '{name}' is inactive!");
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            Engine.StepCoroutine(co);
            return co;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Done = true;
            coroutines.Remove(routine);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.Stack.Contains(routine)).ToList()) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (var co in coroutines) co.Done = true;
            coroutines.Clear();
        }


    }
}
