// Part of the engine stand-in: coroutines with their yield instructions, and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < m_Until; } }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        internal object m_Wait;
        internal float m_WaitUntil;
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal Action m_Complete;
        internal int m_DoneFrame;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Before completion this stub reports a fixed 0.9. Unity reports progress that rises from
        /// 0 as the load proceeds.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish() { if (isDone) return; isDone = true; m_Complete?.Invoke(); completed?.Invoke(this); }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.IsAlive || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.m_Done = true; s_Running.Remove(co); }

        static bool Ready(Coroutine co, string phase)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return phase == "end";
            if (w is WaitForFixedUpdate) return phase == "fixed";
            if (phase != "update") return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over in this phase ("fixed", "update" or "end").</summary>
        internal static void Resume(string phase)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || !s_Running.Contains(co)) continue;
                if (!co.m_Owner.IsAlive) { Finish(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in s_Running.Where(c => c.m_Owner == owner).ToArray())
                if (ReferenceEquals(co, routine) || ReferenceEquals(co.m_Root, routine) || (routine is string n && co.m_MethodName == n))
                    Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner) { foreach (Coroutine co in s_Running.Where(c => ReferenceEquals(c.m_Owner, owner)).ToArray()) Finish(co); }

        internal static void OnDisabled(Behaviour b) { }

        internal static void Clear() { s_Running.Clear(); }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour Owner; public string Method; public float Time; public float Repeat; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + time, Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method) { s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return s_Entries.Any(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)); }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.Where(x => x.Time <= UnityEngine.Time.time).ToList())
            {
                if (!s_Entries.Contains(e)) continue;
                if (!e.Owner.IsAlive) { s_Entries.Remove(e); continue; }
                if (e.Repeat >= 0f) e.Time += Math.Max(e.Repeat, 0.0001f); else s_Entries.Remove(e);
                if (e.Owner.isActiveAndEnabled || e.Repeat < 0f) Messages.Call(e.Owner, e.Method, null);
            }
        }

        internal static void Clear() { s_Entries.Clear(); }
    }
}
