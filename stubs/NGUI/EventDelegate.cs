// Stands in for NGUI's EventDelegate (NGUI, the UI library the game was built with, is not here).
// A delegate that a widget fires: either a plain callback, or a target behaviour and a method name with
// parameters (called by reflection with the parameters' objects). Lists of them are what widgets hold in
// onClick, onChange, onPress and the like.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	// A value handed to the method of a delegate made with Set(target, methodName).
	public class Parameter
	{
		public UnityEngine.Object obj;
		public Parameter() { }
		public Parameter(UnityEngine.Object obj) { this.obj = obj; }
		public object value { get { return obj; } }
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters;
	Callback mCallback;
	MethodInfo mMethod;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }

	// The method's parameters, one slot for each parameter that the named method takes.
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				MethodInfo m = FindMethod();
				int n = m == null ? 0 : m.GetParameters().Length;
				mParameters = new Parameter[n];
				for (int i = 0; i < n; i++) mParameters[i] = new Parameter();
			}
			return mParameters;
		}
	}

	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public void Set(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = call == null ? null : call.Method.Name;
		mParameters = null;
		mMethod = null;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
		mParameters = null;
		mMethod = null;
		if (FindMethod() == null && target != null)
			Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
	}

	MethodInfo FindMethod()
	{
		if (mMethod != null || ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName)) return mMethod;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == mMethodName && !m.IsGenericMethodDefinition) { mMethod = m; break; }
		return mMethod;
	}

	// Calls the delegate. A method named by Set(target, methodName) gets its parameters' objects.
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		MethodInfo m = FindMethod();
		if (m == null) return false;
		ParameterInfo[] ps = m.GetParameters();
		object[] args = new object[ps.Length];
		Parameter[] given = parameters;
		for (int i = 0; i < args.Length; i++)
		{
			object v = i < given.Length && given[i] != null ? given[i].value : null;
			if (v is UnityEngine.Object o && o == null) v = null;
			args[i] = v;
		}
		try { m.Invoke(mTarget, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
		return true;
	}

	// Runs every delegate of the list in order. A delegate may remove itself (or clear the list) while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null) foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
		return false;
	}

	// Adds the callback unless the list already holds it, and gives back the delegate that holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate del in list)
			if (del != null && del.Equals(callback)) return del;
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	// Adds the delegate unless the list already holds an equal one.
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate del in list)
			if (del != null && del.Equals(ev)) return;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	// Two delegates are equal when they call the same method of the same object.
	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback cb)
		{
			if (mCallback != null) return mCallback.Equals(cb);
			return ReferenceEquals(mTarget, cb.Target) && mMethodName == cb.Method.Name;
		}
		if (obj is EventDelegate del)
		{
			if (mCallback != null && del.mCallback != null) return mCallback.Equals(del.mCallback);
			return ReferenceEquals(mTarget, del.mTarget) && mMethodName == del.mMethodName;
		}
		return false;
	}

	public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mMethodName ?? "[delegate]";
	}
}

// A list of delegates that a widget keeps in a field. Instantiate copies a component's fields as they are,
// so a copied widget would share its original's list; as in Unity, where each copy has its own list, the
// list is copied the first time the copy uses it.
internal static class NGUIList
{
	public static List<EventDelegate> Own(Component owner, ref List<EventDelegate> list, ref int ownerId)
	{
		int id = owner.GetInstanceID();
		if (list == null) list = new List<EventDelegate>();
		else if (ownerId != id) list = new List<EventDelegate>(list);
		ownerId = id;
		return list;
	}
}
