/*
 * Declares an empty generic Channel type with no members or behaviour.
 */
namespace UnityThreading {
	public class Channel<T> {
	}
}
