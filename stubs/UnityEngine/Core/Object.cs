// Stand-in for the Unity engine: the Object base (names, instance ids, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectOfType and the rule that a destroyed object equals null), HideFlags
// and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61,
    }

    public class Object
    {
        private static int s_nextId;
        private int m_instanceId = ++s_nextId;
        internal string m_name = "";
        internal bool m_destroyed;

        public HideFlags hideFlags { get; set; }

        /// <summary>A component's name is its GameObject's.</summary>
        public string name
        {
            get { return this is Component c ? c.gameObject.m_name : m_name; }
            set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
        }

        public int GetInstanceID() => m_instanceId;

        // Instantiate of an asset that is not a GameObject: a shallow copy with its own id.
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_instanceId = ++s_nextId;
            return copy;
        }

        // Unity's null rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null), bNull = ReferenceEquals(b, null);
            if (aNull || bNull)
                return (aNull || a.m_destroyed) && (bNull || b.m_destroyed);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => m_instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Prefabs.Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Prefabs.Clone(original, parent, true);
        public static T Instantiate<T>(T original) where T : Object => (T)Prefabs.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Prefabs.Clone(original, parent, true);

        /// <summary>Carried out at the end of the frame; until then the object is still there.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                EngineLoop.s_pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

        /// <summary>Keeps the object's whole root hierarchy across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                GameObject.SetKeep(go.transform.root.gameObject, true);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = FindAll(type, false, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            FindAll(typeof(T), includeInactive, false).ConvertAll(o => (T)o).ToArray();

        // Scene objects only (not views kept as assets), in creation order.
        private static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineLoop.s_objects)
            {
                if (go.m_destroyed || !(includeInactive || go.activeInHierarchy))
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                else
                    foreach (Component c in go.m_components)
                        if (type.IsInstanceOfType(c))
                            found.Add(c);
                if (firstOnly && found.Count > 0)
                    break;
            }
            return found;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public string componentMenu { get; }
    }
}
