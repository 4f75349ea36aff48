// Replacement for uPromise: a Deferred settles its Promise once; Done/Fail callbacks run when it settles, or at once if it already has.
using System;
using System.Collections.Generic;

namespace uPromise
{
	public enum PromiseState { Pending, Resolved, Rejected }

	public class Promise
	{
		public PromiseState State { get; private set; }
		object value;
		readonly List<Action<object>> done = new List<Action<object>>();
		readonly List<Action> fail = new List<Action>();

		public Promise Done(Action callback) { return Done(o => callback()); }

		public Promise Done(Action<object> callback)
		{
			if (State == PromiseState.Resolved) callback(value);
			else if (State == PromiseState.Pending) done.Add(callback);
			return this;
		}

		public Promise Fail(Action callback)
		{
			if (State == PromiseState.Rejected) callback();
			else if (State == PromiseState.Pending) fail.Add(callback);
			return this;
		}

		internal void Settle(PromiseState state, object result)
		{
			if (State != PromiseState.Pending) return;
			State = state; value = result;
			if (state == PromiseState.Resolved) foreach (Action<object> a in done.ToArray()) a(value);
			else foreach (Action a in fail.ToArray()) a();
			done.Clear(); fail.Clear();
		}
	}

	public class Deferred
	{
		public Promise Promise { get; } = new Promise();
		public PromiseState State => Promise.State;
		public void Resolve() { Promise.Settle(PromiseState.Resolved, null); }
		public void Resolve(object value) { Promise.Settle(PromiseState.Resolved, value); }
		public void Reject() { Promise.Settle(PromiseState.Rejected, null); }
	}
}
