/*
 * Holds a score and draws it with one sprite per decimal digit, centred on this object. The
 * displayed value counts up toward the actual score one point at a time with a click per step, and
 * drops straight to it when it is lower. Digits are hidden at start and on loading any scene but
 * "ResultsScene"; SetScoreDisplayVisible shows them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class ScoreDisplay : MonoBehaviour {

	public SpriteRenderer[] scoreDigitRenderers;
	public Sprite[]         scoreDigitSprites;

	private float           mCurrentDisplayScore;
	private float           mMaxScore = 999.0f;
	private float           mActualScore;
	private float           mLastUpdatedTime;
	private float           mCountupDelayTime = 0.25f;
	private bool            mScoreDisplayVisible;

	private SoundPlayer     mSoundPlayer;

	// Use this for initialization
	void Start () {
		SetDisplayScore( mCurrentDisplayScore );
		
		SetScoreDisplayVisible( false );
		
		mSoundPlayer = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>();
	}
	
	void OnLevelWasLoaded( int level )
	{
		string sceneName = SceneManager.GetActiveScene().name;
		
		if( sceneName != "ResultsScene" )
		{
			SetScoreDisplayVisible( false );
		}
	}
	// Update is called once per frame
	void Update () {
		if( mCurrentDisplayScore < mActualScore ) {
			//animate the final score count-up
			if( Time.time - mLastUpdatedTime > mCountupDelayTime ) {

				if( mSoundPlayer == null ) {
					mSoundPlayer = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>();
				}
				mSoundPlayer.PlayAudioClip( "sfx_point_click" );

				SetDisplayScore( mCurrentDisplayScore + 1 );

			}
		}
		else if( mCurrentDisplayScore > mActualScore ) {
			SetDisplayScore( mActualScore );
		}
	}
	
	public void ResetScore () {
		SetScore(0);
	}
	
	public void AdjustScore( float amount ) {
		mActualScore += amount;
		
		mLastUpdatedTime = Time.time;
	}

	public void SetScore ( float score ) {
		mActualScore = score;
		
		mLastUpdatedTime = Time.time;
	}
	
	public float GetScore ( ) {
		return mActualScore;
	}
	
	public void SetScoreDisplayVisible ( bool visible ) {
		mScoreDisplayVisible = visible;
		
		for( int i = 0; i < scoreDigitRenderers.Length; i++ ) {
			scoreDigitRenderers [i].enabled = mScoreDisplayVisible;
		}
	}
	
	public void SetDisplayScore( float score ) {
		int currentDigitIndex = 0;
		if ( score > mMaxScore ) {
			score = mMaxScore;
		}
		
		// turn off and reset unused digits
		int powerTen = 1;
		for ( currentDigitIndex = 0; currentDigitIndex < scoreDigitRenderers.Length; currentDigitIndex++ ) 
		{
			// Digit i is kept only when score is at least 10^i, so 42 keeps digits 0 and 1 and
			// hides digit 2. Zero would hide all of them, hence the special case below.
			if ( score < powerTen ) 
			{
				scoreDigitRenderers [currentDigitIndex].enabled = false;
			} 
			else 
			{
				scoreDigitRenderers [currentDigitIndex].enabled = mScoreDisplayVisible;
			}
			powerTen = powerTen * 10;
		}
		
		if ( score == 0 ) 
		{
			scoreDigitRenderers [0].enabled = mScoreDisplayVisible;
		}
		
		// determine sprites and positions of digits
		float length = 0.0f;
		currentDigitIndex = 0;
		
		string scoreAsString = score.ToString();
		int digit;
		
		for( currentDigitIndex = 0; currentDigitIndex < scoreAsString.Length; currentDigitIndex++ ) {
			// Each character of the text picks its sprite from scoreDigitSprites by its numeric
			// value.
			digit = Int32.Parse( scoreAsString[ currentDigitIndex ].ToString() );

			scoreDigitRenderers[ currentDigitIndex ].sprite = scoreDigitSprites[ digit ];
			length += scoreDigitRenderers[ currentDigitIndex ].sprite.bounds.size.x;
		}

		// Digits are laid out left to right from -length/2, each at its own midpoint: two digits 1
		// unit wide land at -0.5 and 0.5.
		float digitPos = -length / 2.0f;
		for( currentDigitIndex = 0; currentDigitIndex < scoreAsString.Length; currentDigitIndex++ ) {
			
			float digitLength = scoreDigitRenderers[ currentDigitIndex ].sprite.bounds.size.x;
			
			float midPoint = digitPos + (digitLength / 2.0f);
			
			scoreDigitRenderers[ currentDigitIndex ].transform.localPosition = new Vector3( midPoint, 0.0f, 0.0f );
			
			digitPos += digitLength;
		}
		
		mCurrentDisplayScore = score;
		
		mLastUpdatedTime = Time.time;
	}
}
