using UnityEngine;
using System;
using Evrera;

namespace Game {
	/// <summary>
	/// Question dialog with OK and Cancel. The message comes in param["msg"] and the answer goes
	/// back in param["ok"], which the caller reads when the dialog closes.
	/// </summary>
	public class Dialogue2ButtonWindow : MonoWindow {
		protected UILabel _txtValue;

		protected ButtonForNGUI _btnOK;
		protected ButtonForNGUI _btnCancel;

		public Dialogue2ButtonWindow( ) : base( ) {
		}

		protected override void _onAwake( ) {
			base._onAwake( );

			_txtValue = Finder.findChild< UILabel >( transform , "txtValue" );

			_btnOK = Finder.findChild< ButtonForNGUI >( transform , "btnOK" );
			_btnOK.SetText( "txt" , Languages.instance.find( "BTN_OK" ) );

			_btnCancel = Finder.findChild< ButtonForNGUI >( transform , "btnCancel" );
		}

		public override void init( ) {
			base.init( );

			if ( null != _btnOK ) {
				_btnOK.onMouseClick = _onClickOK;
			}

			if ( null != _btnCancel ) {
				_btnCancel.onMouseClick = _onClickCancel;
			}

			if ( null == param ) {
				param = new WindowParam();
			}

			// Closing by the cancel key answers no.
			param[ "ok" ] = false;

			if ( null != _txtValue ) {
				if ( null != param[ "msg" ] ) {
					_txtValue.text = param[ "msg" ].ToString();
				}

				if ( null != param[ "useTextColor" ] && Convert.ToBoolean( param[ "useTextColor" ] ) ) {
					_txtValue.color = new Color( 1 , 1 , 1 , 1 );
				}
			}

			_initialized = true;
		}

		protected virtual void _onClickOK( MouseEvent2D evt ) {
			param[ "ok" ] = true;

			hide( );
		}

		protected virtual void _onClickCancel( MouseEvent2D evt ) {
			param[ "ok" ] = false;

			hide( );
		}
	}
}
