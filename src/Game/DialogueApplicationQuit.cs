using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// Asks before leaving the game from the back key; OK quits the application.
	/// </summary>
	public class DialogueApplicationQuit : Dialogue2ButtonWindow {
		protected override void _onClickOK( MouseEvent2D evt ) {
			base._onClickOK( evt );

			Application.Quit( );
		}
	}
}
