using UnityEngine;
using UnityEngine.EventSystems;

namespace dorrono.unity.Lib {
  public class ObjectRotationController : UnityEngine.MonoBehaviour, IDragHandler {

    public float RotationSpeed = 0.3f;
    public bool IsXRotationAllowed = true;

    private GameObject _toRotate;
    private Quaternion _rotationStart = Quaternion.identity;

    /// <summary>
    /// Setting this records the current local rotation as the reset target for ResetRotation.
    /// </summary>
    public GameObject ToRotate {
        get {
          return _toRotate;
        }
        set {
          _toRotate = value;
          _rotationStart = _toRotate.transform.localRotation;
        }
    }

    public void Start() {
      if (ToRotate == null) {
        ToRotate = this.gameObject;
      }
    }

    /// <summary>
    /// A horizontal drag turns the object about the world up axis; a vertical drag tilts it about
    /// the camera's right axis (world right without a main camera).
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
      ToRotate.transform.Rotate(Vector3.up, -eventData.delta.x * RotationSpeed, Space.World);

      if (IsXRotationAllowed) {
        Vector3 right = Camera.main != null ? Camera.main.transform.right : Vector3.right;
        ToRotate.transform.Rotate(right, eventData.delta.y * RotationSpeed, Space.World);
      }
    }

    public void ResetRotation() {
      if (ToRotate != null) {
        ToRotate.transform.localRotation = _rotationStart;
      }
    }

    public void ResetXZRotation() {
      if (ToRotate != null) {
        ToRotate.transform.localRotation = Quaternion.Euler(0, ToRotate.transform.localRotation.eulerAngles.y, 0);
      }
    }
  }
}
