// Stand-in for Unity's coroutine types (YieldInstruction, WaitForSeconds and kin, CustomYieldInstruction, Coroutine, AsyncOperation) and the scheduler that runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f)
                {
                    m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait)
                {
                    m_WaitUntilTime = -1f;
                }
                return wait;
            }
        }

        public override void Reset()
        {
            m_WaitUntilTime = -1f;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Operation,
            OtherCoroutine
        }

        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal long m_Token;
        internal double m_ResumeAt;
        internal AsyncOperation m_Operation;
        internal bool m_Done;
        internal bool m_Running;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_AllowSceneActivation = true;

        public bool isDone { get; private set; }

        /// <summary>
        /// The flag is only stored here and Finish ignores it; in Unity, setting it to false holds
        /// a scene load at progress 0.9, with isDone false, until it is set back to true.
        /// </summary>
        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        /// <summary>
        /// Only sets isDone; Unity's AsyncOperation also reports progress and raises its completed
        /// event when it finishes, and neither exists in this stub.
        /// </summary>
        internal void Finish()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
        }
    }
}

namespace UnityEngine.StandIn
{
    // Runs coroutines and Invoke calls in the frame phases that Engine.Step drives.
    internal static class CoroutineRunner
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public long Frame;
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static long s_FixedSteps;
        private static long s_EndOfFramePhases;

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null.");
                return null;
            }
            if (owner.m_Destroyed || owner.gameObject is null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Resume(co);
            return co;
        }

        // Steps the coroutine until it waits for something or ends.
        private static void Resume(Coroutine co)
        {
            if (co.m_Done || co.m_Running)
            {
                return;
            }
            co.m_Running = true;
            try
            {
                while (!co.m_Done)
                {
                    IEnumerator top = co.m_Stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Finish(co);
                        return;
                    }
                    if (co.m_Done)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        co.m_Stack.Pop();
                        if (co.m_Stack.Count == 0)
                        {
                            Finish(co);
                            return;
                        }
                        continue;
                    }
                    if (Await(co, top.Current))
                    {
                        return;
                    }
                }
            }
            finally
            {
                co.m_Running = false;
            }
        }

        // Records what the coroutine waits for; false when it goes on at once.
        private static bool Await(Coroutine co, object yielded)
        {
            co.m_Token = Time.frameCount;
            if (yielded is WaitForSeconds)
            {
                co.m_Wait = Coroutine.Wait.Seconds;
                co.m_ResumeAt = Time.timeAsDoubleInternal + ((WaitForSeconds)yielded).m_Seconds;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                co.m_Wait = Coroutine.Wait.EndOfFrame;
                co.m_Token = s_EndOfFramePhases;
                return true;
            }
            if (yielded is WaitForFixedUpdate)
            {
                co.m_Wait = Coroutine.Wait.FixedUpdate;
                co.m_Token = s_FixedSteps;
                return true;
            }
            if (yielded is AsyncOperation)
            {
                co.m_Wait = Coroutine.Wait.Operation;
                co.m_Operation = (AsyncOperation)yielded;
                return true;
            }
            if (yielded is Coroutine)
            {
                Coroutine other = (Coroutine)yielded;
                if (other.m_Done)
                {
                    return false;
                }
                co.m_Wait = Coroutine.Wait.OtherCoroutine;
                other.m_Waiters.Add(co);
                return true;
            }
            if (yielded is IEnumerator)
            {
                co.m_Stack.Push((IEnumerator)yielded);
                return false;
            }
            co.m_Wait = Coroutine.Wait.NextFrame;
            return true;
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.m_Done && waiter.m_Wait == Coroutine.Wait.OtherCoroutine && OwnerAlive(waiter))
                {
                    Resume(waiter);
                }
            }
        }

        private static bool OwnerAlive(Coroutine co)
        {
            return !co.m_Owner.m_Destroyed && co.m_Owner.gameObject is not null && co.m_Owner.gameObject.activeInHierarchy;
        }

        // After Update: yield null, WaitForSeconds and AsyncOperation waits.
        public static void RunFramePhase()
        {
            long frame = Time.frameCount;
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (!OwnerAlive(co))
                {
                    co.m_Done = true;
                    continue;
                }
                bool due = false;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame:
                        due = co.m_Token < frame;
                        break;
                    case Coroutine.Wait.Seconds:
                        due = co.m_Token < frame && Time.timeAsDoubleInternal >= co.m_ResumeAt - 1e-9;
                        break;
                    case Coroutine.Wait.Operation:
                        due = co.m_Operation == null || co.m_Operation.isDone;
                        break;
                }
                if (due)
                {
                    Resume(co);
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        // After each fixed step's physics: WaitForFixedUpdate.
        public static void RunFixedPhase()
        {
            s_FixedSteps++;
            RunWaiting(Coroutine.Wait.FixedUpdate, s_FixedSteps);
        }

        // At the end of the frame: WaitForEndOfFrame.
        public static void RunEndOfFramePhase()
        {
            s_EndOfFramePhases++;
            RunWaiting(Coroutine.Wait.EndOfFrame, s_EndOfFramePhases);
        }

        private static void RunWaiting(Coroutine.Wait kind, long phase)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_Wait != kind || co.m_Token >= phase)
                {
                    continue;
                }
                if (!OwnerAlive(co))
                {
                    co.m_Done = true;
                    continue;
                }
                Resume(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        public static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner))
            {
                routine.m_Done = true;
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running)
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    co.m_Done = true;
                }
            }
        }

        // ---- Invoke ----

        public static void AddInvoke(MonoBehaviour owner, string methodName, float delay)
        {
            PendingInvoke invoke = new PendingInvoke();
            invoke.Owner = owner;
            invoke.Method = methodName;
            invoke.Due = Time.timeAsDoubleInternal + Math.Max(0f, delay);
            invoke.Frame = Time.frameCount;
            s_Invokes.Add(invoke);
        }

        public static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (methodName == null || i.Method == methodName));
        }

        public static void RunInvokes()
        {
            double now = Time.timeAsDoubleInternal;
            long frame = Time.frameCount;
            foreach (PendingInvoke invoke in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(invoke))
                {
                    continue;
                }
                if (invoke.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(invoke);
                    continue;
                }
                if (invoke.Frame < frame && now >= invoke.Due - 1e-9)
                {
                    s_Invokes.Remove(invoke);
                    Messages.Call(invoke.Owner, invoke.Method);
                }
            }
        }

        public static void Reset()
        {
            foreach (Coroutine co in s_Running)
            {
                co.m_Done = true;
            }
            s_Running.Clear();
            s_Invokes.Clear();
            s_FixedSteps = 0;
            s_EndOfFramePhases = 0;
        }
    }
}
