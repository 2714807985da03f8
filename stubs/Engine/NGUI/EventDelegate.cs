// Stand-in for NGUI's EventDelegate: a call kept in a list (a button's onClick, a tween's
// onFinished, a slider's onChange), either a C# callback or a method found by name on a target
// MonoBehaviour (private methods too), the way NGUI calls the methods wired in the editor.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    // Calls the delegate; false when its target is gone or has no such parameterless method.
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;

        for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(mMethodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, System.Type.EmptyTypes, null);
            if (m != null)
            {
                m.Invoke(mTarget, BindingFlags.DoNotWrapExceptions, null, null, null);
                return true;
            }
        }
        Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
        return false;
    }

    bool SameAs(EventDelegate other)
    {
        if (mCallback != null) return mCallback == other.mCallback;
        return other.mCallback == null && ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
    }

    // Adds the delegate unless an equal one is already in the list.
    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null) return;
        foreach (EventDelegate d in list)
            if (d.SameAs(ev)) return;
        list.Add(ev);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        // By index: a delegate may add to the list while it runs.
        for (int i = 0; i < list.Count; ++i)
            list[i].Execute();
    }
}
