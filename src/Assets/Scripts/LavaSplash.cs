/*
 * Times one lava splash: PlayAnim stamps the start, and IsPlaying stays true until animDuration
 * seconds pass or ResetAnim clears it.
 */
using UnityEngine;

public class LavaSplash : MonoBehaviour {

	public float animDuration = 0.5f;

	private bool  mIsPlaying;
	private float mPlayTimestamp;

	public void ResetAnim () {
		mIsPlaying = false;
	}

	public void SetPosition ( Vector3 pos ) {
		transform.position = pos;
	}

	public void PlayAnim () {
		mIsPlaying = true;
		mPlayTimestamp = Time.time;
	}

	public bool IsPlaying () {
		return mIsPlaying && Time.time - mPlayTimestamp < animDuration;
	}
}
