/*
 * Two shared markers, one naming the main thread and one a worker thread; the private constructor
 * means no other instances exist.
 */
namespace UnityThreading {
	public class SwitchTo {
		public static readonly SwitchTo MainThread = new SwitchTo(TargetType.Main);
		public static readonly SwitchTo Thread = new SwitchTo(TargetType.Thread);

		private SwitchTo(TargetType target) {
			Target = target;
		}

		public TargetType Target { get; private set; }

		public enum TargetType {
			Main,
			Thread
		}
	}
}
