// Stand-in for Unity's UnityEvent and UnityAction.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();
		// The editor's persistent calls (the host sets them from its scene files): RemoveAllListeners keeps them, and
		// Instantiate copies them with their targets mapped into the clone.
		readonly List<(Object target, MethodInfo method, object[] args)> m_Persistent = new List<(Object, MethodInfo, object[])>();

		public void RemoveAllListeners() => m_Listeners.Clear();
		public int GetPersistentEventCount() => m_Persistent.Count;
		/// <summary>args null: the method takes the event's arguments.</summary>
		public void AddPersistentListener(Object target, MethodInfo method, object[] args) => m_Persistent.Add((target, method, args));
		internal void CopyPersistent(UnityEventBase from, Func<Object, Object> map)
		{
			foreach (var call in from.m_Persistent) m_Persistent.Add((map(call.target), call.method, call.args));
		}
		protected void InvokePersistent(params object[] eventArgs)
		{
			foreach (var call in m_Persistent.ToArray())
			{
				if (call.target == null) continue;
				try { call.method.Invoke(call.target, call.args ?? eventArgs); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}
		protected void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }
		/// <summary>
		/// Only the most recently added copy of an equal delegate is removed, so a listener added
		/// twice still runs once after one RemoveListener call. Unity removes every runtime
		/// listener with the same target and method in a single call.
		/// </summary>
		protected void Remove(Delegate d) { int i = m_Listeners.LastIndexOf(d); if (i >= 0) m_Listeners.RemoveAt(i); }
		// Listeners are called on a copy of the list, so they may add or remove listeners.
		protected Delegate[] Snapshot() => m_Listeners.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { InvokePersistent(); foreach (UnityAction a in Snapshot()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (UnityAction<T0, T1, T2> a in Snapshot()) a(arg0, arg1, arg2); }
	}
}
