// Stand-in for Unity's coroutines, yield instructions, AsyncOperation and MonoBehaviour.Invoke, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Nothing in this stub treats this yield specially: Ready falls through to true, so it resumes
	/// like a null yield, in the next frame's pass after Update, whether or not a fixed step ran;
	/// Unity resumes it right after FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_End = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_End < 0f) m_End = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_End) return true;
				m_End = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeTime;
		internal int m_YieldFrame;
		internal bool m_YieldedAtEnd, m_Done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		Action<AsyncOperation> m_Completed;

		public bool isDone => m_IsDone;
		public float progress => m_Progress;
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

		internal void Complete()
		{
			m_IsDone = true;
			m_Progress = 1f;
			m_Completed?.Invoke(this);
		}
	}
}

namespace UnityStandIn
{
	using UnityEngine;

	public static partial class Engine
	{
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static bool s_InEndOfFrame;

		sealed class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time, Repeat; }
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in s_Coroutines.ToArray())
				if (co.m_Owner == (object)owner && !co.m_Done && which(co)) co.m_Done = true;
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested at once.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) co.m_Done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				co.m_YieldFrame = Time.frameCount;
				co.m_YieldedAtEnd = s_InEndOfFrame;
				if (y is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endPhase)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return endPhase && (co.m_YieldFrame < Time.frameCount || !co.m_YieldedAtEnd);
			if (endPhase || co.m_YieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_ResumeTime;
			if (w is Coroutine c) return c.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		static void RunCoroutines(bool endPhase)
		{
			s_InEndOfFrame = endPhase;
			// A second pass resumes those waiting on a coroutine that ended later in the list, in the same frame.
			for (int pass = 0; pass < 2; pass++)
				foreach (var co in s_Coroutines.ToArray())
				{
					if (co.m_Done || pass == 1 && !(co.m_Wait is Coroutine)) continue;
					if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.IsLive) { co.m_Done = true; continue; }
					if (Ready(co, endPhase)) Step(co);
				}
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_InEndOfFrame = false;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			if (repeat != -1f && repeat <= 0.00001f) { Debug.LogError("Invoke repeat rate has to be larger than 0.00001F"); return; }
			s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.time + time, Repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method) =>
			s_Invokes.RemoveAll(e => e.Target == (object)target && (method == null || e.Method == method));

		internal static bool IsInvoking(MonoBehaviour target, string method) =>
			s_Invokes.Exists(e => e.Target == (object)target && (method == null || e.Method == method));

		static void RunInvokes()
		{
			foreach (var e in s_Invokes.ToArray())
			{
				if (e.Target.m_Destroyed) { s_Invokes.Remove(e); continue; }
				if (Time.time < e.Time || !s_Invokes.Contains(e)) continue;
				if (e.Repeat > 0f) e.Time += e.Repeat; else s_Invokes.Remove(e);
				if (!CallByName(e.Target, e.Method, null)) Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}
	}
}
