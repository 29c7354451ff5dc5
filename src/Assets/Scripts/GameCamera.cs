/*
 * Each frame, eases the camera toward a followed transform with SmoothDamp, and on request jitters
 * it sideways for a while. StartScreenShake repeats DoCameraShake every 0.01 s and schedules
 * StopShaking, which cancels the repeat and puts the camera back at the position recorded in
 * Start.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

	public Transform testTarget;

	private bool mHasTarget = false;
	private Transform mTarget;
	private Camera mCamera;
	public float cameraDampeningTime = 0.15f; // Time to use for SmoothDamp
	private Vector3 mVelocity = Vector3.zero; // SmoothDamp helper variable

	private float mScreenShakeIntensity = 0.05f;
	private Vector3 mBaseCameraPosition;

	// Use this for initialization
	void Start () {
		mCamera = GetComponent<Camera>();
		mBaseCameraPosition = mCamera.transform.position;

		if (testTarget != null) {
			SetTarget(testTarget);
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (mHasTarget) {

			Vector3 vp = mCamera.WorldToViewportPoint (mTarget.position);
			// World-space offset from the viewport centre, taken at the target's depth, to the
			// target; adding it to the camera position would centre the target.
			Vector3 delta = mTarget.position - mCamera.ViewportToWorldPoint (new Vector3 (0.5f, 0.5f, vp.z));
			Vector3 destination = transform.position + delta;
			transform.position = Vector3.SmoothDamp (transform.position, destination, ref mVelocity, cameraDampeningTime);
		}
	}

	public void SetTarget(Transform target) {
		if (target == null) {
			return;
		}

		mTarget = target;
		mHasTarget = true;
	}
	
	public void ClearTarget() {
		mTarget = null;
		mHasTarget = false;
	}

	public void StartScreenShake(float intensity, float duration) {
		Debug.Log("Start Screen Shake - " + Time.timeSinceLevelLoad);

		mScreenShakeIntensity = intensity;
		InvokeRepeating("DoCameraShake", 0, 0.01f);
		Invoke("StopShaking", duration);
	}

	void DoCameraShake() {
		if (mScreenShakeIntensity > 0) {
			// Uniform offset in the range -intensity to +intensity; an intensity of 0.05 gives
			// anything from -0.05 to 0.05. It is applied to x around the Start position, not
			// around the current position.
			float offset = Random.value * mScreenShakeIntensity * 2 - mScreenShakeIntensity;
			Vector3 newPos = mCamera.transform.position;
			newPos.x = mBaseCameraPosition.x + offset;
			mCamera.transform.position = newPos;
		}
	}

	void StopShaking() {
		Debug.Log("Stop Screen Shake - " + Time.timeSinceLevelLoad);

		CancelInvoke("DoCameraShake");
		mCamera.transform.position = mBaseCameraPosition;
	}
}
