using UnityEngine;

public class MoveToRightBorderController : MonoBehaviour {
    private bool _isMoved = false;

    // Use this for initialization
    void Start() {
        if (_isMoved) {
            return;
        }
        RectTransform yourRectTransform = gameObject.GetComponent<RectTransform>();
        // Shifts right by half the rect width.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x + (yourRectTransform.sizeDelta.x / 2), gameObject.transform.position.y);
    }

    public void Awake()
    {
        RectTransform yourRectTransform = gameObject.GetComponent<RectTransform>();
        gameObject.transform.position = new Vector3(gameObject.transform.position.x + (yourRectTransform.sizeDelta.x / 2), gameObject.transform.position.y);
        _isMoved = true;
    }

    // Update is called once per frame
    void Update() {

    }
}
