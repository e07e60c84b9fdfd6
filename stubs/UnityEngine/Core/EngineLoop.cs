// Stand-in for the Unity engine: the player loop. The host drives frames on simulated time;
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, ...)
// are found by reflection on each component type, coroutines and Time live here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime;
        internal static bool s_inFixedUpdate;

        /// <summary>The frame's time × timeScale (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => s_inFixedUpdate ? fixedDeltaTime : unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)s_time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float frameTime)
        {
            unscaledDeltaTime = frameTime;
            s_unscaledTime += frameTime;
            s_time += frameTime * timeScale;
        }

        internal static void Reset()
        {
            s_time = s_unscaledTime = 0.0;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    /// <summary>Waits that many seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal double m_resumeAt;          // scaled time a WaitForSeconds ends
        internal object m_waitFor;           // a Coroutine or AsyncOperation being waited on
        internal int m_lastStep;             // the frame it last ran in
        internal bool m_done;
    }

    public static class EngineLoop
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy, Pause, Quit;
            public bool Ticks => Start != null || FixedUpdate != null || Update != null || LateUpdate != null;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly List<Component> s_ticking = new List<Component>();
        private static readonly List<Coroutine> s_routines = new List<Coroutine>();
        private static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static int s_frame;

        /// <summary>Simulated unscaled seconds per frame.</summary>
        public static float FrameTime { get; set; } = 1f / 30f;

        /// <summary>One frame: Start, FixedUpdate, physics, Update, coroutines, LateUpdate, render, destroys, scene loads.</summary>
        public static void RunFrame()
        {
            ++s_frame;
            Time.Advance(FrameTime);
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame here, with deltaTime set
            // to fixedDeltaTime, however long the frame was; Unity runs them as many times as
            // fixed steps fit into the elapsed time, zero or more. With FrameTime 1/30 and
            // fixedDeltaTime 0.02, fixed time moves 0.02 per frame while Time.time moves about
            // 0.0333.
            if (Time.timeScale > 0f)
            {
                Time.s_inFixedUpdate = true;
                try { Tick(m => m.FixedUpdate); }
                finally { Time.s_inFixedUpdate = false; }
                Guard(Physics.Step);
            }
            Tick(m => m.Update);
            ResumeRoutines();
            Tick(m => m.LateUpdate);
            Guard(Camera.RenderAll);
            FlushDestroys();
            SceneManagement.SceneManager.Advance();
            Input.EndFrame();
            Time.frameCount++;
        }

        /// <summary>Frames until that much simulated (unscaled) time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; ++i)
                RunFrame();
        }

        public static void Pause(bool paused) => Broadcast(m => m.Pause, new object[] { paused });

        public static void Quit() => Broadcast(m => m.Quit, null);

        /// <summary>Removes every object at once (no messages) and clears the loop's state, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                    c.m_destroyed = true;
            }
            s_objects.Clear();
            s_ticking.Clear();
            s_routines.Clear();
            s_pendingDestroy.Clear();
            SceneManagement.SceneManager.ResetAll();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            Physics.ResetAll();
            Application.isQuitRequested = false;
        }

        // ---- messages -------------------------------------------------------------------------

        internal static Messages MessagesOf(Type type)
        {
            if (!s_messages.TryGetValue(type, out Messages m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), OnDisable = Find(type, "OnDisable"),
                    Start = Find(type, "Start"), FixedUpdate = Find(type, "FixedUpdate"), Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"), OnDestroy = Find(type, "OnDestroy"),
                    Pause = Find(type, "OnApplicationPause", typeof(bool)), Quit = Find(type, "OnApplicationQuit"),
                };
                s_messages[type] = m;
            }
            return m;
        }

        // A method declared in the type or a base below Component, any visibility, most derived first.
        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, parameters, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        /// <summary>For SendMessage and StartCoroutine by name: a method with no or one parameter.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (name == null)
                return null;
            if (!s_methods.TryGetValue((type, name), out MethodInfo found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(flags))
                        if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 0))
                            found = m;
                s_methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls a message; an exception is printed and the loop goes on. An IEnumerator result runs as a coroutine.</summary>
        internal static void Invoke(Component c, MethodInfo m, object[] args)
        {
            if (m == null)
                return;
            try
            {
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and Awake included; Unity allows this only for some messages such as Start and
                // reports an error for an Update coroutine.
                if (m.Invoke(c, args) is IEnumerator routine && c is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            string[] stack = (e.StackTrace ?? "").Split('\n');
            Console.Out.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message);
            for (int i = 0; i < stack.Length && i < 4; ++i)
                Console.Out.WriteLine("  " + stack[i].Trim());
        }

        private static void Guard(Action hook)
        {
            try { hook(); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (Exception e) { Report(e); }
        }

        private static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_behaviourEnabled;

        internal static void Track(Component c)
        {
            if (MessagesOf(c.GetType()).Ticks)
                s_ticking.Add(c);
        }

        // Awake the first time, then OnEnable when enabled; the component is entering the active scene.
        internal static void Wake(Component c)
        {
            if (!c.m_isAwake)
            {
                c.m_isAwake = true;
                Invoke(c, MessagesOf(c.GetType()).Awake, null);
            }
            if (!c.m_destroyed && IsEnabled(c) && c.m_gameObject.activeInHierarchy)
                SetLive(c, true);
        }

        internal static void SetLive(Component c, bool live)
        {
            if (c.m_onEnableSent == live)
                return;
            c.m_onEnableSent = live;
            Messages m = MessagesOf(c.GetType());
            Invoke(c, live ? m.OnEnable : m.OnDisable, null);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
                Activate(go);
            else if (!now && wasActive)
                Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (!(c is Transform) && !c.m_destroyed)
                    Wake(c);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf && go.activeInHierarchy)
                    Activate(child.m_gameObject);
        }

        // OnDisable for live components; the objects' coroutines stop (as deactivating does in Unity).
        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                SetLive(c, false);
            StopRoutines(r => r.m_owner.m_gameObject == go);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf)
                    Deactivate(child.m_gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go);
                go.m_transform.m_parent?.m_children.Remove(go.m_transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            else if (obj is Component c)
            {
                SetLive(c, false);
                if (c.m_isAwake)
                    Invoke(c, MessagesOf(c.GetType()).OnDestroy, null);
                StopRoutines(r => r.m_owner == c);
                c.m_gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else
            {
                obj.m_destroyed = true;
            }
            s_objects.RemoveAll(o => o.m_destroyed);
            s_ticking.RemoveAll(c => c.m_destroyed);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c.m_isAwake)
                    Invoke(c, MessagesOf(c.GetType()).OnDestroy, null);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                DestroyTree(child.m_gameObject);
            StopRoutines(r => r.m_owner.m_gameObject == go);
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
                c.m_destroyed = true;
        }

        private static void FlushDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
        }

        // ---- frame phases ---------------------------------------------------------------------

        private static bool Runs(Component c) =>
            !c.m_destroyed && c.m_isAwake && IsEnabled(c) && c.m_gameObject.activeInHierarchy;

        // Start for every live component not started yet, including ones that appear meanwhile.
        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in s_ticking.ToArray())
                {
                    if (c.m_isStarted || !Runs(c))
                        continue;
                    c.m_isStarted = any = true;
                    Invoke(c, MessagesOf(c.GetType()).Start, null);
                }
            }
        }

        private static void Tick(Func<Messages, MethodInfo> pick)
        {
            foreach (Component c in s_ticking.ToArray())
                if (c.m_isStarted && Runs(c))
                    Invoke(c, pick(MessagesOf(c.GetType())), null);
        }

        private static void Broadcast(Func<Messages, MethodInfo> pick, object[] args)
        {
            foreach (GameObject go in s_objects.ToArray())
                foreach (Component c in go.m_components.ToArray())
                    if (!(c is Transform) && Runs(c))
                        Invoke(c, pick(MessagesOf(c.GetType())), args);
        }

        // ---- coroutines -----------------------------------------------------------------------

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_routines)
                if (match(co))
                    co.m_done = true;
            s_routines.RemoveAll(co => co.m_done);
        }

        // Runs the routine to its next yield: nested enumerators run inside it, and a finished
        // nested one resumes its parent at once.
        private static void Step(Coroutine co)
        {
            co.m_lastStep = s_frame;
            co.m_waitFor = null;
            co.m_resumeAt = 0.0;
            while (co.m_stack.Count > 0)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Report(e);
                    break;
                }
                if (co.m_done)
                    return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w)
                    co.m_resumeAt = Time.s_time + w.m_seconds;
                else if (current is Coroutine || current is AsyncOperation)
                    co.m_waitFor = current;
                // Every other yielded value, null or any other YieldInstruction, resumes in the
                // next frame's coroutine phase after Update; in Unity, WaitForEndOfFrame resumes
                // later in the same frame and WaitForFixedUpdate resumes after the next
                // FixedUpdate.
                return;
            }
            co.m_done = true;
            foreach (Coroutine waiting in s_routines.ToArray())
                if (!waiting.m_done && waiting.m_waitFor == co)
                    Step(waiting);
        }

        private static void ResumeRoutines()
        {
            foreach (Coroutine co in s_routines.ToArray())
            {
                if (co.m_done || co.m_lastStep == s_frame)
                    continue;
                if (co.m_waitFor is Coroutine other && !other.m_done)
                    continue;
                if (co.m_waitFor is AsyncOperation op && !op.isDone)
                    continue;
                if (Time.s_time + 1e-6 < co.m_resumeAt)
                    continue;
                Step(co);
            }
            s_routines.RemoveAll(co => co.m_done);
        }
    }
}
