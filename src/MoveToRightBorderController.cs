using UnityEngine;

public class MoveToRightBorderController : MonoBehaviour {
    // Use this for initialization
    void Start() {
        RectTransform yourRectTransform = gameObject.GetComponent<RectTransform>();
        // Shifts right by half the rect width. Awake does the same, so the object ends up shifted
        // twice.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x + (yourRectTransform.sizeDelta.x / 2), gameObject.transform.position.y);
    }

    public void Awake()
    {
        RectTransform yourRectTransform = gameObject.GetComponent<RectTransform>();
        gameObject.transform.position = new Vector3(gameObject.transform.position.x + (yourRectTransform.sizeDelta.x / 2), gameObject.transform.position.y);
    }

    // Update is called once per frame
    void Update() {

    }
}
