/*
 * Shows one confirmation dialog through a static instance. ShowConfirmDialog pauses the scenario
 * and asks that instance to fade the scene out. When the fade ends, it stores the callback, shows
 * the dialog and turns it to face the viewer. Confirm sends completion, runs the stored callback
 * and hides the dialog. Cancel fades the scene back in, resumes the scenario and hides the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmDialog : MonoBehaviour {

	static ConfirmDialog	instance;
	Action confirmationCallback;

	void Start() {
	}

	/// <summary>
	/// Registers the instance and then hides it, so the object must start active for
	/// ShowConfirmDialog to find it.
	/// </summary>
	private void Awake() {
		gameObject.SetActive(false);
		instance = this;
	}

	private void Update() {
	}

	public static void ShowConfirmDialog (Action confirmationCallback) {
		
		TalnoFen.Iris.PauseScenario(true);

		instance.ShowMe(confirmationCallback);
	}

	void ShowMe(Action confirmationCallback) {
		
		if (GameObject.FindGameObjectWithTag("FadeTransition")) {
			GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(()=>{

				this.confirmationCallback = confirmationCallback;

				float headCameraRotation = GameObject.FindGameObjectWithTag("MainCamera").transform.localEulerAngles.y;
				float cameraRigRotation = GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles.y;

				// Adds the camera yaw to the rig yaw, so 30 plus 90 turns the dialog to 120
				// degrees.
				float dialogRotation = headCameraRotation + cameraRigRotation;

				gameObject.SetActive (true);
				transform.localEulerAngles = new Vector3 (0, dialogRotation, 0);
			}, 0.7f);
		}
	}

	public void Confirm() {

		TalnoFen.Iris.sendComplete (null);
		this.confirmationCallback();
		gameObject.SetActive(false);
	}

	public void Cancel() {

		if (GameObject.FindGameObjectWithTag("FadeTransition")) {
			GameObject.FindGameObjectWithTag ("FadeTransition").GetComponent<SceneFadeTransition> ().fadeIn ();
		}

		TalnoFen.Iris.PauseScenario(false);
		gameObject.SetActive(false);
	}
}
