// Part of the stand-in for the Unity engine (UnityEngine): audio clips, sources and the mixer (no sound; plays are logged).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Host helper: a clip known only by its name.</summary>
        public static AudioClip Create(string name)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            EngineHost.Log("[sound] " + clip.name);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public AudioMixer() { }

        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }

        // What the host shows of it: its name and the values kept.
        public override string ToString()
        {
            return name + " (AudioMixer " + string.Join(", ", System.Linq.Enumerable.Select(m_Values, v => v.Key + "=" + v.Value)) + ")";
        }
    }
}
