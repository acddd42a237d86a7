/*
 * Extension methods that run an action once per element of a sequence, either all started at once
 * or chained one after another. The Action overloads wrap the action in a Func that returns
 * default(Task.Unit), so all work goes through the Func overloads. Omitting the distributor passes
 * null on to Run.
 */
using System;
using System.Collections.Generic;

namespace UnityThreading {
	public static class EnumerableExtension {
		public static IEnumerable<Task> ParallelForEach<T>(this IEnumerable<T> that, Action<T> action) {
			return ParallelForEach(that, action, null);
		}

		public static IEnumerable<Task> ParallelForEach<T>(this IEnumerable<T> that, Action<T> action, TaskDistributor target) {
			return ParallelForEach(that, delegate(T element) {
				action(element);
				return default(Task.Unit);
				}, target);
		}

		public static IEnumerable<Task<TResult>> ParallelForEach<TResult, T>(this IEnumerable<T> that, Func<T, TResult> action) {
			return ParallelForEach(that, action, null);
		}

		public static IEnumerable<Task<TResult>> ParallelForEach<TResult, T>(this IEnumerable<T> that, Func<T, TResult> action, TaskDistributor target) {
			// The input is fully enumerated here, when the method is called, and every task is
			// started before the list is returned.
			var tasks = new List<Task<TResult>>();
			foreach(var element in that) {
				// Copying into a fresh local gives each lambda its own element to capture.
				var tmp = element;
				var task = Task.Create(() => action(tmp)).Run(target);
				tasks.Add(task);
			}
			return tasks;
		}

		public static IEnumerable<Task> SequentialForEach<T>(this IEnumerable<T> that, Action<T> action) {
			return SequentialForEach(that, action, null);
		}

		public static IEnumerable<Task> SequentialForEach<T>(this IEnumerable<T> that, Action<T> action, TaskDistributor target) {
			return SequentialForEach(that, delegate(T element) {
				action(element);
				return default(Task.Unit);
				}, target);
		}

		public static IEnumerable<Task<TResult>> SequentialForEach<TResult, T>(this IEnumerable<T> that, Func<T, TResult> action) {
			return SequentialForEach(that, action, null);
		}

		public static IEnumerable<Task<TResult>> SequentialForEach<TResult, T>(this IEnumerable<T> that, Func<T, TResult> action, TaskDistributor target) {
			var tasks = new List<Task<TResult>>();

			// Holds the last created task so the next one can be chained to it.
			Task previousTask = null;
			foreach(var element in that) {
				var tmp = element;
				var nextTask = Task.Create(() => action(tmp));
				// Only the first element's task starts at once; for elements a, b, c, b starts
				// when a ends and c when b ends.
				if(previousTask == null) {
					nextTask.Run(target);
				}
				else {
					previousTask.WhenEnded(() => nextTask.Run(target));
				}

				previousTask = nextTask;
				tasks.Add(nextTask);
			}

			return tasks;
		}
	}
}
