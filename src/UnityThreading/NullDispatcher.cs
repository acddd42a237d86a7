/*
 * Dispatcher without a queue: any thread may use it, and each added task runs at once on the
 * calling thread.
 */
namespace UnityThreading {
	public class NullDispatcher : DispatcherBase {
		public static NullDispatcher Null = new NullDispatcher();

		protected override void CheckAccessLimitation() {
			// no limitation
		}

		internal override void AddTask(Task task) {
			task.DoInternal();
		}
	}
}
