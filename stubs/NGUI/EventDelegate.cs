// Stand-in for NGUI: EventDelegate, a callback kept in a widget's event list and run when the event fires.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>A value handed to one parameter of a method that is called by name.</summary>
    [Serializable]
    public class Parameter
    {
        public object value;

        public Parameter(object value)
        {
            this.value = value;
        }
    }

    private const BindingFlags MethodFlags =
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Removed from its list the first time it runs.</summary>
    public bool oneShot;

    [SerializeField] private MonoBehaviour _target;
    [SerializeField] private string _methodName;
    [NonSerialized] private Callback _callback;
    [NonSerialized] private Parameter[] _parameters;

    public EventDelegate(Callback call)
    {
        _callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        _target = target;
        _methodName = methodName;
    }

    /// <summary>One slot for each parameter of the method called by name; none for a plain callback.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (_parameters == null)
            {
                MethodInfo method = FindMethod();
                _parameters = new Parameter[method != null ? method.GetParameters().Length : 0];
            }
            return _parameters;
        }
    }

    private MethodInfo FindMethod()
    {
        if (_target == null || string.IsNullOrEmpty(_methodName))
        {
            return null;
        }
        for (Type type = _target.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(_methodName, MethodFlags);
            if (method != null)
            {
                return method;
            }
        }
        return null;
    }

    private bool Matches(EventDelegate other)
    {
        if (_callback != null || other._callback != null)
        {
            return _callback == other._callback;
        }
        return ReferenceEquals(_target, other._target) && _methodName == other._methodName;
    }

    /// <summary>Runs the callback, or the named method with the parameters' values. False if there is nothing to run.</summary>
    public bool Execute()
    {
        if (_callback != null)
        {
            _callback();
            return true;
        }
        MethodInfo method = FindMethod();
        if (method == null)
        {
            return false;
        }
        object[] args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = _parameters[i] != null ? _parameters[i].value : null;
        }
        try
        {
            method.Invoke(_target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
        }
        return true;
    }

    /// <summary>Runs every delegate of the list in order; one-shot ones are taken out as they run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            // A delegate removed by an earlier callback of this run is skipped.
            if (del == null || !list.Contains(del))
            {
                continue;
            }
            if (del.oneShot)
            {
                list.Remove(del);
            }
            del.Execute();
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    /// <summary>Adds the callback unless the list already holds it.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        return Add(list, del);
    }

    /// <summary>Adds the delegate unless the list already holds one for the same callback or method.</summary>
    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
    {
        foreach (EventDelegate del in list)
        {
            if (del != null && del.Matches(ev))
            {
                return del;
            }
        }
        list.Add(ev);
        return ev;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i]._callback == callback)
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>Removes the delegate, or one for the same callback or method.</summary>
    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Matches(ev))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>Replaces the whole list with this one callback.</summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        return Add(list, callback);
    }
}
