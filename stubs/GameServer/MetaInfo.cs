// Part of the stand-in for the game's server: the game's meta information (the client's MetaInfoInspector),
// which every reply carries besides the user's record: the draw weights of the summons and of the item
// spin, and the stage after whose first clear the player is asked for a review.
using System.Collections.Generic;
using System.Linq;

namespace GameServer {
	public partial class Server {
		/// <summary>
		/// The chance of each prize of the item spin (_timePrizes, in its order), in percent.
		/// </summary>
		public static readonly double[] ITEM_SPIN_WEIGHTS = { 30 , 10 , 15 , 15 , 15 , 10 , 5 };

		public const int REVIEW_STAGE = 4;

		private void _addMetaInfo( Dictionary<string , object> result ) {
			result[ "itemSpinWeights" ] = _timePrizes.Select( ( g , i ) => new { goodsType = g.goodsType , amount = g.amount , prob = ITEM_SPIN_WEIGHTS[ i ] } ).ToArray( );
			// The summons draw their characters evenly (character/spin).
			result[ "characterSpinWeights" ] = new[] {
				new { characterSummonType = "NORMAL" , weightMap = Enumerable.Range( 1 , 12 ).ToDictionary( c => c.ToString( ) , c => 1f ) },
				new { characterSummonType = "PREMIUM" , weightMap = Enumerable.Range( 7 , 24 ).ToDictionary( c => c.ToString( ) , c => 1f ) },
			};
			result[ "reviewStageNum" ] = REVIEW_STAGE;
		}
	}
}
