using UnityEngine;
using System;
using Evrera;

namespace Game {
	/// <summary>
	/// Message dialog with one OK button. The message comes in param["msg"]; WindowsManager puts
	/// it under the emergency camera when there is one, so it shows above every other window.
	/// </summary>
	public class DialogueBaseWindow : MonoWindow {
		protected UILabel _txtValue;

		protected ButtonForNGUI _btnOK;

		public DialogueBaseWindow( ) : base( ) {
		}

		protected override void _onAwake( ) {
			base._onAwake( );

			_txtValue = Finder.findChild< UILabel >( transform , "txtValue" );

			_btnOK = Finder.findChild< ButtonForNGUI >( transform , "btnOK" );
			_btnOK.SetText( "txt" , Languages.instance.find( "BTN_OK" ) );
		}

		public override void init( ) {
			base.init( );

			if ( null != _btnOK ) {
				_btnOK.onMouseClick = _onClickOK;
			}

			if ( null == param ) {
				param = new WindowParam();
			}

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
	}
}
