// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<T...>, UnityAction delegates).
// Only runtime listeners exist here (no inspector-wired persistent calls); Invoke calls them in the order added.
using System;
using System.Collections.Generic;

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
		[NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

		private List<Delegate> Listeners => _listeners ??= new List<Delegate>();

		protected void AddDelegate(Delegate d) { if (d != null) Listeners.Add(d); }

		// Removes every registration of the same target and method, as Unity does.
		protected void RemoveDelegate(Delegate d)
		{
			if (d == null) return;
			Listeners.RemoveAll(x => x.Method == d.Method && Equals(x.Target, d.Target));
		}

		// A copy, so listeners may add or remove listeners while the event runs.
		protected Delegate[] Snapshot() => Listeners.ToArray();

		/// <summary>Removes the listeners added from code (there are no persistent ones here).</summary>
		public void RemoveAllListeners() => Listeners.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => AddDelegate(call);
		public void RemoveListener(UnityAction call) => RemoveDelegate(call);
		public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => AddDelegate(call);
		public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
		public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
		public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
		public void Invoke(T0 arg0, T1 arg1) { foreach (var d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
	}
}
