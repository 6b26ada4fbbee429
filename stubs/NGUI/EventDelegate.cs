// Small working replacement for NGUI: EventDelegate (a callback or a target's method by name, kept in lists).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A callback on a MonoBehaviour is kept as target + method name, so Instantiate's copy calls the copied target.</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCallback;
    /// <summary>Removed from its list after it runs once from Execute(list).</summary>
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call)
    {
        mCallback = call;
        if (call != null && call.Target is MonoBehaviour mb) { mTarget = mb; mMethodName = call.Method.Name; }
    }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public MonoBehaviour target => mTarget;
    public string methodName => mCallback != null ? mCallback.Method.Name : mMethodName;

    /// <summary>Runs the callback (or the target's method by name); false when there is nothing to run or the target is destroyed.</summary>
    public bool Execute()
    {
        if (mCallback != null && (object)mTarget == null) { mCallback(); return true; }
        if (!mTarget || string.IsNullOrEmpty(mMethodName)) return false;
        if (mCallback != null && ReferenceEquals(mCallback.Target, mTarget)) { mCallback(); return true; }
        MethodInfo m = null;
        for (var t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
            m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        if (m == null) { UnityEngine.Debug.LogError("EventDelegate: no method " + mMethodName + "() on " + mTarget.GetType().Name); return false; }
        m.Invoke(mTarget, BindingFlags.DoNotWrapExceptions, null, null, null);
        return true;
    }

    bool Matches(Callback cb) => mCallback != null ? mCallback.Equals(cb) : ReferenceEquals(mTarget, cb.Target) && mMethodName == cb.Method.Name;

    public override bool Equals(object obj)
    {
        if (obj is Callback cb) return Matches(cb);
        if (obj is EventDelegate d) return d.mCallback != null ? Matches(d.mCallback) : ReferenceEquals(target, d.mTarget) && methodName == d.mMethodName;
        return false;
    }
    public override int GetHashCode() => (methodName ?? "").GetHashCode();
    public override string ToString() => (target != null ? target.GetType().Name + "/" : "") + methodName;

    /// <summary>Runs each delegate in order; one-shot delegates leave the list after running.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            var del = list[i];
            if (del != null)
            {
                del.Execute();
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            i++;
        }
    }

    /// <summary>Adds the callback unless an equal delegate is already in the list; returns the one in the list.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (var d in list) if (d != null && d.Equals(callback)) return d;
        var ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null) return;
        foreach (var d in list) if (d != null && d.Equals(ev)) return;
        list.Add(ev);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }
}
