/*
 * Fires a configurable event for anything that enters its trigger, kills players found by name and
 * destroys objects tagged GrabbableItem. It keeps the last collider that entered so
 * GetTriggeredCollider can return it.
 */
using UnityEngine;
using UnityEngine.Events;

public class DeathCollider : MonoBehaviour {

	[SerializeField]
	public UnityEvent triggeredCallback;

	private Collider2D mCollider2D;
	private Collider2D mTriggeredCollider2D;

	// Use this for initialization
	void Start () {
		mCollider2D = GetComponent<Collider2D>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D other) {

		mTriggeredCollider2D = other;

		if (triggeredCallback != null)
			triggeredCallback.Invoke();

		if (other.name.Contains("Player")) {

			// GameObject.Find returns the first object with that name, so this reaches the
			// colliding player only while player names are unique.
			GameObject g = GameObject.Find (other.name);
			GameCharacterController c = g.GetComponent<GameCharacterController>();
			
			c.OnDeath();
		}

		if (other.gameObject.tag == "GrabbableItem") {

			GameObject g = other.gameObject;
			DestroyObject(g);
		}
	}

	public Collider2D GetTriggeredCollider() {
		return mTriggeredCollider2D;
	}
}
