/*
 * Non-generic channel whose items are plain objects, built on Channel<object>.
 */
namespace UnityThreading {
	public class Channel : Channel<object> {
	}
}
