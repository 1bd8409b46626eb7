// Stand-in for Unity 4's engine: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;
		/// <summary>
		/// OnEnable has been sent and OnDisable not yet.
		/// </summary>
		internal bool _enableSent;
		internal MessageMethods _messages;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.startCoroutine(this, routine, null);
		}

		/// <summary>
		/// Starts the IEnumerator method of that name (any access, no parameters).
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = EngineHost.findMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.logException(e.InnerException);
				return null;
			}
			return EngineHost.startCoroutine(this, routine, methodName);
		}

		/// <summary>
		/// Stops the coroutines that StartCoroutine(string) started under that name.
		/// </summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost._coroutines)
			{
				if ((object)c._owner == this && c._methodName == methodName)
					c._done = true;
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost._coroutines)
			{
				if ((object)c._owner == this && c._routine == routine)
					c._done = true;
			}
		}

		public void StopAllCoroutines()
		{
			EngineHost.stopCoroutines(this);
		}

		/// <summary>
		/// Calls the method of that name (any access, no parameters) after time seconds of scaled time,
		/// unless this object is inactive or destroyed by then.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost._invokes.Add(new EngineHost.PendingInvoke(this, methodName, Time.time + time));
		}

		public void CancelInvoke()
		{
			EngineHost._invokes.RemoveAll(i => (object)i.owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost._invokes.RemoveAll(i => (object)i.owner == this && i.methodName == methodName);
		}

		public bool IsInvoking()
		{
			return EngineHost._invokes.Exists(i => (object)i.owner == this);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineHost._invokes.Exists(i => (object)i.owner == this && i.methodName == methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// A running routine of a MonoBehaviour; yielding it waits until it finishes.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Async }

		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal bool _done;
		internal Wait _wait;
		internal int _frame;
		internal float _resumeTime;
		internal Coroutine _waitingOn;
		internal AsyncOperation _async;
		internal List<Coroutine> _waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_routine = routine;
			_methodName = methodName;
		}

		/// <summary>
		/// Whether the thing it waits for has come (end-of-frame waits are resumed apart).
		/// </summary>
		internal bool ready()
		{
			switch (_wait)
			{
				case Wait.Frame:
					return Time.frameCount >= _frame;
				case Wait.Seconds:
					return Time.frameCount > _frame && Time.time >= _resumeTime;
				case Wait.Routine:
					return _waitingOn._done;
				case Wait.Async:
					return _async.isDone;
				default:
					return false;
			}
		}

		/// <summary>
		/// Runs the routine up to its next yield and notes what it waits for.
		/// </summary>
		internal void advance()
		{
			if (_done)
				return;
			bool more;
			try
			{
				more = _routine.MoveNext();
			}
			catch (Exception e)
			{
				EngineHost.logException(e);
				more = false;
			}
			if (_done)
				return;
			if (!more)
			{
				finish();
				return;
			}
			object y = _routine.Current;
			if (y is WaitForSeconds)
			{
				_wait = Wait.Seconds;
				_frame = Time.frameCount;
				_resumeTime = Time.time + ((WaitForSeconds)y)._seconds;
			}
			else if (y is WaitForEndOfFrame)
				_wait = Wait.EndOfFrame;
			else if (y is Coroutine)
			{
				_wait = Wait.Routine;
				_waitingOn = (Coroutine)y;
				if (_waitingOn._waiters == null)
					_waitingOn._waiters = new List<Coroutine>();
				_waitingOn._waiters.Add(this);
			}
			else if (y is AsyncOperation)
			{
				_wait = Wait.Async;
				_async = (AsyncOperation)y;
			}
			else
			{
				_wait = Wait.Frame;
				_frame = Time.frameCount + 1;
			}
		}

		/// <summary>
		/// Ends the routine; coroutines waiting on it go on at once.
		/// </summary>
		void finish()
		{
			_done = true;
			if (_waiters == null)
				return;
			foreach (Coroutine w in _waiters.ToArray())
			{
				if (!w._done && w._wait == Wait.Routine && (object)w._waitingOn == this)
					w.advance();
			}
		}
	}
}
