/*
 * Animates the lava layer and reacts to lava events: each frame it pulses the overlay's alpha,
 * sways it sideways and destroys splash animations that have ended. A death-collider hit or ten
 * seconds remaining spawns a splash, requests sounds from the shared SoundPlayer and forwards a
 * shake to the game camera.
 */
using UnityEngine;
using System.Collections;

public class LavaManager : MonoBehaviour {

	public GameObject    splashAnimPrefab;
	public GameObject    boulderPrefab;

	public GameObject    lavaOverlay;

	public GameObject    deathCollider;

	public GameObject    gameCamera;

	private float        mLavaOverlayOffset;

	/// <summary>
	/// One fade leg lasts this many seconds and moves alpha between the min and max below: after 1
	/// second of fading in, alpha is 0.3 + 0.5 * 0.7 = 0.65.
	/// </summary>
	private float        mLavaOverlayFadeDuration = 2.0f;
	private float        mLavaOverlayFadeMin = 0.3f;
	private float        mLavaOverlayFadeMax = 1.0f;
	private bool         mLavaOverlayFadingIn;
	private float        mLavaOverlayFadeTimestamp;

	/// <summary>
	/// Added to the overlay's x each frame and negated at a limit, so sway speed follows the frame
	/// rate; starting from 0 it takes about 500 frames to reach 0.25.
	/// </summary>
	private float        mLavaOverlayOffsetAdjustment = 0.0005f;
	private float        mLavaOverlayOffsetMin = -0.25f;
	private float        mLavaOverlayOffsetMax = 0.25f;

	private ArrayList    mSplashAnimList;

	private SoundPlayer  mSoundPlayer;

	// Use this for initialization
	void Start () {
		mSplashAnimList = new ArrayList();

		ResetOverlayFader();

		mSoundPlayer = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>();
	}
	
	// Update is called once per frame
	void Update () {
		ClearFinishedAnims();
		UpdateLavaOverlay();
	}

	void UpdateLavaOverlay () {
		// Once a leg runs past the duration, progress exceeds 1; Color.Lerp clamps it, so alpha
		// lands exactly on the end value and the checks below flip direction and restart the
		// timestamp.
		float progress = (Time.time - mLavaOverlayFadeTimestamp) / mLavaOverlayFadeDuration;
		
		Color lerp = new Color();
		
		if( mLavaOverlayFadingIn ) {
			lerp = Color.Lerp( new Color( 1.0f, 1.0f, 1.0f, mLavaOverlayFadeMin ), new Color( 1.0f, 1.0f, 1.0f, mLavaOverlayFadeMax ), progress );
		}
		else {
			lerp = Color.Lerp( new Color( 1.0f, 1.0f, 1.0f, mLavaOverlayFadeMax ), new Color( 1.0f, 1.0f, 1.0f, mLavaOverlayFadeMin ), progress );
		}
		
		mLavaOverlayOffset += mLavaOverlayOffsetAdjustment;
		if( mLavaOverlayOffset >= (mLavaOverlayOffsetMax) || mLavaOverlayOffset <= (mLavaOverlayOffsetMin) ) {
			mLavaOverlayOffsetAdjustment *= -1.0f;
		}
		
		lavaOverlay.transform.position = new Vector3( mLavaOverlayOffset, lavaOverlay.transform.position.y, 0.0f );
		lavaOverlay.GetComponent<SpriteRenderer>().color = lerp;
		
		if( mLavaOverlayFadingIn && lerp.a >= (mLavaOverlayFadeMax) ) {
			mLavaOverlayFadingIn = false;
			mLavaOverlayFadeTimestamp = Time.time;
		}
		else if( !mLavaOverlayFadingIn && lerp.a <= (mLavaOverlayFadeMin) ) {
			mLavaOverlayFadingIn = true;
			mLavaOverlayFadeTimestamp = Time.time;
		}
	}
	
	public void ResetOverlayFader() {
		mLavaOverlayOffset = 0.0f;
		mLavaOverlayFadingIn = true;
		mLavaOverlayFadeTimestamp = Time.time;
	}
	
	public void PlaySplashAnim ( Vector3 pos ) {
		GameObject splashAnim = Instantiate( splashAnimPrefab );
		LavaSplash splash = splashAnim.GetComponent<LavaSplash>();
		splash.ResetAnim();
		splash.SetPosition( pos );
		splash.PlayAnim();
		splashAnim.transform.parent = gameObject.transform;
		
		mSplashAnimList.Add( splash );

		// SoundPlayer adds a random "_1" or "_2" to this base name.
		mSoundPlayer.PlayAudioClip( "sfx_lava_splash" );
	}
	
	public void SpawnRandomBoulder () {
		GameObject boulder = Instantiate( boulderPrefab );

		float xPos = Random.Range( -8.0f, 8.0f );

		boulder.transform.position = new Vector3( xPos, 10.0f, 0.0f );
	}
	
	private void ClearFinishedAnims () {
		// Iterating a copy lets splashes be removed from the list without breaking the
		// enumeration.
		ArrayList array = new ArrayList( mSplashAnimList );
		foreach( LavaSplash splash in array ) {
			if( !splash.IsPlaying() ) {
				mSplashAnimList.Remove( splash );
				
				DestroyObject( splash.gameObject );
			}
		}
	}

	public void OnTenSecondsRemaining () {
		Debug.Log( "10 SECONDS REMAINING" );

		mSoundPlayer.PlayAudioClip( "sfx_volcano_rumble_long" );
		
		DoScreenShake( 0.075f, 10.0f );
	}

	public void OnDeathColliderTriggered () {
		Debug.Log( "Something fell in the lava" );

		Collider2D collider = deathCollider.GetComponent<DeathCollider>().GetTriggeredCollider();
		
		// Names containing "Player" add a short rumble and a 2.5-second shake, while the splash
		// plays for anything that falls in.
		if( collider.gameObject.name.Contains( "Player" )) {
			mSoundPlayer.PlayAudioClip( "sfx_volcano_rumble_short" );
			
			DoScreenShake( 0.05f, 2.5f );
		}
		
		PlaySplashAnim( collider.gameObject.transform.position );
	}

	public void DoScreenShake ( float intensity, float duration ) {
		gameCamera.GetComponent<GameCamera>().StartScreenShake( intensity, duration );
	}
}
