/*
 * Pulses the alpha of a set of white-tinted sprite renderers between detailFadeMin and
 * detailFadeMax, taking detailFadeDuration seconds for each leg, and keeps the object across scene
 * loads. ResetDetailFader restarts the cycle on a rising leg from the current time.
 */
using UnityEngine;

public class BorderPlatforms : MonoBehaviour {

	public SpriteRenderer[] fadeDetailSpriteRenderer;
	public float detailFadeDuration = 5.0f;
	public float detailFadeMin = 0.3f;
	public float detailFadeMax = 1.0f;

	public bool fadingIn = false;
	public float mStartTimestamp = 0.0f;

	void Awake() {
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {
		ResetDetailFader();
	}
	
	// Update is called once per frame
	void Update () {

		// Elapsed share of the current leg; for example, 2.5 s into a 5 s leg gives 0.5, which is
		// alpha 0.65 with the defaults. Color.Lerp clamps anything past 1, so the end alpha holds
		// until the direction flips.
		float fraction = (Time.time - mStartTimestamp) / detailFadeDuration;

		Color c = new Color();
		for (int i = 0; i < fadeDetailSpriteRenderer.Length; i++) {

			if (fadingIn) {
				c = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, detailFadeMin), new Color(1.0f, 1.0f, 1.0f, detailFadeMax), fraction);
			} else {
				c = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, detailFadeMax), new Color(1.0f, 1.0f, 1.0f, detailFadeMin), fraction);
			}

			fadeDetailSpriteRenderer[i].color = c;
		}

		// Switch direction of the detail fader
		if (fadingIn && c.a >= detailFadeMax) {
			fadingIn = false;
			mStartTimestamp = Time.time;
		}
		else if (!fadingIn && c.a <= detailFadeMin) {
			fadingIn = true;
			mStartTimestamp = Time.time;
		}
	}

	public void ResetDetailFader() {
		fadingIn = true;
		mStartTimestamp = Time.time;
	}
}
