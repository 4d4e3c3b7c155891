// Stand-in for the Unity engine's Animator: parameters, the current state, and clips whose events
// call the named methods on the object's scripts as their time passes. There is no state machine:
// playing a state, or setting a trigger, whose name has a clip in the controller plays that clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Play picks the controller clip named like the state; Update advances its time, capped at the
    /// clip length, and sends each event it passes once.
    /// </summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        public AnimationEvent[] events { get { return m_events.ToArray(); } }

        public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];

        internal AnimationClip Find(string clipName)
        {
            foreach (AnimationClip c in animationClips)
                if (c != null && c.name == clipName) return c;
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime;
        public bool IsName(string n) { return name == n; }
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> s_animators = new List<Animator>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = string.Empty;
        AnimationClip m_clip;
        float m_time;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) { object v; return m_params.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public float GetFloat(string name) { object v; return m_params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        /// <summary>A trigger stays set; one that names a clip plays it.</summary>
        public void SetTrigger(string name)
        {
            m_params[name] = true;
            if (m_Controller != null && m_Controller.Find(name) != null) Play(name);
        }

        public void ResetTrigger(string name) { m_params[name] = false; }

        public void Play(string stateName) { Play(stateName, 0, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_clip = m_Controller != null ? m_Controller.Find(stateName) : null;
            m_time = m_clip != null ? normalizedTime * m_clip.length : 0f;
            m_fired = -1f;
        }

        float m_fired = -1f;

        /// <summary>
        /// Here layerIndex is ignored, and normalizedTime stops at 1. Unity keeps a state per layer
        /// and lets a looping state's normalizedTime pass 1.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.name = m_state;
            info.normalizedTime = m_clip != null && m_clip.length > 0f ? m_time / m_clip.length : 0f;
            return info;
        }

        /// <summary>Advances the playing clip by deltaTime and fires the events whose time it passes.</summary>
        public void Update(float deltaTime)
        {
            AnimationClip clip = m_clip;
            if (clip == null) return;
            float from = m_fired;
            m_time = Math.Min(m_time + deltaTime, clip.length);
            float to = m_time;
            m_fired = to;
            foreach (AnimationEvent e in clip.events)
            {
                if (e.time <= from || e.time > to) continue;
                if (m_clip != clip || destroyed) return;
                object arg = null;
                // The argument depends on which field is set, not on the method's parameter type
                // as in Unity. So a float method with floatParameter 0 gets intParameter.
                if (!string.IsNullOrEmpty(e.stringParameter)) arg = e.stringParameter;
                else if (e.floatParameter != 0f) arg = e.floatParameter;
                else arg = e.intParameter;
                Engine.SendMessage(gameObject, e.functionName, arg);
            }
        }
    }
}
