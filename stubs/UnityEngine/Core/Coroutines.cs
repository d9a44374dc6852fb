// The engine stand-in: coroutines (yield null, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame,
// nested IEnumerator and Coroutine, AsyncOperation) and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal double m_ResumeAt;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner; m_Root = routine;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;
        public WaitForSecondsRealtime(float time) { m_WaitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    /// <summary>
    /// Only isDone is modelled here; Unity's AsyncOperation also offers progress,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal void Finish() { isDone = true; }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Reset() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Running.ToList())
                if (c.m_Owner == (object)owner && which(c)) { c.m_Done = true; s_Running.Remove(c); }
        }

        internal static void StopAllOf(MonoBehaviour owner) { Stop(owner, c => true); }

        // Runs the coroutine until it yields something that makes it wait.
        static void Step(Coroutine c)
        {
            c.m_Waiting = null;
            while (!c.m_Done)
            {
                if (c.m_Owner.m_Destroyed) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool moved = false, failed = false;
                Engine.Call(c.m_Owner, () => moved = top.MoveNext(), () => failed = true);
                if (failed) { Finish(c); return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Waiting = y ?? WaitNull;
                if (y is WaitForSeconds ws) c.m_ResumeAt = Time.timeAsDouble + ws.m_Seconds;
                return;
            }
        }

        static readonly object WaitNull = new object();

        static void Finish(Coroutine c) { c.m_Done = true; s_Running.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.timeAsDouble >= c.m_ResumeAt - 1e-6;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        // Called once after Update (endOfFrame false) and once at the end of the frame (true).
        internal static void Resume(bool endOfFrame)
        {
            foreach (var c in s_Running.ToList())
            {
                if (c.m_Done || !s_Running.Contains(c)) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (c.m_Waiting == null) continue;
                if (Ready(c, endOfFrame)) Step(c);
            }
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour Owner; public string Method; public double At; public float Rate; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Reset() { s_Entries.Clear(); }
        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Entries.Add(new Entry { Owner = owner, Method = method, At = Time.timeAsDouble + time, Rate = rate });
        }
        internal static void Cancel(MonoBehaviour owner, string method) { s_Entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method)); }

        internal static void Run()
        {
            foreach (var e in s_Entries.OrderBy(x => x.At).ToList())
            {
                if (!s_Entries.Contains(e)) continue;
                if (e.Owner.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (Time.timeAsDouble + 1e-6 < e.At) continue;
                if (e.Rate > 0) e.At += e.Rate; else s_Entries.Remove(e);
                if (e.Owner.isActiveAndEnabled || e.Rate <= 0)
                    if (!Messages.Invoke(e.Owner, e.Method, null, false))
                        Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }
    }
}
