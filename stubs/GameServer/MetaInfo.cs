// Part of the stand-in for the game's server: the game's meta information (the client's MetaInfoInspector),
// which every reply carries besides the user's record: the draw weights of the summons and of the item
// spin that their draws use (ShopRoutes), and the stage after whose first clear the player is asked for a review.
using System.Collections.Generic;
using System.Linq;

namespace GameServer {
	public partial class Server {
		public const int REVIEW_STAGE = 4;

		private void _addMetaInfo( Dictionary<string , object> result ) {
			result[ "itemSpinWeights" ] = _timePrizes.Select( ( g , i ) => new { goodsType = g.goodsType , amount = g.amount , prob = _timeWeights[ i ] } ).ToArray( );
			result[ "characterSpinWeights" ] = new[] { _summonWeights( "NORMAL" , NORMAL_DRAW ) , _summonWeights( "PREMIUM" , PREMIUM_DRAW ) };
			result[ "reviewStageNum" ] = REVIEW_STAGE;
		}
	}
}
