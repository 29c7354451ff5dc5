/*
 * Keeps the last collider that entered its trigger so GetGrabTargetName can report that collider's
 * name, or an empty string when nothing has entered yet.
 */
using UnityEngine;

public class GrabCollider : MonoBehaviour {

	private Collider2D mCollider2D;
	private Collider2D mTargetCollider;
	private GameCharacterController mCharacterController;

	// Use this for initialization
	void Start () {
		mCollider2D = GetComponent<Collider2D>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D other) {

		mTargetCollider = other;

		if (mCharacterController != null) {

		}
	}

	public void SetCharacterController(GameCharacterController controller) {
		mCharacterController = controller;
	}

	public string GetGrabTargetName() {

		if (mTargetCollider == null) {
			return string.Empty;
		}

		return mTargetCollider.name;
	}
}
