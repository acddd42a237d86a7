/*
 * Extension methods that build a task from an object, a method name and arguments, then run it on
 * a TaskDistributor. The untyped overloads forward to the generic one with object as the result
 * type.
 */
namespace UnityThreading {
	public static class ObjectExtension {
		public static Task RunAsync(this object that, string methodName, params object[] args) {
			return RunAsync<object>(that, methodName, null, args);
		}

		public static Task RunAsync(this object that, string methodName, TaskDistributor target, params object[] args) {
			return RunAsync<object>(that, methodName, target, args);
		}

		public static Task<T> RunAsync<T>(this object that, string methodName, params object[] args) {
			return RunAsync<T>(that, methodName, null, args);
		}

		public static Task<T> RunAsync<T>(this object that, string methodName, TaskDistributor target, params object[] args) {
			return Task.Create<T>(that, methodName, args).Run(target);
		}
	}
}
