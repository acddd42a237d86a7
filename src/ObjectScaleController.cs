/*
 * Lets the user resize a chosen object with a two-finger pinch or the mouse wheel, clamped between
 * limits derived from its size relative to the main camera. Setting ToScaleProp aims the camera at
 * the object through ScaleService, records the object's current scale as the base, computes the
 * optimal and maximum factors, and applies the optimal one. Start must run before ToScaleProp is
 * assigned, because the setter uses the service created there.
 */
using UnityEngine;
using dorrono.unity.Lib;

public class ObjectScaleController : MonoBehaviour {

  // Public

  public bool IsScaleAllowed = true;
  public float ScaleSpeed = 0.3f;

  // Private

  private GameObject _toScale;
  private Vector3 _scaleStart = new Vector3(1.0f, 1.0f, 1.0f);
  private float _optScale;
  private float _maxScale;
  private float _minScale;

  private ScaleService _zoomService;

  public GameObject ToScaleProp {
    get {
      return _toScale;
    }
    set {
      _toScale = value;

      _zoomService.Focus(_toScale);

      _scaleStart = _toScale.transform.localScale;

      _optScale = _zoomService.GetOptScale(_toScale);
      _maxScale = _zoomService.GetAspectScale(_toScale);
      // The minimum is one tenth of the maximum factor.
      _minScale = _maxScale * 0.1f;

      ScaleOpt();
    }
  }

  // Use this for initialization
  void Start() {
    _zoomService = new ScaleService();
  }

  // Update is called once per frame
  void Update() {

    if (IsScaleAllowed && ToScaleProp != null) {

      if (Input.touchCount == 2) {
        // Store both touches. 
        Touch touchZero = Input.GetTouch(0);
        Touch touchOne = Input.GetTouch(1);

        // Find the position in the previous frame of each touch. 
        Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

        // Find the magnitude of the vector (the distance) between the touches in each frame.

        float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
        float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

        // Find the difference in the distances between each frame. 
        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

        // Fingers moving apart make deltaMagnitudeDiff negative, so the factor grows. Example:
        // spreading the fingers 20 pixels at ScaleSpeed 0.3 gives 1 + (-20 * 0.1 * 0.3 * -1) =
        // 1.6.
        ToScaleProp.transform.localScale *= (1f + ((deltaMagnitudeDiff) * 0.1f * ScaleSpeed * -1.0f));
      }

      float scroll = Input.GetAxis("Mouse ScrollWheel");

      if (scroll > 0.0f || scroll < 0.0f) {
        ToScaleProp.transform.localScale *= (1f + (scroll * ScaleSpeed * 5.0f));
      }

      // Only the x component is compared, but a clamp sets every axis to the base scale times the
      // limit, so the limits are relative to the scale recorded when the object was set.
      if (ToScaleProp.transform.localScale.x > _scaleStart.x * _maxScale) {
        ToScaleProp.transform.localScale = _scaleStart * _maxScale;
      }
      if (ToScaleProp.transform.localScale.x < _scaleStart.x * _minScale) {
        ToScaleProp.transform.localScale = _scaleStart * _minScale;
      }

    }

  }

  /// <summary>
  /// Restores the recorded base scale and then reapplies the optimal factor; if scaling is not
  /// allowed, ScaleOpt does nothing and the base scale remains.
  /// </summary>
  public void ResetScale() {
    if (ToScaleProp != null) {
      ToScaleProp.transform.localScale = _scaleStart;
      ScaleOpt();
    }

  }

  public void ScaleOpt() {
    if (IsScaleAllowed && ToScaleProp != null) {
      ToScaleProp.transform.localScale = _scaleStart * _optScale;
    }

  }
}
