// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with coroutines and Invoke, and the
// yield instructions (WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started, startQueued, deferred;

        public Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.Pick(GetType(), methodName, value == null ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name);
                return null;
            }
            return Start(Engine.Invoke(m, this, value == null ? Array.Empty<object>() : new[] { value }) as IEnumerator, methodName);
        }

        Coroutine Start(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine, methodName = methodName };
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (var co in Engine.coroutines.ToArray()) if (co.owner == this && co.routine == routine) co.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var co in Engine.coroutines.ToArray()) if (co.owner == this && co.methodName == methodName) co.Stop(); }
        public void StopAllCoroutines() { foreach (var co in Engine.coroutines.ToArray()) if (ReferenceEquals(co.owner, this)) co.Stop(); }

        // ---- Invoke ----
        internal sealed class Invocation { internal MonoBehaviour owner; internal string method; internal double at; internal float repeat; }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Invocation { owner = this, method = methodName, at = Time.timeAsDouble + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Invocation { owner = this, method = methodName, at = Time.timeAsDouble + time, repeat = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));

        internal static void RunInvokes()
        {
            foreach (var inv in Engine.invokes.ToArray())
            {
                if (!Engine.invokes.Contains(inv)) continue;
                if (!Alive(inv.owner)) { Engine.invokes.Remove(inv); continue; }
                if (inv.at > Time.timeAsDouble + 1e-6) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else Engine.invokes.Remove(inv);
                if (Engine.Call(inv.owner, inv.method) == null && Engine.Methods(inv.owner.GetType(), inv.method).Length == 0)
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get; internal set; } = 1f;
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>A running coroutine; the engine resumes it after Update (or at the end of the frame).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done, yieldedAtEnd;
        internal object wait;
        internal int frame;
        internal double until;
        Coroutine waiter;

        internal void Stop() { done = true; Engine.coroutines.Remove(this); }

        internal bool Ready(bool endOfFrame)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && (frame < Time.frameCount || !yieldedAtEnd);
                case Coroutine c: return c.done && !endOfFrame && frame < Time.frameCount;
                case WaitForSeconds _: return !endOfFrame && frame < Time.frameCount && Time.timeAsDouble + 1e-6 >= until;
                case AsyncOperation a: return !endOfFrame && a.isDone;
                case null: return !endOfFrame && frame < Time.frameCount;
                default:
                    if (endOfFrame) return false;
                    // Any other yielded object with a bool isDone property is polled until it is
                    // true. Unity does not read such a property, and waits one frame for yielded
                    // objects it does not know.
                    var p = wait.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    return p != null && p.PropertyType == typeof(bool) ? (bool)p.GetValue(wait) : frame < Time.frameCount;
            }
        }

        internal void Step()
        {
            if (done) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (done) return;
            if (!more)
            {
                Stop();
                if (waiter != null && !waiter.done && Object.Alive(waiter.owner) && waiter.wait == this) waiter.Step();
                return;
            }
            wait = routine.Current;
            frame = Time.frameCount;
            yieldedAtEnd = Engine.inEndOfFrame;
            if (wait is WaitForSeconds w) until = Time.timeAsDouble + w.seconds;
            else if (wait is IEnumerator e && !(wait is Coroutine))
            {
                var child = new Coroutine { owner = owner, routine = e };
                Engine.coroutines.Add(child);
                wait = child;
                child.waiter = this;
                child.Step();
            }
            else if (wait is Coroutine c && !c.done) c.waiter = this;
        }
    }
}
