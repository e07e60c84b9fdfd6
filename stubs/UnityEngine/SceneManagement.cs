// Stand-in for the Unity engine: scene loading. A scene is what the host registered under its name;
// loading destroys the old scene's objects (not DontDestroyOnLoad ones) and runs that builder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A scene load in progress: progress rises to 0.9 over a few frames, then the scene is built.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        private static readonly List<AsyncOperation> s_loads = new List<AsyncOperation>();
        private static string s_active = "";

        /// <summary>What loading that scene builds (called by the host).</summary>
        public static void RegisterScene(string name, Action build) { s_builders[name] = build; }

        public static Scene GetActiveScene() => new Scene { name = s_active };

        /// <summary>Loads at once.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!s_builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return;
            }
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
                if (!go.m_keep && go.transform.parent == null)
                    EngineLoop.DestroyNow(go);
            s_active = sceneName;
            try { build(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        /// <summary>Null, with an error, for a scene nobody registered.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!s_builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return null;
            }
            var op = new AsyncOperation { m_scene = sceneName };
            s_loads.Add(op);
            return op;
        }

        // At the end of each frame: 0.3 a frame up to 0.9, then (when activation is allowed) the load.
        internal static void Advance()
        {
            foreach (AsyncOperation op in s_loads.ToArray())
            {
                if (op.progress < 0.9f)
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    s_loads.Remove(op);
                    LoadScene(op.m_scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        internal static void ResetAll()
        {
            s_loads.Clear();
            s_active = "";
        }
    }
}
