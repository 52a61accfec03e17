// Stand-in for the Unity engine's UnityEngine.Audio mixer types: groups, snapshots and exposed parameters kept by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        List<AudioMixerGroup> m_Groups;
        List<AudioMixerSnapshot> m_Snapshots;
        Dictionary<string, float> m_Floats;

        public bool SetFloat(string name, float value) { (m_Floats ??= new())[name] = value; return true; }
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return m_Floats != null && m_Floats.TryGetValue(name, out value);
        }

        // Groups are made on first request and kept, so every path names a group.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            m_Groups ??= new();
            var found = m_Groups.FindAll(g => g.name == subPath);
            if (found.Count == 0) { var g = new AudioMixerGroup { name = subPath, m_Mixer = this }; m_Groups.Add(g); found.Add(g); }
            return found.ToArray();
        }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            m_Snapshots ??= new();
            var s = m_Snapshots.Find(x => x.name == name);
            if (s == null) { s = new AudioMixerSnapshot { name = name }; m_Snapshots.Add(s); }
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixer m_Mixer;
        public AudioMixer audioMixer => m_Mixer;
    }

    public class AudioMixerSnapshot : Object { }
}
