// Stand-in for Unity's coroutine scheduler and yield instructions (virtual time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Step has no case for this type, so it falls through like a null yield and resumes on the
    /// next frame. Unity resumes it after the next physics step, and this stub runs no physics
    /// steps.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        readonly Behaviour owner;
        readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int minFrame; bool endOfFrame, load; Func<bool> ready; Coroutine waitsFor;

        Coroutine(Behaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            all.Add(co);
            co.Step();
            return co;
        }
        internal static void Stop(Behaviour owner, IEnumerator routine)
        {
            foreach (var co in all.ToList()) if (co.owner == owner && (co.root == routine || co.stack.Contains(routine))) co.Finish();
        }
        internal static void StopAll(Behaviour owner)
        {
            foreach (var co in all.ToList()) if (co.owner == owner) co.Finish();
        }
        internal void Finish() { done = true; all.Remove(this); }

        // A coroutine waiting for another that ends during the pass resumes in the same pass, as in Unity.
        // Waits for a Resources load resume in their own pass (loads=true) at the frame's start, before Start.
        internal static void RunPhase(bool endPhase, bool loads = false)
        {
            var pass = all.ToList();
            for (int i = 0; i < pass.Count; i++)
            {
                var co = pass[i];
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.Finish(); continue; }
                if (co.endOfFrame != endPhase || co.load != loads || Engine.FrameCount < co.minFrame) continue;
                bool go;
                try { go = co.ready == null || co.ready(); }
                catch (Exception e) { Debug.LogException(e); co.Finish(); continue; }
                if (go)
                {
                    co.Step();
                    if (co.done) pass.AddRange(all.Where(w => w.waitsFor == co && !pass.Skip(i + 1).Contains(w)));
                }
            }
        }

        void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                minFrame = Engine.FrameCount + 1; endOfFrame = load = false; ready = null; waitsFor = null;
                switch (y)
                {
                    case WaitForSeconds w: float due = Time.time + w.seconds; ready = () => Time.time >= due - 1e-5f; break;
                    case WaitForEndOfFrame _: endOfFrame = true; if (Engine.inFrame) minFrame = Engine.FrameCount; break;
                    case AsyncOperation op: ready = () => op.isDone; load = op is ResourceRequest; break;
                    case Coroutine c: ready = () => c.done; waitsFor = c; break;
                    case CustomYieldInstruction ci: ready = () => !ci.keepWaiting; break;
                    case IEnumerator nested: stack.Push(nested); continue;
                }
                return;
            }
        }
    }
}
