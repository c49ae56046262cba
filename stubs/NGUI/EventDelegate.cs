// Stand-in for NGUI (the UI library): EventDelegate, a callback stored in a list that widgets run
// when their event happens, and PropertyReference, a field or property named on a component.
// Written from the game's callers; a target method is found by name (private too) and invoked
// with the values of its parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
    public class Parameter
    {
        public UnityEngine.Object obj;
        public Type expectedType = typeof(void);
    }

    public delegate void Callback();

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    MonoBehaviour mTarget;
    string mMethodName;
    MethodInfo mMethod;
    Callback mCallback;

    public Parameter[] parameters = new Parameter[0];

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        for (Type t = target != null ? target.GetType() : null; t != null && mMethod == null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Flags))
            {
                if (m.Name == methodName) { mMethod = m; break; }
            }
        }
        if (mMethod != null)
        {
            parameters = new Parameter[mMethod.GetParameters().Length];
            for (int i = 0; i < parameters.Length; i++) parameters[i] = new Parameter();
        }
    }

    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (mTarget == null || mMethod == null) return false;
        object[] args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++) args[i] = parameters[i] != null ? (object)parameters[i].obj : null;
        try { mMethod.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null) d.Execute();
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        Add(list, d);
        return d;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null && ev != null && !list.Contains(ev)) list.Add(ev);
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        return list != null && list.Remove(ev);
    }

    public override bool Equals(object obj)
    {
        EventDelegate o = obj as EventDelegate;
        if (o == null) return false;
        if (mCallback != null || o.mCallback != null) return Equals(mCallback, o.mCallback);
        return ReferenceEquals(mTarget, o.mTarget) && mMethodName == o.mMethodName;
    }

    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }
}

[Serializable]
public class PropertyReference
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public Component target;
    public string name;
    FieldInfo mField;
    PropertyInfo mProperty;

    public bool isValid { get { return Find(); } }

    public void Reset() { mField = null; mProperty = null; }

    bool Find()
    {
        if (target == null || string.IsNullOrEmpty(name)) return false;
        if (mField == null && mProperty == null)
        {
            Type t = target.GetType();
            mField = t.GetField(name, Flags);
            if (mField == null) mProperty = t.GetProperty(name, Flags);
        }
        return mField != null || mProperty != null;
    }

    public Type GetPropertyType()
    {
        if (!Find()) return typeof(void);
        return mField != null ? mField.FieldType : mProperty.PropertyType;
    }

    public object Get()
    {
        if (!Find()) return null;
        return mField != null ? mField.GetValue(target) : mProperty.GetValue(target, null);
    }

    public void Set(object value)
    {
        if (!Find()) return;
        if (mField != null) mField.SetValue(target, value);
        else if (mProperty.CanWrite) mProperty.SetValue(target, value, null);
    }
}
