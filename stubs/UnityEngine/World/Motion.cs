// Stand-in for the Unity engine: navigation and animation. NavMeshAgent walks its object straight
// to the destination; the legacy Animation and the Animator keep the current clip or state and its
// time, from clip and state lists that a view gives, so code waiting for a clip's end moves on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        LowQualityObstacleAvoidance = 1,
        MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3,
        HighQualityObstacleAvoidance = 4,
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        /// <summary>
        /// Stored but never read here; Unity's agent uses it to steer round other agents.
        /// </summary>
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        private Vector3 m_destination;
        private bool m_hasPath;

        public Vector3 destination { get => m_destination; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_destination = target;
            m_hasPath = true;
            return true;
        }

        private void OnEnable()
        {
            m_destination = transform.position;
            m_hasPath = false;
        }

        /// <summary>
        /// The agent walks a straight line at full speed and turns at once, with no NavMesh path,
        /// acceleration or angular speed as Unity's agent has.
        /// </summary>
        private void Update()
        {
            if (!m_hasPath) return;
            Vector3 pos = transform.position;
            Vector3 to = m_destination - pos;
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (flat.sqrMagnitude > 0f) transform.LookAt(pos + flat);
            float step = speed * Time.deltaTime;
            if (to.magnitude <= step)
            {
                transform.position = m_destination;
                m_hasPath = false;
            }
            else
            {
                transform.position = pos + to.normalized * step;
            }
        }
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1,
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float length;
        public float time;
        public WrapMode wrapMode;
        public bool enabled;
        public float normalizedTime { get => length > 0f ? time / length : 1f; set => time = value * length; }
    }

    /// <summary>Legacy animation: one clip plays at a time; a non-looping clip stops at its end.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        [Serializable]
        public class Clip
        {
            public string name;
            public float length;
            public bool loop;
        }

        public List<Clip> clips = new List<Clip>();
        public AnimationCullingType cullingType = AnimationCullingType.BasedOnRenderers;
        private List<AnimationState> m_states;
        private AnimationState m_current;

        private List<AnimationState> States
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new List<AnimationState>();
                    foreach (Clip c in clips)
                        m_states.Add(new AnimationState { name = c.name, length = c.length, wrapMode = c.loop ? WrapMode.Loop : WrapMode.Once });
                }
                return m_states;
            }
        }

        public AnimationState this[string name] => States.Find(s => s.name == name);

        public IEnumerator GetEnumerator() => States.GetEnumerator();

        public bool isPlaying => m_current != null && m_current.enabled;

        public bool IsPlaying(string name) => isPlaying && m_current.name == name;

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            Stop();
            state.time = 0f;
            state.enabled = true;
            m_current = state;
            return true;
        }

        // Switches at once; the fade time is not modelled.
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        /// <summary>
        /// Only disables the states and keeps their time until the next Play resets it, whereas
        /// Unity's Stop also rewinds them to the start.
        /// </summary>
        public void Stop()
        {
            foreach (AnimationState s in States) s.enabled = false;
        }

        private void Update()
        {
            if (!isPlaying) return;
            m_current.time += Time.deltaTime * m_current.speed;
            if (m_current.wrapMode != WrapMode.Loop && m_current.time >= m_current.length)
                m_current.enabled = false;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) => this.name == name;
    }

    /// <summary>The current state is the one whose value equals the "animation" integer parameter.</summary>
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public int value;
            public string name;
            public float length;
            public bool loop;
        }

        public List<State> states = new List<State>();
        public float speed = 1f;
        private State m_current;
        private float m_time;

        private State Current => m_current ??= states.Count > 0 ? states[0] : null;

        public void SetInteger(string name, int value)
        {
            // Any other parameter name is ignored, and no transition runs, so the state switches
            // at once.
            if (name != "animation") return;
            State next = states.Find(s => s.value == value);
            if (next != null && next != Current)
            {
                m_current = next;
                m_time = 0f;
            }
        }

        public bool IsInTransition(int layerIndex) => false;

        /// <summary>
        /// The layer index is ignored, so every layer reports the same single state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = Current;
            if (s == null) return default;
            return new AnimatorStateInfo
            {
                name = s.name, length = s.length, loop = s.loop,
                normalizedTime = s.length > 0f ? m_time / s.length : 1f,
            };
        }

        private void Update()
        {
            if (Current != null) m_time += Time.deltaTime * speed;
        }
    }
}
