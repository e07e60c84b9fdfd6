// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour (activation,
// components, lookups in children and parents, SendMessage, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;      // part of a view kept as an asset: not in the scene
        internal bool m_keep;         // in the DontDestroyOnLoad part of the scene
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            m_name = name;
            m_isAsset = asset;
            m_transform = new Transform(this);
            m_components.Add(m_transform);
            if (!asset)
                EngineLoop.s_objects.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept as the layer here, whereas Unity only accepts layers 0 to 31 and reports
        /// an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// This stub stores any string as the tag and CompareTag just compares strings; Unity
        /// accepts only tags defined in the project's tag list and reports an error for an unknown
        /// tag on both set and compare.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }
        public bool CompareTag(string tag) => m_tag == tag;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_isAsset && activeChain;

        // Active itself and through all its parents (also for views kept as assets).
        internal bool activeChain => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeChain);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            EngineLoop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake and OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            Component c = CreateComponent(componentType);
            if (activeInHierarchy)
                EngineLoop.Wake(c);
            return c;
        }

        // Adds without any message (views and copies send theirs when they enter the scene).
        internal Component CreateComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Prefabs.FillDefaults(c, 0);
            if (!m_isAsset)
                EngineLoop.Track(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (c is T t)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeChain)
                return;
            foreach (Component c in go.m_components)
                if (c is T t)
                    list.Add(t);
            foreach (Transform child in go.m_transform.m_children)
                Collect(child.m_gameObject, includeInactive, list);
        }

        /// <summary>This object or the nearest parent with one, active objects only.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeChain)
                    continue;
                foreach (Component c in t.m_gameObject.m_components)
                    if (c is T found)
                        return found;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>Calls the method of that name, whatever its visibility, on every MonoBehaviour here.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed)
                    continue;
                MethodInfo m = EngineLoop.FindMethod(c.GetType(), methodName);
                if (m == null)
                    continue;
                received = true;
                EngineLoop.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>The first active object with that name, or with that path ("UI Root/Camera").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.m_name != parts[parts.Length - 1])
                    continue;
                Transform t = go.m_transform;
                int i = parts.Length - 2;
                for (; i >= 0 && t.m_parent != null && t.m_parent.m_gameObject.m_name == parts[i]; --i)
                    t = t.m_parent;
                if (i < 0 && (!name.StartsWith("/") || t.m_parent == null))
                    return go;
            }
            return null;
        }

        // Marks a whole hierarchy as kept across scene loads (or not).
        internal static void SetKeep(GameObject go, bool keep)
        {
            go.m_keep = keep;
            foreach (Transform child in go.m_transform.m_children)
                SetKeep(child.m_gameObject, keep);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_isAwake, m_onEnableSent, m_isStarted;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.m_transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_behaviourEnabled = true;

        /// <summary>Switching sends OnEnable / OnDisable while the object is active.</summary>
        public bool enabled
        {
            get { return m_behaviourEnabled; }
            set
            {
                if (m_behaviourEnabled == value)
                    return;
                m_behaviourEnabled = value;
                if (m_isAwake && m_gameObject.activeInHierarchy)
                    EngineLoop.SetLive(this, value);
            }
        }

        public bool isActiveAndEnabled => m_behaviourEnabled && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now; null (with an error) on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartRoutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        /// <summary>Starts the IEnumerator method of that name, whatever its visibility.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!m_gameObject.activeInHierarchy)
                return EngineLoop.StartRoutine(this, null, methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return EngineLoop.StartRoutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => EngineLoop.StopRoutines(r => r == routine);
        public void StopCoroutine(string methodName) => EngineLoop.StopRoutines(r => r.m_owner == this && r.m_methodName == methodName);
        public void StopAllCoroutines() => EngineLoop.StopRoutines(r => r.m_owner == this);
    }
}
