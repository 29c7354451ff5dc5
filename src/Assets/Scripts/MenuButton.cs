/*
 * Shows one menu entry's out or over sprite, kept in step each frame with the public selected
 * flag. It fires the button's UnityEvent when ButtonClickedHandler is called, which
 * MenuButtonGroup does on confirm.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuButton : MonoBehaviour {

	public    Sprite          buttonOutSprite;
	public    Sprite          buttonOverSprite;
	
	[SerializeField]
	public    UnityEvent      buttonClickedCallback;
	
	public    bool            selected;
	
	private   SpriteRenderer  mSpriteRenderer;
	private   string          mCurrentState = STATE_OUT;
	
	public const string STATE_OUT = "out";
	public const string STATE_OVER = "over";

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if( selected && mCurrentState != STATE_OVER ) {
			SetState( STATE_OVER );
		}
		else if( !selected && mCurrentState != STATE_OUT ) {
			SetState( STATE_OUT );
		}
	}
	
	/// <summary>
	/// An unknown state is stored but leaves the sprite as it was.
	/// </summary>
	public void SetState ( string state ) {
		mCurrentState = state;
		
		if(state == STATE_OUT ) {
			SetSprite( buttonOutSprite );
		}
		else if( state == STATE_OVER ) {
			SetSprite( buttonOverSprite );
		}
	}
	
	private void SetSprite ( Sprite sprite ) {
		if( mSpriteRenderer == null ) {
			mSpriteRenderer = GetComponent<SpriteRenderer>();
		}
		
		// A missing sprite leaves the current one shown, though the state is still recorded.
		if( sprite == null ) {
			return;
		}
		mSpriteRenderer.sprite = sprite;
	}

	public void ButtonClickedHandler () {
		if( buttonClickedCallback != null ) {
			buttonClickedCallback.Invoke();
		}
	}
}
