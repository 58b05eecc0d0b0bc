// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with runtime listeners (no persistent calls).
using System;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] protected Delegate calls;
		public void RemoveAllListeners() { calls = null; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls = Delegate.Combine(calls, call); }
		public void RemoveListener(UnityAction call) { calls = Delegate.Remove(calls, call); }
		public void Invoke() { ((UnityAction)calls)?.Invoke(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls = Delegate.Combine(calls, call); }
		public void RemoveListener(UnityAction<T0> call) { calls = Delegate.Remove(calls, call); }
		public void Invoke(T0 arg0) { ((UnityAction<T0>)calls)?.Invoke(arg0); }
	}
}
