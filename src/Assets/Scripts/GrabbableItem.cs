/*
 * A throwable object whose mode follows its speed. When it is not held and moves faster than
 * minimumProjectileVelocity on either axis, it becomes a trigger on the Projectile layer;
 * otherwise it is a solid body on the Grabbable layer. As a projectile it stuns or kills the
 * players it hits, passes by its thrower and any target colliders, and stops dead on anything
 * else.
 */
using UnityEngine;

public class GrabbableItem : MonoBehaviour {

	private Rigidbody2D mRigidbody2D;
	private Collider2D mCollider2D;
	public bool isHeld = false;
	public bool killsOnImpact = false;
	public Vector2 projectileImpactVelocity;
	public string holderName = string.Empty;
	public float minimumProjectileVelocity = 0.25f;

	// SoundPlayer
	private SoundPlayer mSoundPlayer;

	// Use this for initialization
	void Start () {
		mRigidbody2D = GetComponent<Rigidbody2D>();
		mCollider2D = GetComponent<Collider2D>();
		mSoundPlayer = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
	}
	
	// Update is called once per frame
	void Update () {
	
		if (isHeld)
			return;
		
		// Each axis is tested in both directions; with the default 0.25, a velocity of (0.1, -0.3)
		// counts as a projectile through the second check.
		if (mRigidbody2D.velocity.x > minimumProjectileVelocity || mRigidbody2D.velocity.y > minimumProjectileVelocity) {
			
			gameObject.layer = LayerMask.NameToLayer("Projectile");
			mCollider2D.isTrigger = true;
		}
		else if (-mRigidbody2D.velocity.x > minimumProjectileVelocity || -mRigidbody2D.velocity.y > minimumProjectileVelocity) {
			
			gameObject.layer = LayerMask.NameToLayer("Projectile");
			mCollider2D.isTrigger = true;
		}
		else {
			
			gameObject.layer = LayerMask.NameToLayer("Grabbable");
			mCollider2D.isTrigger = false;
			// Clearing the holder once the item slows lets it strike its former thrower on a later
			// flight.
			holderName = string.Empty;
		}
	}

	public void SetHeld(bool held) {
		
		isHeld = held;
		mRigidbody2D.gravityScale = (isHeld ? 0 : 1);
	}

	public void SetHolderName(string name) {
		holderName = name;
	}

	public void ApplyVelocity(Vector2 velocity) {
		mRigidbody2D.AddForce (velocity);
	}

	void OnTriggerEnter2D(Collider2D other) {

		// Skips the thrower's own collider, matched by the name HandleGrabObject recorded.
		if (holderName == other.name) {
			return;
		}

		if (other.name.Contains("TargetCollider")) {
			return;
		}

		// Play sound effect
		mSoundPlayer.PlayAudioClip("sfx_rock_smash");

		if (other.name.Contains("Player")) {
			
			GameObject g = GameObject.Find (other.name);
			GameCharacterController c = g.GetComponent<GameCharacterController>();
			
			// A non-lethal item that meets an already stunned player does nothing to that player.
			if(!killsOnImpact && c.IsStunned()) {
				return;
			}

			// Knockback follows the item's horizontal travel; x is mirrored when the item moves
			// left or has no horizontal speed.
			if (mRigidbody2D.velocity.x > 0.0f) {
				c.ApplyVelocity(new Vector2(projectileImpactVelocity.x, projectileImpactVelocity.y));
			}
			else {
				c.ApplyVelocity(new Vector2(-projectileImpactVelocity.x, projectileImpactVelocity.y));
			}


			if (killsOnImpact) {
				c.OnDeath();
			}
			else {
				c.SetStunned(true);
			}
		}
		else {

			Debug.Log (other.name + " OnTriggerEnter2D");

			mRigidbody2D.velocity = Vector2.zero;

			gameObject.layer = LayerMask.NameToLayer("Grabbable");
			mCollider2D.isTrigger = false;
			holderName = string.Empty;
		}
	}	
}
