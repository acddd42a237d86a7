namespace UnityThreading {
	/// <summary>
	/// Queues tasks until UnityThreadHelper's Update runs them on the main thread.
	/// </summary>
	public class Dispatcher : DispatcherBase {
		/// <summary>
		/// Runs only the tasks queued so far; tasks they dispatch wait for the next call.
		/// </summary>
		internal void ProcessTasks() {
			Task[] tasks;
			lock (TaskQueue) {
				tasks = TaskQueue.ToArray();
				TaskQueue.Clear();
			}
			foreach (var task in tasks) {
				task.DoInternal();
			}
		}
	}
}
