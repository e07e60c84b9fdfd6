// Stand-in for the Unity engine: cameras and rendering. Cameras project with a plain pinhole (or
// orthographic) model from their transform; rendering draws no pixels: Camera.RenderAll hands each
// camera's image effects a source and destination RenderTexture, and materials keep their values.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>
        /// Always the screen's ratio and read-only here; in Unity a camera's aspect can be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half the view's height and width at distance 1 (perspective) or in all (orthographic).
        private Vector2 HalfView()
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView();
            float k = orthographic ? 1f : p.z;
            return new Vector3(0.5f + 0.5f * p.x / (k * half.x), 0.5f + 0.5f * p.y / (k * half.y), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView();
            float k = orthographic ? 1f : position.z;
            Vector3 p = new Vector3((position.x * 2f - 1f) * half.x * k, (position.y * 2f - 1f) * half.y * k, position.z);
            return transform.position + transform.rotation * p;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector2 half = HalfView();
            float x = (pos.x / Screen.width * 2f - 1f) * half.x, y = (pos.y / Screen.height * 2f - 1f) * half.y;
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(x, y, 0f), transform.rotation * Vector3.forward);
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        private static readonly Dictionary<Type, MethodInfo> s_onRenderImage = new Dictionary<Type, MethodInfo>();

        private static MethodInfo OnRenderImageOf(Type type)
        {
            if (s_onRenderImage.TryGetValue(type, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            return s_onRenderImage[type] = m;
        }

        /// <summary>
        /// Renders every enabled camera on an active object: its enabled components that declare
        /// OnRenderImage get it in turn, each one's destination being the next one's source.
        /// </summary>
        internal static void RenderAll()
        {
            // Cameras run in the order FindObjectsOfType gives, not by their depth as in Unity.
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                if (!cam.isActiveAndEnabled) continue;
                RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
                foreach (MonoBehaviour effect in cam.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = OnRenderImageOf(effect.GetType());
                    if (m == null || !effect.enabled) continue;
                    RenderTexture destination = new RenderTexture(Screen.width, Screen.height, 24);
                    EngineLoop.Invoke(effect, m, new object[] { source, destination });
                    source = destination;
                }
            }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// A fixed true here, unlike Unity, which reports false when the shader can't run on the
        /// device.
        /// </summary>
        public bool isSupported => true;

        public static Shader Find(string name)
        {
            // Any name yields a shader, made and cached on first use; Unity returns null for a
            // shader it can't find.
            if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
        }

        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }
        public Vector4 GetVector(string name) => m_vectors.TryGetValue(name, out Vector4 v) ? v : default;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }
    }

    /// <summary>
    /// A view gives the shared material as a shader name and float properties; reading material
    /// gives this renderer its own copy of it.
    /// </summary>
    public class Renderer : Component
    {
        [Serializable]
        public class FloatProperty
        {
            public string name;
            public float value;
        }

        public bool enabled = true;
        public string shader = "Standard";
        public List<FloatProperty> floats = new List<FloatProperty>();
        private Material m_shared;
        private Material m_instance;

        public Material sharedMaterial
        {
            get
            {
                if (m_shared == null)
                {
                    m_shared = new Material(Shader.Find(shader)) { name = shader };
                    foreach (FloatProperty f in floats) m_shared.SetFloat(f.name, f.value);
                }
                return m_shared;
            }
            set { m_shared = value; m_instance = null; }
        }

        public Material material
        {
            get => m_instance ??= new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
            set => m_instance = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class RenderTexture : Texture
    {
        private readonly int m_width, m_height;

        /// <summary>
        /// The depth argument is ignored; Unity keeps it as the bits of the texture's depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }

        public override int width => m_width;
        public override int height => m_height;
    }

    public static class Graphics
    {
        /// <summary>The material of the last Blit; no pixels are copied.</summary>
        internal static Material lastMaterial;

        public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1)
        {
            lastMaterial = mat;
        }
    }
}
