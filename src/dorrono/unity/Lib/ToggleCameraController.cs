/*
 * Switches the view between a regular scene camera and the AR camera. After each switch it tells
 * the scene's trackable handler whether AR is enabled and refocuses the current target's content.
 * When the main camera takes over, it first takes the AR camera's position, rotation, scale and
 * field of view, so the view matches.
 */
using dorrono.unity.Eox;
using dorrono.unity.Vuforia;
using System;
using UnityEngine;
using UnityEngine.UI;
namespace dorrono.unity.Lib
{
	public class ToggleCameraController : MonoBehaviour
	{
		public GameObject MainCamera;

		public GameObject ArCamera;

		public GameObject ArCameraInner;

		public GameObject Generic;

		private Transform _realParent;

		private Transform _rootParent;

		public bool IsMainCameraActive()
		{
			return this.MainCamera != null && this.MainCamera.activeSelf;
		}

		public bool IsArCameraActive()
		{
			return this.ArCameraInner != null && this.ArCameraInner.activeSelf;
		}

		public void Toggle()
		{
			EnableableTrackableEventHandler trackableEventHandler = UnityEngine.Object.FindObjectOfType<EnableableTrackableEventHandler>();
			if (this.MainCamera == null || this.ArCameraInner == null)
			{
				Debug.LogError("ToggleCameraController.Toggle(): Set the GameObjects");
			}
			else if (!this.MainCamera.activeSelf)
			{
				// The pose comes from ArCamera, while the field of view comes from ArCameraInner's
				// Camera.
				this.MainCamera.transform.position = this.ArCamera.transform.position;
				this.MainCamera.transform.rotation = this.ArCamera.transform.rotation;
				this.MainCamera.transform.localScale = this.ArCamera.transform.localScale;
				Camera mainCamera = this.MainCamera.GetComponent<Camera>();
				Camera arCamera = this.ArCameraInner.GetComponent<Camera>();
				mainCamera.fieldOfView = arCamera.fieldOfView;
				this.MainCamera.SetActive(true);
				this.ArCameraInner.SetActive(false);
				trackableEventHandler.SetIsArEnabled(false);
				this.Focus();
			}
			else if (!this.ArCameraInner.activeSelf)
			{
				// Reached only when the main camera is active and the AR camera is not; if both
				// are active, Toggle changes nothing.
				this.MainCamera.SetActive(false);
				this.ArCameraInner.SetActive(true);
				trackableEventHandler.SetIsArEnabled(true);
				this.Focus();
			}
		}

		/// <summary>
		/// Finds the GenericController under the target that TargetManager holds as current and
		/// passes its GameObject to a new ScaleService.
		/// </summary>
		public void Focus()
		{
			Debug.Log("ToggleCameraController.Focus()");
			ScaleService scaleService = new ScaleService();
			GenericController genericController = TargetManager.Instance.CurrentTarget.GetComponentInChildren<GenericController>();
			scaleService.Focus(genericController.gameObject);
		}
	}
}
