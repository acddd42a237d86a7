// Stand-in for Unity's UnityEngine (coroutines): resumed by Host.RunFrame on the thread that runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int yieldFrame;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    internal static class Coroutines
    {
        private static readonly object Sync = new object();
        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static List<Coroutine> endOfFrame = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            lock (Sync)
                Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null)
                c.done = true;
        }

        internal static void StopAll(MonoBehaviour owner, IEnumerator routine = null)
        {
            lock (Sync)
                Running.FindAll(c => ReferenceEquals(c.owner, owner) && (routine == null || c.routine == routine)).ForEach(Stop);
        }

        internal static void Clear()
        {
            lock (Sync)
            {
                Running.ForEach(Stop);
                Running.Clear();
                endOfFrame.Clear();
            }
        }

        internal static void ResumeFrame()
        {
            Coroutine[] batch;
            lock (Sync)
            {
                Running.RemoveAll(c => c.done);
                batch = Running.ToArray();
            }
            foreach (var c in batch)
            {
                if (!c.done && c.waitFor is not WaitForEndOfFrame && Ready(c))
                    Step(c);
            }
        }

        internal static void ResumeEndOfFrame()
        {
            List<Coroutine> batch;
            lock (Sync)
            {
                batch = endOfFrame;
                endOfFrame = new List<Coroutine>();
            }
            foreach (var c in batch)
            {
                if (!c.done)
                    Step(c);
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.yieldFrame)
                return false;
            try
            {
                switch (c.waitFor)
                {
                    case WaitForSeconds:
                        return Time.time >= c.resumeAt;
                    case Coroutine other:
                        return other.done;
                    case AsyncOperation operation:
                        return operation.isDone;
                    case CustomYieldInstruction custom:
                        return !custom.keepWaiting;
                    default:
                        return true;
                }
            }
            catch (Exception e)
            {
                Fail(c, e);
                return false;
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed)
                {
                    c.done = true;
                    return;
                }
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Fail(c, e);
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = yielded;
                c.yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                    c.resumeAt = Time.time + wait.seconds;
                else if (yielded is WaitForEndOfFrame)
                {
                    lock (Sync)
                        endOfFrame.Add(c);
                }
                return;
            }
        }

        private static void Fail(Coroutine c, Exception e)
        {
            c.done = true;
            Debug.LogError(e.ToString());
        }
    }
}
