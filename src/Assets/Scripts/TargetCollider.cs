/*
 * Remembers the last collider to enter this trigger, skipping ignoreCollider and anything on the
 * "Ground" layer, so callers can check for a target and get its object or name.
 */
using UnityEngine;

public class TargetCollider : MonoBehaviour {

	public Collider2D mCollider2D;
	public Collider2D mTargetCollider;
	
	private GameCharacterController mCharacterController;
	
	public Collider2D     ignoreCollider;


	// Use this for initialization
	void Start () {
		mCollider2D = GetComponent<Collider2D>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter2D( Collider2D other ) {
		if( other == ignoreCollider ) {
			return;
		}
		
		if( other.gameObject.layer == LayerMask.NameToLayer( "Ground" )) {
			return;
		}
		
		// The target stays set after it leaves: IsTouchingTarget checks live contact, while
		// HasTarget only checks that a target was seen.
		mTargetCollider = other;
	}
	
	public void SetCharacterController( GameCharacterController controller ) {
		mCharacterController = controller;
	}
	
	public bool HasTarget () {
		return mTargetCollider != null;
	}
	
	public GameObject GetTargetGameObject() {
		if( !HasTarget() ) {
			return null;
		}
		
		return mTargetCollider.gameObject;
	}
	
	public bool IsTouchingTarget () {
		if( mTargetCollider == null ) {
			return false;
		}
		
		return mCollider2D.IsTouching( mTargetCollider );
	}
	
	public string GetTargetName () {
		if( mTargetCollider == null ) {
			// Returns an empty string, not null, when no target is held.
			return string.Empty;
		}
		
		return mTargetCollider.name;
	}
}
