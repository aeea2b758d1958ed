// Stands in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        internal void Add(Delegate d) { m_Listeners.Add(d); }
        internal void Remove(Delegate d) { m_Listeners.RemoveAll(x => x.Equals(d)); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }

        // Listeners added while invoking wait for the next Invoke, as in the engine.
        internal Delegate[] Snapshot() { return m_Listeners.ToArray(); }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        /// <summary>
        /// Only listeners added in code are called; Unity's UnityEvent also calls the persistent
        /// listeners set up in the inspector, which this stub does not keep.
        /// </summary>
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
