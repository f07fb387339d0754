// Part of the stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal bool m_Done;
    }

    internal static class Coroutines
    {
        class Invocation { public MonoBehaviour owner; public string method; public double time; public bool cancelled; }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                EngineHost.Log("[error] Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine up to its next wait (nested enumerators run in line) or its end.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                IEnumerator e = co.m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { EngineHost.LogException(ex); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.m_Stack.Push((IEnumerator)y); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null) co.m_WaitUntil = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            if (Time.frameCount <= co.m_WaitFrame) return false;
            if (w is WaitForSeconds) return Time.s_Time + 1e-6 >= co.m_WaitUntil;
            CustomYieldInstruction custom = w as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        internal static void RunFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                bool ready;
                try { ready = Ready(co); }
                catch (Exception ex) { EngineHost.LogException(ex); co.m_Done = true; continue; }
                if (ready) Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done);

            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.cancelled || inv.owner.m_Destroyed) { inv.cancelled = true; continue; }
                if (Time.s_Time + 1e-6 < inv.time) continue;
                inv.cancelled = true;
                if (!Messages.Send(inv.owner, inv.method, null))
                    EngineHost.Log("[error] Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
            s_Invokes.RemoveAll(i => i.cancelled);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Running) if (co.m_Owner == (object)owner && !co.m_Done && match(co)) co.m_Done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.s_Time + delay });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(i => i.owner == (object)owner && i.method == method && !i.cancelled);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (Invocation i in s_Invokes) if (i.owner == (object)owner && (method == null || i.method == method)) i.cancelled = true;
        }

        internal static void Clear()
        {
            s_Running.Clear();
            s_Invokes.Clear();
        }
    }
}
