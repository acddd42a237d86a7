/*
 * Contains two event-system components for a manipulated object. ObjectMoveController drags its
 * target, which is itself by default, in world space under the pointer, but only after a quick
 * double press. A single press selects rotate mode, and two or more touches disable dragging.
 * ObjectResetController resets the rotation, scale and position controllers found on its object or
 * its children after a quick double click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace dorrono.unity.Lib {
  public class ObjectMoveController : UnityEngine.MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IMoveHandler, IPointerDownHandler {

      public bool IsMoveAllowed = true;

    private bool _isMoving = false;
    private Vector3 _screenPoint = new Vector3();
    private Vector3 _offset = new Vector3();

    private GameObject _toMove;
    private Vector3 _moveStart = new Vector3();
    /// <summary>
    /// Set by OnPointerDown; only Move lets OnDrag change the position.
    /// </summary>
    private EDragMode _dragMode;
    /// <summary>
    /// Time of the last single press, or -1 after a double press so that a third quick press starts
    /// a new pair.
    /// </summary>
    private float _pointerDownStart;

    public GameObject ToMoveProp {
        get {
          return _toMove;
        }
        set {
          _toMove = value;
          // The position at assignment is where ResetMove returns the object.
          _moveStart = _toMove.transform.position;
        }
    }

    // Use this for initialization
    public void Start() {
      if (ToMoveProp == null) {
        ToMoveProp = this.gameObject;
      }

    }

    public void OnMove(AxisEventData eventData) {
      Debug.Log("Move +++++++++++++++++++++");
    }

    public void OnBeginDrag(PointerEventData eventData) {
      Debug.Log("OnMouseDown");

      _isMoving = true;

      // The object's screen depth is kept so the pointer can be turned back into a world point at
      // the same distance from the camera.
      _screenPoint = Camera.main.WorldToScreenPoint(ToMoveProp.transform.position);

      // The offset keeps the grabbed point under the pointer, so the object does not jump to
      // center itself on it.
      _offset = ToMoveProp.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z));

    }

    public void OnEndDrag(PointerEventData eventData) {

      Debug.Log("OnMouseUp");

      _isMoving = false;

    }

    public void OnDrag(PointerEventData eventData) {

      if (_isMoving && _dragMode == EDragMode.Move && IsMoveAllowed) {

        Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z);

        Vector3 globalMousePos = Camera.main.ScreenToWorldPoint(mousePos) + _offset;

        ToMoveProp.transform.position = globalMousePos;
      }

    }

    public void OnPointerDown(PointerEventData eventData) {
      if (Input.touchCount <= 1) {
        _dragMode = EDragMode.Rotate;

        // Two presses within 0.3 seconds select Move; for example, presses at 5.0 and 5.2 seconds
        // give 0.2 < 0.3.
        if (Time.time - _pointerDownStart < 0.3f) {
          _dragMode = EDragMode.Move;
          _pointerDownStart = -1;
        }
        else {
          _pointerDownStart = Time.time;
        }
      }
      else {
        _dragMode = EDragMode.None;
      }
    }

    public void ResetMove() {
      ToMoveProp.transform.position = _moveStart;
    }
  }

  public class ObjectResetController : UnityEngine.MonoBehaviour, IPointerUpHandler, IPointerClickHandler {

    private GameObject _toResetProp;
    private Vector3 _moveStart = new Vector3();
    private Vector3 _scaleStart = new Vector3();
    private float doubleClickStart;

    public GameObject ToResetProp {
        get {
          return _toResetProp;
        }
        set {
          _toResetProp = value;

          // Position and scale are recorded at assignment, in the same way as the move
          // controller's start position.
          _moveStart = _toResetProp.transform.position;
          _scaleStart = _toResetProp.transform.localScale;
        }
    }

    // Use this for initialization
    public void Start() {
      if (ToResetProp == null) {
        ToResetProp = this.gameObject;
      }

    }

    public void OnPointerClick(PointerEventData eventData) {
      if(Input.touchCount <= 1) {
        if (Time.time - doubleClickStart < 0.3f) {
          OnDoubleClick();
          doubleClickStart = -1;
        }
        else {
          doubleClickStart = Time.time;
        }
      }
    }

    public void OnPointerUp(PointerEventData eventData) {

    }

    void OnDoubleClick() {
      Debug.Log("OnDoubleClick");
      ResetAll();
    }

    public void ResetAll() {
      // Each controller is searched for on this object and its children, inactive ones included.
      // All three must exist, because they are used without a null check.
      ObjectRotationController rotationController = gameObject.GetComponentInChildren<ObjectRotationController>(true);
      ObjectScaleController scaleController = gameObject.GetComponentInChildren<ObjectScaleController>(true);
      ObjectMoveController moveController = gameObject.GetComponentInChildren<ObjectMoveController>(true);

      rotationController.ResetRotation();
      scaleController.ResetScale();
      moveController.ResetMove();
    }

  }
}
