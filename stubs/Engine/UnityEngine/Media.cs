// Stand-ins for Unity's asset and media types: TextAsset, Texture/Texture2D, Shader, Material,
// Renderer, AudioClip/AudioSource, Animation (+clip/state/curve) and ParticleSystem. Nothing is drawn
// or heard; they keep the state the code reads back (playing, stopped, lengths).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Shader : Object
    {
        /// <summary>
        /// Each call gives a new Shader, even for a name that matches no shader; Unity's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public void SetColor(string propertyName, Color value) { m_Values[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { m_Values[propertyName] = value; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public Material material { get { return m_Material ?? (m_Material = new Material()); } }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, whatever the clip's length and even with no clip; in
        /// Unity it turns false once the clip has finished.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float length { get; internal set; } = 1f;
    }

    // clips are not shipped: each state asked for exists, one second long
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        AnimationClip m_Clip;
        public AnimationClip clip { get { return m_Clip ?? (m_Clip = new AnimationClip { name = "Default" }); } }
        public AnimationState this[string name]
        {
            get
            {
                if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState { name = name };
                return s;
            }
        }
        public void CrossFade(string animation) { }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// Each time gives 0 here; Unity evaluates the curve's keys.
        /// </summary>
        public float Evaluate(float time) { return 0f; }
    }

    // a placeholder effect plays for one second of game time
    public class ParticleSystem : Component
    {
        float m_Started = float.NegativeInfinity;
        const float Duration = 1f;
        public bool isStopped { get { return Time.time >= m_Started + Duration; } }
        public void Play() { m_Started = Time.time; }
        public void Stop() { m_Started = float.NegativeInfinity; }
    }
}
