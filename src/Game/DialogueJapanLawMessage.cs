using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// The notice on commercial transactions shown to Japanese users from the shop. The text is
	/// in the window's art; OK or Close shuts it.
	/// </summary>
	public class DialogueJapanLawMessage : MonoWindow {
		private ButtonForNGUI _btnOK;
		private ButtonForNGUI _btnClose;

		protected override void _onAwake( ) {
			base._onAwake( );

			_btnOK = Finder.findChild< ButtonForNGUI >( transform , "btnOK" );
			_btnClose = Finder.findChild< ButtonForNGUI >( transform , "btnClose" );
		}

		public override void init( ) {
			base.init( );

			if ( null != _btnOK ) {
				_btnOK.onMouseClick = _onClickClose;
			}

			if ( null != _btnClose ) {
				_btnClose.onMouseClick = _onClickClose;
			}

			_initialized = true;
		}

		private void _onClickClose( MouseEvent2D evt ) {
			hide( );
		}
	}
}
