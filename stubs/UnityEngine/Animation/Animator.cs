// Stands in for Unity's Animator: keeps the parameters (by name and hash), speed and the state last played; animates nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        // The controller's parameter list (set by a prefab); parameters the code sets are added to it.
        [SerializeField] internal AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];

        List<Slot> m_Slots = new List<Slot>();
        bool m_SlotsMade;
        int m_StateHash, m_StateFullHash;
        float m_StateNormStart, m_StateTimeStart;
        float m_Speed = 1f;

        class Slot { public AnimatorControllerParameter Param; public float Value; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed
        {
            get { return m_Speed; }
            set { float n = NormalizedTime; m_StateNormStart = n; m_StateTimeStart = Time.time; m_Speed = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return Slots.ConvertAll(s => s.Param).ToArray(); }
        }

        List<Slot> Slots
        {
            get
            {
                if (m_SlotsMade) return m_Slots;
                m_SlotsMade = true;
                foreach (AnimatorControllerParameter p in m_Parameters ?? new AnimatorControllerParameter[0])
                {
                    float v = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                        : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : (p.defaultBool ? 1f : 0f);
                    m_Slots.Add(new Slot { Param = p, Value = v });
                }
                return m_Slots;
            }
        }

        Slot Find(int hash, AnimatorControllerParameterType addAs, bool add)
        {
            foreach (Slot s in Slots) if (s.Param.nameHash == hash) return s;
            if (!add) return null;
            string name;
            s_Names.TryGetValue(hash, out name);
            Slot slot = new Slot { Param = new AnimatorControllerParameter { name = name ?? string.Empty, type = addAs } };
            slot.Param.m_Hash = hash;
            // A parameter the controller lacks is added here, so a later get returns the set
            // value; Unity instead logs a warning that the parameter does not exist and changes
            // nothing.
            Slots.Add(slot);
            return slot;
        }

        void Set(int hash, AnimatorControllerParameterType type, float value) { Find(hash, type, true).Value = value; }
        /// <summary>
        /// A missing parameter reads as 0 or false without a message, whereas Unity logs a warning.
        /// </summary>
        float Get(int hash) { Slot s = Find(hash, 0, false); return s == null ? 0f : s.Value; }

        public void SetBool(string name, bool value) { Set(StringToHash(name), AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(StringToHash(name)) != 0f; }
        public bool GetBool(int id) { return Get(id) != 0f; }
        /// <summary>
        /// A trigger stays set until ResetTrigger, because no transition here consumes it; in Unity
        /// a transition that uses it resets it.
        /// </summary>
        public void SetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, 1f); }
        public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, 0f); }
        public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 0f); }
        public void SetFloat(string name, float value) { Set(StringToHash(name), AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Get(id); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
            m_StateFullHash = StringToHash("Base Layer." + stateName);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_StateHash = m_StateFullHash = stateNameHash;
            m_StateNormStart = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_StateTimeStart = Time.time;
        }

        // A state without a motion lasts one second in the engine; with no art every state is such a state.
        const float StateLength = 1f;

        float NormalizedTime { get { return m_StateNormStart + (Time.time - m_StateTimeStart) * m_Speed / StateLength; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored, so every layer reports the state from the last Play call,
            // unlike Unity, which keeps a state per layer.
            return new AnimatorStateInfo(m_StateHash, m_StateFullHash, StateLength, NormalizedTime);
        }

        // Names of the hashes made so far, so that a parameter first set by hash still has its name.
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static uint[] s_Crc;

        /// <summary>The engine's hash of a name: its CRC-32.</summary>
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                uint[] t = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[i] = c;
                }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty)) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            lock (s_Names) s_Names[hash] = name;
            return hash;
        }
    }
}
