/*
 * Wraps an enumerator in a task and dispatches it, by default to
 * UnityThreadHelper.TaskDistributor.
 */
using System.Collections;

namespace UnityThreading {
	public static class EnumeratorExtension {
		public static Task RunAsync(this IEnumerator that) {
			return RunAsync(that, UnityThreadHelper.TaskDistributor);
		}

		public static Task RunAsync(this IEnumerator that, TaskDistributor target) {
			return target.Dispatch(Task.Create(that));
		}
	}
}
