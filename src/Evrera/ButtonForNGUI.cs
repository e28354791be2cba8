/*
 * A button component that receives NGUI's OnPress(bool) message. A press swaps to the down sprite,
 * plays a sound, optionally shrinks the button and raises MOUSE_DOWN. A release restores the
 * sprite and scale and raises MOUSE_UP; if the pointer moved less than 30 pixels it also becomes a
 * throttled click. Every input is gated by the instance and static enable flags, TouchConfig, mini
 * loading, and whether the button belongs to the current window. Setup runs once from whichever
 * lifecycle hook comes first, capturing the up sprite and original scale that later restores rely
 * on.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Evrera {
	/// <summary>
	/// Button for ngui.
	/// use for ngui product.
	/// </summary>
	public class ButtonForNGUI : MonoObject {
		public delegate void __onMouseEvent( MouseEvent2D evt );

		public string	soundCode			= "se_6";
		/// <summary>
		/// Minimum number of seconds between two accepted clicks, checked by _isValidTime.
		/// </summary>
		public float	clickInterval		= 0.5f;

		public BUTTON_EFFECT effect;

		public __onMouseEvent	onMouseEvent;

		public __onMouseEvent	onMouseClick;
		public __onMouseEvent	onPress;

		UnityEngine.Vector3 _originScale;

		string      _strSrpiteNameMouseUp;
		string      _strSrpiteNameMouseDown;
		string      _strSrpiteNameDisable;

		UILabel		_txtMe;
		Color		_txtEffectDisableColor;
		Color		_txtEffectOriginColor;

		Vector3		_coordsPressed;

		bool		_enable						= true;
		/// <summary>
		/// Shared by all buttons: when false, enable reads false on every instance, while each
		/// instance keeps its own _enable.
		/// </summary>
		private static bool _globalEnable				= true;

		/// <summary>
		/// Negative until the first accepted click, which _isValidTime treats as always valid.
		/// </summary>
		private float _clickedTime = -1;

		protected int _index;
		private bool _initialized;

		private UISprite _sprite;

		UISprite _spActive;
		UISprite _spDeActive;

		bool _value;

		public static bool globalEnable { set { _globalEnable = value; } }

		public virtual int index {
			get {
				return _index;
			}
			set {
				_index = value;
			}
		}

		public bool isRegardlessMonoContainer {
			get;
			set;
		}

		public bool value {
			get
			{
				return _value;
			}

			set
			{
				// Setting value shows Sprite_Active when true and Sprite_DeActive when false. Both
				// children must exist, otherwise nothing changes.
				_value = value;

				_toggle();
			}
		}

		void _toggle( )
		{
			if ( null != _spActive && null != _spDeActive )
			{
				_spActive.gameObject.SetActive( _value );
				_spDeActive.gameObject.SetActive( !_value );
			}
		}

		protected override void _onStart( ) {
			_init( );
		}

		protected override void _onAwake( ) {
			_init( );
		}

		/// <summary>
		/// Runs once, from whichever of _onAwake or _onStart comes first. Because _onAwake is
		/// overridden, the base awake logic is invoked from here instead.
		/// </summary>
		private void _init( ) {
			if ( _initialized ) {
				return;
			}

			base._onAwake( );

			// Objects whose name contains "close" in any letter case get a null sound code.
			if (base.name.ToLower().Contains("close"))
				soundCode = null;

			// The button's own UISprite is preferred, else a child named "sprite". Its current
			// sprite name becomes the mouse-up sprite restored on release and when re-enabled.
			_sprite = base.GetComponent<UISprite>( );
			if ( null == _sprite ) {
				_sprite = Finder.findChild<UISprite>( base.transform , "sprite" );
			}

			if ( null != _sprite ) {
				_strSrpiteNameMouseUp = _sprite.spriteName;
			}

			// Captured so the press tween and the enable setter can return to this scale.
			_originScale = transform.localScale;

			_spActive = Finder.findChild< UISprite >( transform , "Sprite_Active" );
			_spDeActive = Finder.findChild< UISprite >( transform , "Sprite_DeActive" );

			// Applies a value that was set before initialization.
			if ( null != _spActive && null != _spDeActive )
			{
				_spActive.gameObject.SetActive( _value );
				_spDeActive.gameObject.SetActive( !_value );
			}

			isRegardlessMonoContainer = false;
			_initialized = true;
		}

		protected override void _onDestroy( ) {
			// Only onMouseEvent is cleared; onMouseClick and onPress keep their handlers.
			base._onDestroy( );
			onMouseEvent = null;
		}

		///////////////////////// property
		public string spriteNameMouseUp { get { return _strSrpiteNameMouseUp; } set { _strSrpiteNameMouseUp = value; } }
		public string spriteNameMouseDown { set { _strSrpiteNameMouseDown = value; } }
		public string spriteNameDisable { set { _strSrpiteNameDisable = value; } }

		private bool _isValidTime( ) {
			// Example: with clickInterval 0.5 and a click accepted at 10.0, a click at 10.3 is
			// dropped and one at 10.6 passes; the comparison is strict.
			if ( 0 > _clickedTime || Time.time - _clickedTime > clickInterval ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// enabled state of the button, always false while buttons are globally disabled.
		/// setting it swaps the sprite and the label effect color and shows or hides the 'ani' child.
		/// </summary>
		public virtual bool enable {
			get {
				if ( false == _globalEnable ) { return false; }
				return _enable;
			}
			set {
				_enable = value;
				if ( null != _sprite ) {
					if ( _enable == false ) {
						// With no disable sprite name set, the current sprite stays. The label
						// effect colour changes only once SetText or setTxtEffectDisableColor has
						// set _txtMe.
						if (!string.IsNullOrEmpty(_strSrpiteNameDisable))
						{
							_sprite.spriteName = _strSrpiteNameDisable;
						}
						
						if ( _txtMe != null ) {
							_txtMe.effectColor = _txtEffectDisableColor;
						}
					}
					else {
						_sprite.spriteName = _strSrpiteNameMouseUp;
						
						if ( _txtMe != null ) {
							_txtMe.effectColor = _txtEffectOriginColor;
						}
					}

					// After the sprite is resized to its pixel size, localScale is reset to the
					// scale captured in _init.
					_sprite.MakePixelPerfect( );
					transform.localScale = _originScale;
				}

				if( Finder.findChild( transform , "ani" ) != null )
				{
					Finder.findChild( transform , "ani" ).gameObject.SetActive( value );
				}
			}
		}

		private void _onClick( ) {
			// A click passes only when the button is enabled, touch is on, the interval has
			// elapsed and no mini loading runs. The timestamp is recorded only for clicks that
			// pass.
			if ( false == enable || false == TouchConfig.enable ) {
				return;
			}
			if ( !_isValidTime( ) ) {
				return;
			}

			if ( Game.PreLoader.instance.isMiniLoading( ) ) {
				return;
			}

			_clickedTime = Time.time;

			// onMouseClick fires before onMouseEvent, each with a fresh MOUSE_CLICK event.
			if ( null != onMouseClick ) {
				MouseEvent2D evt = new MouseEvent2D( );
				evt.type = TouchState.MOUSE_CLICK;
				evt.target = this;
				onMouseClick( evt );
			}

			if ( null != onMouseEvent ) {
				MouseEvent2D evt = new MouseEvent2D( );
				evt.type = TouchState.MOUSE_CLICK;
				evt.target = this;
				onMouseEvent( evt );
			}
		}

		/*
		 * @brief		monoobject need to mother instance for ngui input.
		 */
		public void OnPress( bool isPress ) {
			if ( false == enable ) {
				return;
			}

			if ( !TouchConfig.enable ) {
				return;
			}

			if ( Game.PreLoader.instance.isMiniLoading( ) ) {
				return;
			}

			// Unless isRegardlessMonoContainer is set, input is ignored when a current window
			// exists and neither the button's mother nor that mother's mother is that window. A
			// button in a panel inside the top window passes; one in a window underneath does not.
			if ( false == isRegardlessMonoContainer && null != WindowsManager.instance.current() && mother != WindowsManager.instance.current() ) {
				if ( null == mother || mother.mother != WindowsManager.instance.current() ) {
					return;
				}
			}

			// A zero captured scale would make both tweens leave the button at zero size, so it
			// falls back to one.
			if ( _originScale == Vector3.zero ) {
				_originScale = Vector3.one;
			}

			if ( isPress ) {
				// The press position is kept so the release can tell whether the pointer moved too
				// far to count as a click.
				_coordsPressed = Input.mousePosition;

				if ( null != _sprite && false == string.IsNullOrEmpty( _strSrpiteNameMouseDown ) ) {
					_sprite.spriteName = _strSrpiteNameMouseDown;
					_sprite.MakePixelPerfect( );
				}

				SoundManager.instance.play( soundCode );

				// SCALE buttons shrink to 90% of the original scale over 0.2 s and grow back on
				// release.
				if ( effect == BUTTON_EFFECT.SCALE ) {
					transform.DOScale( _originScale * 0.9f , 0.2f ).SetEase( Ease.OutBack );
				}

				if ( null != onPress ) {
					MouseEvent2D evt = new MouseEvent2D( );
					evt.type = TouchState.MOUSE_DOWN;
					evt.target = this;
					onPress( evt );
				}

				if ( null != onMouseEvent ) {
					MouseEvent2D evt = new MouseEvent2D( );
					evt.type = TouchState.MOUSE_DOWN;
					evt.target = this;
					onMouseEvent( evt );
				}
			}
			else {
				// The up sprite is restored only when a down sprite name exists, matching the swap
				// made on press.
				if ( null != _sprite && false == string.IsNullOrEmpty( _strSrpiteNameMouseDown ) ) {
					_sprite.spriteName = _strSrpiteNameMouseUp;
					_sprite.MakePixelPerfect( );
				}

				if ( effect == BUTTON_EFFECT.SCALE ) {
					transform.DOScale( _originScale , 0.2f ).SetEase( Ease.OutBack );
				}

				if ( null != onPress ) {
					MouseEvent2D evt = new MouseEvent2D( );
					evt.type = TouchState.MOUSE_UP;
					evt.target = this;
					onPress( evt );
				}

				if ( null != onMouseEvent ) {
					MouseEvent2D evt = new MouseEvent2D( );
					evt.type = TouchState.MOUSE_UP;
					evt.target = this;
					onMouseEvent( evt );
				}

				// Only x and y count: a release within 30 pixels of the press point becomes a
				// click. A 20,20 move (about 28.3) counts; a 30,0 move does not.
				Vector3 vecTmp = Input.mousePosition - _coordsPressed;
				double fDistance = System.Math.Sqrt( vecTmp.x * vecTmp.x + vecTmp.y * vecTmp.y );

				if ( fDistance < 30 ) {
					_onClick( );
				}
			}
		}

		/// <summary>
		/// Sets the text.
		/// if get null return, what is the problem state.
		/// meanning supporting windows is not supplied everytime after calling window display.
		/// display window to used by a button not display the window.... such a like that.
		/// </summary>
		/// <param name="childName">Child name.</param>
		/// <param name="strText">String text.</param>
		public void SetText( string childName , string strText ) {
			UILabel t = transform.Find( childName ).GetComponent< UILabel >();
			if ( t == null ) {
				MonoConsole.error( "not found uilabel" );
				return;
			}

			// The label becomes _txtMe, so the enable setter later recolours its effect.
			_txtMe = t;

			if ( _txtMe != null ) {
				_txtMe.text = strText;
			}
		}

		public void SetTextStyleEffect( string childName , Color colorEff ) {
			UILabel t = transform.Find( childName ).GetComponent< UILabel >();
			if ( t == null ) {
				MonoConsole.error( "not found uilabel" );
				return;
			}

			// Disabled buttons are refused. Only labels with an effect style take the colour, and
			// the stored enable and disable colours stay untouched.
			if ( enable == false ) {
				MonoConsole.error( "must be enable eqal true called" );
				return;
			}

			if ( t.effectStyle != UILabel.Effect.None ) {
				t.effectColor = colorEff;
			}
		}

		public void setTxtEffectDisableColor( string childName , Color effectDisableColor ) {
			UILabel t = transform.Find( childName ).GetComponent< UILabel >();
			if ( t == null ) {
				MonoConsole.error( "not found uilabel" );
				return;
			}

			// Must run while enabled, so the label's current effect colour is recorded as the
			// colour that enabling restores.
			if ( enable == false ) {
				MonoConsole.error( "must be enable eqal true called" );
				return;
			}

			_txtMe = t;
			_txtEffectOriginColor = _txtMe.effectColor;
			_txtEffectDisableColor = effectDisableColor;
		}
	}
}
