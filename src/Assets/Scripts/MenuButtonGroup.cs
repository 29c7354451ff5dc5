/*
 * Turns a vertical input axis into single steps through an array of MenuButtons and turns a
 * confirm axis into a click on the selected one. Both axes act once per push: a held input does
 * nothing more until it returns to rest. mPreviousSelectedButton holds the current selection, with
 * -1 meaning none.
 */
using UnityEngine;

public class MenuButtonGroup : MonoBehaviour {

	public    int          defaultButtonIndex;
	public    MenuButton[] buttons;
	
	public    string       selectionAxisName = "Menu_Vertical";
	public    string       confirmAxisName  = "Menu_Confirm";
	
	private   bool         mSelectAxisInUse;
	private   bool         mConfirmAxisInUse;
	
	private   int          mPreviousSelectedButton = -1;
	
	private SoundPlayer    mSoundPlayer;

	// Use this for initialization
	void Start () {
		// A negative default leaves nothing selected, and the first positive push then selects
		// index 0.
		if( defaultButtonIndex >= 0 ) {
			buttons[defaultButtonIndex].selected = true;
			
			mPreviousSelectedButton = defaultButtonIndex;
		}

		mSoundPlayer = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		float selectionAxis  = 0.0f;
		
		if( selectionAxisName != string.Empty ) {
			selectionAxis = Input.GetAxis( selectionAxisName );
			
			// Values within 0.1 of zero count as rest; while the axis is held the method returns
			// early, so confirm is not read.
			if( selectionAxis > 0.1 || selectionAxis < -0.1 ) {
				if( !mSelectAxisInUse ) {
					mSelectAxisInUse = true;
					
					if( selectionAxis > 0 ) {
						SetSelectedButton( mPreviousSelectedButton + 1 );
					}
					else if( selectionAxis < 0 ) {
						SetSelectedButton( mPreviousSelectedButton - 1 );
					}
				}
				return;
			}
			
			mSelectAxisInUse = false;
		}
		
		selectionAxis = Input.GetAxis( confirmAxisName );
		
		if( selectionAxis != 0 ) {
			if( !mConfirmAxisInUse ) {
				mConfirmAxisInUse = true;
				
				if(mPreviousSelectedButton >= 0 ) {
					mSoundPlayer.PlayAudioClip( "sfx_menu_confirm" );
					buttons[mPreviousSelectedButton].ButtonClickedHandler();
				}
			}
			return;
		}
		mConfirmAxisInUse = false;
	}
	
	public void SetSelectedButton ( int index ) {
		if( index == mPreviousSelectedButton ) {
			return;
		}
		
		// Out-of-range indices are dropped, so selection stops at either end instead of wrapping.
		if( index < 0 || index >= buttons.Length ) {
			return;
		}
		
		for( int i = 0; i < buttons.Length; i++ ) {
			buttons[i].selected = (i == index);
		}
		
		mSoundPlayer.PlayAudioClip( "sfx_menu_select" );
		
		mPreviousSelectedButton = index;
	}
}
