// Part of the stand-in for the game's server: the daily world's entries, the quest world's rewards and
// the story stages' clear rewards.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer {
	public partial class Server {
		/// <summary>
		/// The quest world has this many stages, numbered 10001 on (QUEST_A).
		/// </summary>
		public const int QUEST_STAGES = 7;
		private const int QUEST_FIRST_STAGE = 10001;
		private const int EVERYDAY_4P_MAX = 5;
		private static readonly Goods _questReward = new Goods( State.DIAMOND , 10 );
		private static readonly Goods _questStageReward = new Goods( State.COIN , 100 );
		private static readonly Goods _worldClearReward = new Goods( State.DIAMOND , 5 );

		private void _addWorldRoutes( ) {
			// The daily world's entries: the 4-player match (played count as the match routes count
			// it), the quest world while one runs, the bingo, and the second quest world opening tomorrow.
			on( "world/everyday" , req => {
				long now = State.now( );
				long dayEnd = new DateTimeOffset( DateTime.UtcNow.Date.AddDays( 1 ) ).ToUnixTimeMilliseconds( );
				return new {
					everyDayWorlds = new object[] {
						_everyday( "MATCH_4P" , EVERYDAY_4P_MAX , state.count( "match" ) , now - 3600000L , dayEnd , new Goods( State.COIN , 300 ) ),
						_everyday( "QUEST_WORLD_A" , 0 , 0 , state.questRunning ? _questCreate( ) : 0 , state.questRunning ? _questEnd( ) : 0 , _questReward ),
						_everyday( "BINGO" , 0 , 0 , now - 3600000L , dayEnd , new Goods( State.DIAMOND , 5 ) ),
						_everyday( "QUEST_WORLD_B" , 0 , 0 , dayEnd , dayEnd + 86400000L , new Goods( State.COIN , 1000 ) ),
					},
				};
			} );
		}

		private object _everyday( string type , int maxCount , int playCount , long begin , long end , Goods prize ) {
			return new { everyDayWorldType = type , maxCount = maxCount , playCount = playCount , begin = begin , end = end , prizeList = state.prizes( new[] { prize } ) };
		}

		private static long _questCreate( ) {
			return State.now( ) - 86400000L;
		}

		private static long _questEnd( ) {
			return State.now( ) + 6 * 86400000L;
		}

		/// <summary>
		/// The quest world on now (QUEST_A), or none when the state has none running.
		/// </summary>
		private object _questWorld( ) {
			if ( !state.questRunning ) {
				return null;
			}
			int[] grades = new int[ QUEST_STAGES ];
			for ( int i = 0 ; i < grades.Length ; ++i ) {
				StageRecord r;
				grades[ i ] = state.stages.TryGetValue( QUEST_FIRST_STAGE + i , out r ) ? r.grade : 0;
			}
			return new {
				stageType = 1,
				create = state.questCreated,
				end = _questEnd( ),
				clearGrades = grades,
				questReward = state.prizes( new[] { _questReward } )[ 0 ],
				stageClearRewards = Enumerable.Range( 0 , QUEST_STAGES ).Select( i => new { stageNum = QUEST_FIRST_STAGE + i , goodsType = _questStageReward.goodsType , amount = _questStageReward.amount } ).ToArray( ),
			};
		}

		/// <summary>
		/// The story stages whose first clear pays a reward: the last stage of each world (the world's
		/// clear reward), while it is not cleared; by ascending stage number, as the world map reads them.
		/// </summary>
		private object[] _stageClearRewards( ) {
			return Enumerable.Range( 1 , State.MAX_STAGE / State.STAGES_PER_WORLD ).Select( w => w * State.STAGES_PER_WORLD )
				.Where( s => !state.stages.ContainsKey( s ) || 0 == state.stages[ s ].grade )
				.Select( s => ( object )new { stageNum = s , goodsType = _worldClearReward.goodsType , amount = _worldClearReward.amount } ).ToArray( );
		}

		/// <summary>
		/// Where the friends stand in the quest world, by stage number: the n-th friend on stage 10001 + 2n.
		/// </summary>
		private Dictionary<string , object[]> _questFriends( ) {
			Dictionary<string , object[]> locations = new Dictionary<string , object[]>( );
			for ( int i = 0 ; i < state.friends.Count && 2 * i < QUEST_STAGES ; ++i ) {
				locations[ ( QUEST_FIRST_STAGE + 2 * i ).ToString( ) ] = new[] { state.gameFriend( state.friends[ i ] ) };
			}
			return locations;
		}

		/// <summary>
		/// A first clear of a quest stage pays its clear reward; the first time all the quest's stages
		/// are cleared pays the quest's prize. Null for what was not won.
		/// </summary>
		private void _questRewards( int stageNum , bool firstClear , out object stageClearReward , out object questReward ) {
			stageClearReward = null;
			questReward = null;
			if ( !firstClear || stageNum < QUEST_FIRST_STAGE || QUEST_FIRST_STAGE + QUEST_STAGES <= stageNum ) {
				return;
			}
			state.add( _questStageReward.goodsType , _questStageReward.amount );
			stageClearReward = new { stageNum = stageNum , goodsType = _questStageReward.goodsType , amount = _questStageReward.amount };
			bool all = Enumerable.Range( QUEST_FIRST_STAGE , QUEST_STAGES ).All( s => state.stages.ContainsKey( s ) && 0 < state.stages[ s ].grade );
			if ( all && state.rewarded.Add( "quest:" + state.questCreated ) ) {
				state.add( _questReward.goodsType , _questReward.amount );
				questReward = state.prizes( new[] { _questReward } )[ 0 ];
			}
		}
	}
}
