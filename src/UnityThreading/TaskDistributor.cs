/*
 * Hands each added task to the .NET thread pool, which runs it later on a worker thread.
 */
using System.Threading;

namespace UnityThreading {
	public class TaskDistributor : DispatcherBase {
		internal override void AddTask(Task task) {
			ThreadPool.QueueUserWorkItem(state => task.DoInternal());
		}
	}
}
