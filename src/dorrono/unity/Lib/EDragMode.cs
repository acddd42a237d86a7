/*
 * Three drag modes; None comes first, so it is the default value.
 */
namespace dorrono.unity.Lib {
  public enum EDragMode {
    None,
    Rotate,
    Move
  }
}
