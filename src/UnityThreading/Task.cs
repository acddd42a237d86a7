/*
 * Wraps an action or function so that one thread can run it and others can wait for it. DoInternal
 * runs the work and logs any exception instead of rethrowing it. It then marks the task ended,
 * releases Wait and calls the WhenEnded callbacks. Task<T> stores the function's return value, and
 * its Result property blocks until the task has ended.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace UnityThreading {
	public class Task {
		/// <summary>
		/// The result type of tasks made from an Action.
		/// </summary>
		public struct Unit {
		}

		private readonly object _syncRoot = new object();
		private readonly ManualResetEvent _endedEvent = new ManualResetEvent(false);
		private readonly Action _action;
		private Action _whenEnded;

		protected Task() {
		}

		private Task(Action action) {
			_action = action;
		}

		public bool HasEnded { get; private set; }

		public static Task Create(Action action) {
			return new Task(action);
		}

		public static Task<T> Create<T>(Func<T> function) {
			#pragma warning disable 618
			return new Task<T>(function);
			#pragma warning restore
		}

		/// <summary>
		/// Runs the enumerator through to its end in one go and ignores whatever it yields.
		/// </summary>
		public static Task Create(IEnumerator enumerator) {
			return new Task(() => {
				while (enumerator.MoveNext()) {
				}
			});
		}

		public static Task<T> Create<T>(object that, string methodName, params object[] args) {
			// The method is looked up by name through reflection only when the task runs, and its
			// return value is cast to T.
			return Create(() => (T)that.GetType().GetMethod(methodName).Invoke(that, args));
		}

		public Task Run(TaskDistributor target) {
			(target ?? UnityThreadHelper.TaskDistributor).Dispatch(this);
			return this;
		}

		/// <summary>
		/// Runs the action on the thread that ends the task, or at once if it has already ended.
		/// </summary>
		public void WhenEnded(Action action) {
			lock (_syncRoot) {
				if (!HasEnded) {
					_whenEnded += action;
					return;
				}
			}
			action();
		}

		public void Wait() {
			_endedEvent.WaitOne();
		}

		protected virtual void Do() {
			_action();
		}

		internal void DoInternal() {
			try {
				Do();
			}
			catch (Exception ex) {
				Debug.Log("Task.DoInternal(): " + ex);
			}
			Action whenEnded;
			lock (_syncRoot) {
				// HasEnded is set and the callbacks are taken under the same lock that WhenEnded
				// uses. A callback added at the same moment is therefore either taken here or run
				// at once by WhenEnded.
				HasEnded = true;
				whenEnded = _whenEnded;
				_whenEnded = null;
			}
			_endedEvent.Set();
			if (whenEnded != null) {
				whenEnded();
			}
		}
	}

	public class Task<T> : Task {
		private readonly Func<T> _function;
		private T _result;

		[Obsolete("Use Task.Create or Func<T>.AsTask instead.")]
		public Task(Func<T> function) {
			_function = function;
		}

		/// <summary>
		/// Blocks until the task has ended.
		/// </summary>
		public T Result {
			get {
				Wait();
				return _result;
			}
		}

		public new Task<T> Run(TaskDistributor target) {
			base.Run(target);
			return this;
		}

		protected override void Do() {
			_result = _function();
		}
	}
}
