/*
 * Each frame turns the Camera object to face ObjectOfInterest, but only while both are set and
 * themselves active.
 */
using UnityEngine;

public class LookAtController : MonoBehaviour {

  public GameObject Camera;
  public GameObject ObjectOfInterest;

  void Start() {
  }

  void Update() {
    if (Camera != null && Camera.activeSelf && ObjectOfInterest != null && ObjectOfInterest.activeSelf) {
      Camera.transform.LookAt(ObjectOfInterest.transform);
    }
  }

}
