using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// Not enough hearts to play: the message with OK, Cancel and Close. The button pressed is
	/// left in param["Lack_Of_Heart_Result"] ("OK", "Cancel" or "Close").
	/// </summary>
	public class LackOfHeartWindow : Dialogue2ButtonCloseWindow {
		public override void init( ) {
			if ( null != param && null == param[ "msg" ] ) {
				param[ "msg" ] = Languages.instance.find( "LACK_OF_HEART" );
			}

			base.init( );
		}
	}
}
