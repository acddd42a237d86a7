using UnityEngine;

/// <summary>
/// Logs a fixed message once at start and does nothing per frame.
/// </summary>
public class Tt : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Debug.Log("asdf");
    }

	// Update is called once per frame
	void Update () {
		
	}
}
