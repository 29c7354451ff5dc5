/*
 * Counts a round down in seconds and shows it as digit sprites. StartTimer sets the time and
 * starts it, and each Update subtracts the frame time. The ten-second event fires once on crossing
 * 10, and the time-up event fires at zero and stops the count.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimerDisplay : MonoBehaviour {

	public SpriteRenderer[] timerDigitRenderers;
	public Sprite[]         timerDigitSprites;

	[SerializeField]
	public UnityEvent       tenSecondsRemainingCallback;

	[SerializeField]
	public UnityEvent       timeUpCallback;

	private float           mTimeRemaining;
	private bool            mTimerRunning;

	// Update is called once per frame
	void Update () {
		if( !mTimerRunning ) {
			return;
		}

		float previousTime = mTimeRemaining;
		mTimeRemaining -= Time.deltaTime;

		if( previousTime > 10.0f && mTimeRemaining <= 10.0f && tenSecondsRemainingCallback != null ) {
			tenSecondsRemainingCallback.Invoke();
		}

		if( mTimeRemaining <= 0.0f ) {
			mTimeRemaining = 0.0f;
			mTimerRunning = false;

			if( timeUpCallback != null ) {
				timeUpCallback.Invoke();
			}
		}

		// Rounded up, so 9.98 seconds left shows 10 and 0.01 shows 1. Renderers past the number's
		// length are disabled.
		SetDisplayTime( Mathf.CeilToInt( mTimeRemaining ) );
	}

	public void StartTimer ( int seconds ) {
		mTimeRemaining = seconds;
		mTimerRunning = true;

		SetDisplayTime( seconds );
	}

	private void SetDisplayTime ( int seconds ) {
		string timeAsString = seconds.ToString();

		for( int i = 0; i < timerDigitRenderers.Length; i++ ) {
			timerDigitRenderers[ i ].enabled = i < timeAsString.Length;

			if( i < timeAsString.Length ) {
				// A digit character minus '0' indexes the sprites, so they must be ordered 0 to 9.
				timerDigitRenderers[ i ].sprite = timerDigitSprites[ timeAsString[ i ] - '0' ];
			}
		}
	}
}
