/*
 * Each Dispatch overload wraps an action or function in a Task, runs the overridable access check
 * and enqueues the task under a lock on the queue. It returns the task, so the caller can wait for
 * it or read its result.
 */
using System;
using System.Collections.Generic;

namespace UnityThreading {
	public abstract class DispatcherBase {
		protected readonly Queue<Task> TaskQueue = new Queue<Task>();

		public Task Dispatch(Action action) {
			return Dispatch(Task.Create(action));
		}

		public Task<T> Dispatch<T>(Func<T> function) {
			var task = Task.Create(function);
			Dispatch(task);
			return task;
		}

		public Task Dispatch(Task task) {
			CheckAccessLimitation();
			AddTask(task);
			return task;
		}

		internal virtual void AddTask(Task task) {
			lock (TaskQueue) {
				TaskQueue.Enqueue(task);
			}
		}

		protected virtual void CheckAccessLimitation() {
		}
	}
}
