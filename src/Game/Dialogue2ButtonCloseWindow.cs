/*
 * A MonoWindow dialogue with OK, Cancel and Close buttons. Awake finds the message label and
 * buttons, and init wires each button and fills the message from param. Each button writes its
 * choice into param under "Lack_Of_Heart_Result" before hiding the window.
 */
using UnityEngine;
using System;
using Evrera;

namespace Game {
	/// <summary>
	/// Dialogue2 button close window.
	/// finally  will be used containered script.
	/// </summary>
	public class Dialogue2ButtonCloseWindow : MonoWindow {
		private UILabel _txtValue;

		protected ButtonForNGUI _btnOK;
		protected ButtonForNGUI _btnCancel;
		protected ButtonForNGUI _btnClose;
		
		public Dialogue2ButtonCloseWindow( ) : base( ) {
		}

		protected override void _onAwake( ) {
			base._onAwake( );

			_txtValue = Finder.findChild< UILabel >( transform , "txtValue" );

			_btnOK = Finder.findChild< ButtonForNGUI >( transform , "btnOK" );
			// Only the OK button's label is localized here, from the BTN_OK entry.
			_btnOK.SetText( "txt" , Languages.instance.find( "BTN_OK" ) );

			_btnCancel = Finder.findChild< ButtonForNGUI >( transform , "btnCancel" );
			_btnClose = Finder.findChild< ButtonForNGUI >( transform , "btnClose" );
		}

		public override void init( ) {
			base.init( );

			if ( null != _btnOK ) {
				_btnOK.onMouseClick = _onClickOK;
			}

			if ( null != _btnCancel ) {
				_btnCancel.onMouseClick = _onClickCancel;
			}

			if ( null != _btnClose ) {
				_btnClose.onMouseClick = _onClickClose;
			}

			if ( null != _txtValue && null != param ) {
				if ( null != param[ "msg" ] ) {
					_txtValue.text = param[ "msg" ].ToString();
				}

				// A useTextColor entry that converts to true forces white text.
				if ( null != param[ "useTextColor" ] && Convert.ToBoolean( param[ "useTextColor" ] ) ) {
					_txtValue.color = new Color( 1 , 1 , 1 , 1 );
				}
			}

			// The empty param is created after the message is read, so the click handlers always
			// have a param to write their result into.
			if ( null == param ) { // exception error, prevent using null containered instance, what is setted into param field.
				param = new WindowParam();
			}

			_initialized = true;
		}

		private void _onClickOK( MouseEvent2D evt ) {
			// The result is "OK", "Cancel" or "Close", written before hide runs.
			param[ "Lack_Of_Heart_Result" ] = "OK";

			hide( );
		}

		private void _onClickCancel( MouseEvent2D evt ) {
			param[ "Lack_Of_Heart_Result" ] = "Cancel";
			
			hide( );
		}

		private void _onClickClose( MouseEvent2D evt ) {
			param[ "Lack_Of_Heart_Result" ] = "Close";

			hide( );
		}
	}

}
