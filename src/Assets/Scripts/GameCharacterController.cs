/*
 * Drives one player character. FixedUpdate reads that player's input axes, prefixed "Player_N_",
 * to move, flip, jump, attack, grab and throw, while Update ends a stun after a timer. Other
 * characters and items act on it through SetStunned, SetHeld, ApplyVelocity and OnDeath, and it
 * reports stuns and deaths to the scene's GameController for scoring. SetupPlayer must run first;
 * it leaves the character dead and input-locked at (0, 10) until OnRespawn restores gravity and
 * input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCharacterController : MonoBehaviour {

	private GameController mGameController;
	private Rigidbody2D mRigidbody2D;
	public float mInputMovement = 0.0f;
	public float mMaxMovementSpeed = 10.0f;
	public float mJumpStrength = 500.0f;
	public float mSecondaryJumpStrength = 250.0f;
	public bool mTouchingGround = false;
	public Transform mGroundCheckTransform;
	public LayerMask mGroundLayerMask;
	public float mGroundCheckRadius = 0.2f;
	/// <summary>
	/// Allows one extra jump in the air; it is cleared whenever the ground check hits.
	/// </summary>
	private bool mUsedSecondaryJump = false;
	private bool mFacingRight = true;
	/// <summary>
	/// Per-axis "already down" flags that turn held buttons into single-frame presses; the keys are
	/// full prefixed axis names.
	/// </summary>
	private Dictionary<string, bool> mAxisInUse = new Dictionary<string, bool>();
	public GameObject characterRig;
	private Animator mAnimator;
	public bool mInputLocked = false;

	// Stun
	public bool mIsStunned = false;
	public float mStunRecoveryTimer = 2.5f;
	/// <summary>
	/// Time.timeSinceLevelLoad when the stun began; Update measures recovery from it.
	/// </summary>
	public float mLastStunnedTimestamp = 0.0f;

	// Attack
	public TargetCollider targetCollider;
	public float attackDisplayTime = 0.2f;
	public float attackTimestamp = 0.0f;

	// Grab and Throw
	public LayerMask mGrabbableLayerMask;
	public float mGrabCheckRadius = 0.2f;
	public float mBaseThrowStrength = 100.0f;
	public float mMaxThrowStrength = 250.0f;
	public float mCurrentThrowStrength = 0.0f;
	public float mThrowCooldown = 0.5f;
	/// <summary>
	/// Time of the last pickup; HandleThrowObject does nothing until mThrowCooldown seconds have
	/// passed since then.
	/// </summary>
	public float mPickupTimestamp = 0.0f;
	public Transform holdTransform;
	public bool isHoldingObject = false;
	public bool isBeingHeld = false;
	public GameObject heldObject;

	private bool mIsAlive = true;
	/// <summary>
	/// -1 means unassigned: FixedUpdate stops at its first check and GetControllerPrefix returns an
	/// empty prefix.
	/// </summary>
	public int mPlayerNumber = -1;

	// SoundPlayer
	private SoundPlayer mSoundPlayer;

	// Teams
	public int team { get; set; }

	// Use this for initialization
	void Start () {
		SetupPlayer();
	}
	
	// Update is called once per frame
	void Update () {

		// While carried, stun recovery is skipped and the stun timestamp is pushed forward every
		// frame, so the stun lasts a full mStunRecoveryTimer after the character is thrown or
		// dropped.
		if (isBeingHeld) {
			mLastStunnedTimestamp = Time.timeSinceLevelLoad;
			return;
		}

		// Return the player to normal state if stun duration has elapsed
		if (mIsStunned && Time.timeSinceLevelLoad - mLastStunnedTimestamp > mStunRecoveryTimer) {
			mSoundPlayer.PlayAudioClip("sfx_stun_finished");
			SetStunned(false);
		}
	}

	public void SetupPlayer() {
		// The rigidbody doubles as an "already set up" flag. GameController calls this right after
		// Instantiate, so the later call from Start returns at once.
		if (mRigidbody2D != null)
			return;

		mGameController = GameObject.Find("GameController").GetComponent<GameController>();

		mSoundPlayer = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();

		mRigidbody2D = GetComponent<Rigidbody2D>();
		mAnimator = characterRig.GetComponent<Animator>();

		if (targetCollider != null) {
			targetCollider.SetCharacterController(this);
			targetCollider.ignoreCollider = gameObject.GetComponent<Collider2D> ();
		}

		// mPlayerNumber may already be set, as GameController does before calling this;
		// SetPlayerNumber then names the object and builds the axis dictionary.
		if (mPlayerNumber > 0) {
			SetPlayerNumber(mPlayerNumber);
		}

		SetGameObjectName();

		mRigidbody2D.velocity = new Vector2(0.0f, 0.0f);
		// The character starts dead, with no gravity, locked input and parked at (0, 10);
		// OnRespawn later restores gravity and input.
		mRigidbody2D.gravityScale = 0.0f; // start dead
		mIsAlive = false; // start dead
		SetStunned (false);
		SetInputLocked (true);
		gameObject.transform.position = new Vector3(0.0f, 10.0f, 0.0f);
		attackTimestamp = 0.0f;
	}

	private void InitVariables() {
		team = 0;
	}

	/// <summary>
	/// Only a stunned character that is not already being carried can be picked up.
	/// </summary>
	public bool CanBePickedUp() {
		if (isBeingHeld == true) {
			return false;
		}

		if (mIsStunned == true) {
			return true;
		}

		return false;
	}

	private void SetupAxisDictionary() {
		mAxisInUse.Clear ();
		mAxisInUse.Add (GetControllerPrefix () + "Jump", false);
	}

	private void SetGameObjectName () {

		if (mPlayerNumber != -1) {
			name = "Player_" + mPlayerNumber.ToString();
		}
	}

	void FixedUpdate() {

		if (mPlayerNumber == -1) {
			return;
		}

		// Counts as grounded when any collider on mGroundLayerMask lies within mGroundCheckRadius
		// of the check point.
		mTouchingGround = Physics2D.OverlapCircle(mGroundCheckTransform.position, mGroundCheckRadius, mGroundLayerMask);

		mAnimator.SetBool("TouchingGround", mTouchingGround);
		mAnimator.SetFloat ("VerticalMovement", mRigidbody2D.velocity.y);
		// The attack animation stays on for attackDisplayTime after each TriggerAttack, which is
		// 0.2 s by default.
		mAnimator.SetBool("IsAttacking", (Time.time - attackTimestamp < attackDisplayTime)); 

		// The animator is still fed while input is locked (stunned or dead) so those poses show,
		// but no movement or actions are read.
		if (mInputLocked) {
			return;
		}

		if (isHoldingObject) {
			// A carried object is snapped to the hold point on every physics step.
			heldObject.transform.position = holdTransform.position;
		}

		if (mTouchingGround) {
			mUsedSecondaryJump = false;
		}
		
		mInputMovement = Input.GetAxis(GetControllerPrefix() + "Horizontal");

		mAnimator.SetFloat("InputMovement", Mathf.Abs(mInputMovement));

		// Horizontal speed is set straight from input, so an axis value of 0.5 gives 5 units/s
		// with the default maximum; vertical speed is left to physics.
		mRigidbody2D.velocity = new Vector2(mInputMovement * mMaxMovementSpeed, mRigidbody2D.velocity.y);
		
		UpdateCharacterDirection();
		
		// Jump takes priority over attack in the same step. Grab and throw are checked separately
		// afterwards, and while an object is held, GrabThrow only drives the throw.
		if (GetToggledAxis("Jump") > 0.0f) {
			TriggerJump ();
		}
		else if (GetToggledAxis ("Attack") > 0) {
			TriggerAttack();
		}

		if (isHoldingObject) {
			HandleThrowObject();
		}
		else if (GetToggledAxis ("GrabThrow") > 0) {
			HandleGrabObject();
		}
	}

	// Jumping Logic
	private void TriggerJump() {

		// On the ground this is a full jump. In the air it uses up the single secondary jump, and
		// a further air press returns before any force is applied.
		if (!mTouchingGround) {

			// Allow secondary jump once per jump
			if (mUsedSecondaryJump) {
				return;
			}

			mUsedSecondaryJump = true;
		}

		mTouchingGround = false;
		
		// Vertical speed is zeroed so every jump starts from rest; for example, a double jump made
		// while falling at -8 still gets its whole upward force instead of first cancelling the
		// fall.
		mRigidbody2D.velocity = new Vector2(mRigidbody2D.velocity.x / 2.0f, 0.0f); // halve x velocity during jump
		
		if (!mUsedSecondaryJump) {
			mRigidbody2D.AddForce (new Vector2(0.0f, mJumpStrength));
		}
		else {
			mRigidbody2D.AddForce (new Vector2(0.0f, mSecondaryJumpStrength));
		}

		// Play sound effect
		mSoundPlayer.PlayAudioClip("sfx_jump");
	}

	// Attack Logic
	public void TriggerAttack() {

		// Only hits a Player-tagged object the target collider is touching right now. The
		// timestamp below is set even on a miss, so the swing still animates.
		if (targetCollider.IsTouchingTarget()) {

			GameObject target = targetCollider.GetTargetGameObject();
			
			if (target.tag == "Player") {

				GameCharacterController targetController = target.GetComponent<GameCharacterController>();

				targetController.SetStunned(true);

				// Knockback follows facing: (+50, 250) or (-50, 250), passed to ApplyVelocity,
				// which adds it as a force.
				if (mFacingRight) { // Attacking right
					targetController.ApplyVelocity(new Vector2(50.0f, 250.0f));
				}
				else { // Attacking left
					targetController.ApplyVelocity(new Vector2(-50.0f, 250.0f));
				}
				
				// Play sound effect
				mSoundPlayer.PlayAudioClip("sfx_attack_sound");
			}
		}

		attackTimestamp = Time.time;
	}

	/// <summary>
	/// Releases whatever the dying holder carried: the object is placed at the hold point, its
	/// velocity is zeroed and it is pushed up by a force of (0, 500); a carried player is also
	/// freed from stun.
	/// </summary>
	public void DropObjectOnDeath() {

		if (!isHoldingObject)
			return;

		isHoldingObject = false;
		heldObject.transform.position = holdTransform.position;
		
		Vector2 throwVelocity = new Vector2(0.0f, 500.0f);
		
		if (heldObject.tag == "Player") {
			
			GameCharacterController g = heldObject.GetComponent<GameCharacterController>();
			
			g.SetHeld(false);
			g.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			
			g.ApplyVelocity(throwVelocity);
			g.SetStunned(false);
			
			mSoundPlayer.PlayAudioClip("sfx_jump");
		}
		else if (heldObject.tag == "GrabbableItem") {
			
			GrabbableItem g = heldObject.GetComponent<GrabbableItem>();
			
			g.SetHeld(false);
			g.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			
			g.ApplyVelocity(throwVelocity);
		}
	}

	/// <summary>
	/// Charge-and-release throw. The first step with GrabThrow down sets strength to
	/// mBaseThrowStrength, each further held step adds 5 up to mMaxThrowStrength, and releasing the
	/// button throws. With the defaults, 100 reaches 250 after 30 held steps.
	/// </summary>
	public void HandleThrowObject() {


		if (!isHoldingObject) return;

		if ((Time.timeSinceLevelLoad - mPickupTimestamp) < mThrowCooldown) return;

		string axisName = GetControllerPrefix() + "GrabThrow";

		float axisDelta = Input.GetAxisRaw(axisName);
		if (axisDelta != 0) {
			
			if (!mAxisInUse[axisName]) {
				
				// First Press
				mAxisInUse[axisName] = true;
				mCurrentThrowStrength = mBaseThrowStrength;
				
			}
			else {
				
				// Held
				mCurrentThrowStrength += 5.0f;
				
				if (mCurrentThrowStrength > mMaxThrowStrength) {
					mCurrentThrowStrength = mMaxThrowStrength;
				}
			}
		}
		else {
			
			mAxisInUse[axisName] = false;
			
			// Press released
			if (mCurrentThrowStrength > 0.0f) {
				
				isHoldingObject = false;
				heldObject.transform.position = holdTransform.position;

				if (heldObject.tag == "Player") {
					
					GameCharacterController g = heldObject.GetComponent<GameCharacterController>();
					
					g.SetHeld(false);
					g.GetComponent<Rigidbody2D>().velocity = mRigidbody2D.velocity;
					
					// The force is (strength × facing sign, 2 × strength); at strength 150 facing
					// left that is (-150, 300), added on top of the holder's velocity copied just
					// above.
					Vector2 throwVelocity = new Vector2(mCurrentThrowStrength * (!mFacingRight ? -1 : 1), mCurrentThrowStrength * 2.0f);
					
					g.ApplyVelocity(throwVelocity);
				}
				else if (heldObject.tag == "GrabbableItem") {
					
					GrabbableItem g = heldObject.GetComponent<GrabbableItem>();
					
					g.SetHeld(false);
					g.GetComponent<Rigidbody2D>().velocity = mRigidbody2D.velocity;
					
					Vector2 throwVelocity = new Vector2(mCurrentThrowStrength * (!mFacingRight ? -1 : 1), mCurrentThrowStrength * 2.0f);
					
					g.ApplyVelocity(throwVelocity);
				}
				
				mSoundPlayer.PlayAudioClip("sfx_attacker_grunt");

				mAnimator.SetBool("IsHoldingObject", isHoldingObject);
				heldObject = null;

			}
			
			// Every release clears the charge and sets the pickup time to 0, so the cooldown no
			// longer blocks.
			mCurrentThrowStrength = 0.0f;
			mPickupTimestamp = 0.0f;
		}
	}

	/// <summary>
	/// Grabs the first collider on mGrabbableLayerMask within mGrabCheckRadius: a player only if
	/// stunned, an item always. For an item it records this object's name so the item's trigger
	/// ignores its thrower.
	/// </summary>
	public void HandleGrabObject() {

		// GrabCheck
		Collider2D targetCollider = Physics2D.OverlapCircle(transform.position, mGrabCheckRadius, mGrabbableLayerMask);
		if (targetCollider != null) {
			
			GameObject target = targetCollider.gameObject;
			
			if (target.tag == "Player") {
				
				GameCharacterController targetPlayer = target.GetComponent<GameCharacterController>();
				
				if (targetPlayer.IsStunned()) {

					targetPlayer.SetHeld(true);
					PickupObject(target);
				}
			}
			
			if (target.tag == "GrabbableItem") {
				
				GrabbableItem item = target.GetComponent<GrabbableItem>();
				item.SetHeld(true);
				item.SetHolderName(gameObject.name);

				PickupObject(target);
			}
		}
	}

	public void ApplyVelocity(Vector2 velocity) {
		mRigidbody2D.AddForce (velocity);
	}
	
	public void SetHeld(bool held) {
		
		isBeingHeld = held;
		// A carried body floats with gravity 0; release sets gravity to 1 regardless of its
		// earlier value.
		mRigidbody2D.gravityScale = (isBeingHeld ? 0 : 1);
	}

	public bool IsStunned() {
		return mIsStunned;
	}

	/// <summary>
	/// Stunning locks input, moves the character to the Grabbable layer so HandleGrabObject's layer
	/// mask can find it, and scores for the other team through GameController. Clearing the stun
	/// restores the Player layer and unlocks input.
	/// </summary>
	public void SetStunned(bool stunned) {

		mIsStunned = stunned;
		mAnimator.SetBool("IsStunned", mIsStunned);

		SetInputLocked (mIsStunned);

		if (mIsStunned) {
			mLastStunnedTimestamp = Time.timeSinceLevelLoad;

			gameObject.layer = LayerMask.NameToLayer("Grabbable");

			if (mGameController == null) {
				mGameController = GameObject.Find("GameController").GetComponent<GameController>();
			}

			mGameController.OnPlayerStunned(mPlayerNumber);

			// Play sound effect
			mSoundPlayer.PlayAudioClip("sfx_damaged_grunt");
		}
		else {
			gameObject.layer = LayerMask.NameToLayer("Player");
		}
	}

	public void SetInputLocked(bool locked) {
		mInputLocked = locked;
	}


	private void PickupObject(GameObject obj) {

		mPickupTimestamp = Time.timeSinceLevelLoad;

		isHoldingObject = true;
		heldObject = obj;
		heldObject.transform.position = holdTransform.position;

		mAnimator.SetBool("IsHoldingObject", isHoldingObject);
	}

	// Handles single frame axis press/holding
	private float GetToggledAxis (String axisName) {

		string axis = GetControllerPrefix () + axisName;

		float axisDelta = Input.GetAxisRaw (axis);

		if (axisDelta != 0.0f) {

			if (!mAxisInUse[axis]) { // First Press

				mAxisInUse[axis] = true;

				return axisDelta;
			}
			else { // Held
				return 0.0f;
			}
		}
		
		mAxisInUse[axis] = false; // Reset to ready state
		return 0.0f;
	}

	public void SetPlayerPositionFromTransform(Transform transform) {
		mRigidbody2D.position = new Vector2 (transform.position.x, transform.position.y);
	}

	/// <summary>
	/// Turns the character by mirroring localScale.x; zero input keeps the last facing, and a held
	/// object gets the same scale.
	/// </summary>
	private void UpdateCharacterDirection() {

		if (mInputMovement == 0) {
			return;
		}
		
		// Return if direction is correct
		if ((mInputMovement > 0.0f && mFacingRight) ||
				(mInputMovement < 0.0f && !mFacingRight)) {
			return;
		}
		
		mFacingRight = mInputMovement > 0.0f;
		
		Vector3 scale = transform.localScale;
		
		if (mFacingRight && scale.x < 0.0f) {
			scale.x *= -1.0f;
		}
		
		if (!mFacingRight && scale.x > 0.0f) {
			scale.x *= -1.0f;
		}
		
		transform.localScale = scale;

		if (isHoldingObject) {
			heldObject.transform.localScale = scale;
		}
	}

	private string GetControllerPrefix() {
		
		if (mPlayerNumber == -1) {
			Debug.Log("Error: GameCharacter not assigned a valid player number");
			return string.Empty;
		}
		
		// For example, player 2 reads axes such as "Player_2_Horizontal".
		return "Player_" + mPlayerNumber + "_";
	}

	/// <summary>
	/// Drops any carried object, parks the character dead at (0, 10) with input locked, and reports
	/// the death to GameController, which awards points and spawns a boulder.
	/// </summary>
	public void OnDeath() {

		DropObjectOnDeath();

		Debug.Log(name + " Died");
		mRigidbody2D.velocity = new Vector2(0.0f, 0.0f);
		mRigidbody2D.gravityScale = 0.0f;
		mIsAlive = false;
		SetStunned (false);
		SetInputLocked (true);
		gameObject.transform.position = new Vector3(0.0f, 10.0f, 0.0f);

		if (mGameController == null) {
			mGameController = GameObject.Find("GameController").GetComponent<GameController>();
		}
		mGameController.OnPlayerDied(mPlayerNumber);

		// Play sound effect
		mSoundPlayer.PlayAudioClip("sfx_death_scream");
	}

	/// <summary>
	/// Restores gravity and input after a death; the position is not changed here.
	/// </summary>
	public void OnRespawn() {

		mRigidbody2D.velocity.Set(0.0f, 0.0f);
		mRigidbody2D.gravityScale = 1.0f;
		mIsAlive = true;
		SetInputLocked (false);
		mLastStunnedTimestamp = 0.0f;

		// Play sound effect
		mSoundPlayer.PlayAudioClip("sfx_respawn");
	}

	public void SetPlayerNumber(int number) {
		mPlayerNumber = number;

		SetGameObjectName ();
		SetupAxisDictionary ();
	}


	/// <summary>
	/// True while dead, which includes the starting state that SetupPlayer leaves.
	/// </summary>
	public bool ReadyToRespawn() {
		
		if (!mIsAlive) {
			return true;
		}
		
		return false;
	}
}
