// Part of the stand-in for the game's server: the match and league routes. A match made here is kept
// in State.matches under its match key, which the match socket's rooms take (Server.Find(port).state).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		private const int LEAGUE_NORMAL_COIN = 500;
		private const int LEAGUE_PREMIUM_HEART = 1;
		private const int LEAGUE_NORMAL_MAX = 10;
		private const int LEAGUE_PREMIUM_MAX = 5;
		private const int LEAGUE_WIN_SCORE = 30;
		private const int LEAGUE_LOSE_SCORE = 10;
		private const int COMPETITION_COIN = 1000;
		private static readonly int[] _winSteps = { 1 , 3 , 5 , 10 };
		private static int _matchSeq;

		// MatchType numbers of the game's Api.MatchType.
		private const int INVITATION_MATCH = 1;
		private const int MATCH_MAKING = 2;
		private const int STAGE_COOPERATION = 3;
		private const int TEAM_MATCH = 4;
		private const int BINGO = 5;
		private const int TEAM_COOPERATION = 6;
		private const int INDIVIDUAL_COOPERATION = 7;
		private const int STAGE_MATCH = 8;

		// The entrance types that match/start carries: the league's coin or heart button.
		private const int ENTRANCE_COIN = 1;
		private const int ENTRANCE_HEART = 2;

		private void _addMatchRoutes( ) {
			on( "match/matchMaking" , req => {
				string league = req.str( "leagueType" );
				if ( null != league ) {
					_leagueCount( league );
				}
				state.leagueEntry = league;
				int stageNum = req.num( "stageNum" );
				return _matchReply( req , 0 >= stageNum ? MATCH_MAKING : State.matchStage( stageNum ) ? STAGE_MATCH : STAGE_COOPERATION , 2 );
			} );

			on( "match/create" , req => _matchReply( req , INVITATION_MATCH , 2 ) );
			on( "match/tutorial" , req => _matchReply( req , MATCH_MAKING , 2 ) );

			// The goods picked for a co-op stage are checked here and taken at match/start.
			on( "match/cooperationMaking" , req => {
				state.checkOwned( req.goods( "usedGoods" ) );
				return _matchReply( req , STAGE_COOPERATION , 2 );
			} );

			on( "match/team/create" , req => _matchReply( req , TEAM_MATCH , Math.Max( 2 , req.num( "numUser" , 4 ) ) ) );
			on( "match/team/making" , req => _matchReply( req , TEAM_MATCH , Math.Max( 2 , req.num( "numUser" , 4 ) ) ) );
			on( "match/cooperation/team/create" , req => _matchReply( req , TEAM_COOPERATION , Math.Max( 2 , req.num( "numUser" , 4 ) ) ) );
			on( "match/cooperation/team/making" , req => _matchReply( req , TEAM_COOPERATION , Math.Max( 2 , req.num( "numUser" , 4 ) ) ) );
			on( "match/cooperation/destroy/making" , req => _matchReply( req , INDIVIDUAL_COOPERATION , Math.Max( 2 , req.num( "numUser" , 2 ) ) ) );

			on( "match/bingo" , req => {
				state.spend( State.COIN , COMPETITION_COIN );
				return _matchReply( req , BINGO , Math.Max( 2 , req.num( "numUser" , 4 ) ) );
			} );

			on( "match/bingo/save" , req => {
				Match m = _match( req.str( "gamekey" ) ?? req.str( "matchKey" ) );
				if ( m.savedBy.Contains( state.mid ) ) {
					throw new ApiError( ErrorCode.INVALID_MATCH_ID );
				}
				m.savedBy.Add( state.mid );
				state.spendPlayed( req.goods( "usedGoods" ) );
				// The place that the match socket's room gave: the first to clear every block first.
				List<MatchPlayer> ended = null == m.ended ? null : m.ended.OrderByDescending( p => p.winner ).ThenByDescending( p => p.removedBlocks ).ToList( );
				int place = null == ended ? -1 : ended.FindIndex( p => p.mid == state.mid );
				int rank = 0 <= place ? 1 + place : 1 + state.random( 0 , m.numUser );
				Goods reward = 1 == rank ? new Goods( State.DIAMOND , 5 ) : 2 == rank ? new Goods( State.COIN , 1000 ) : new Goods( State.COIN , 300 );
				state.add( reward.goodsType , reward.amount );
				state.matchExp += 10;
				m.saved = true;
				return state.withUser( new Dictionary<string , object> {
					{ "bingoResult" , new {
						gainExp = 10,
						rank = rank,
						cleared = true,
						topRanker = state.gameFriend( 1 == rank ? null : state.friends.FirstOrDefault( ) ),
						mine = state.gameFriend( null ),
						reward = state.prizes( new[] { reward } )[ 0 ],
					} },
				} );
			} );

			on( "match/stage/init" , req => {
				Match m = _match( req.str( "matchKey" ) );
				m.stageInfos = req.inner( "stageInfos" ) ?? req.inner( "stageInfo" );
				return new { };
			} );

			on( "match/start" , req => {
				Match m = _match( req.str( "matchKey" ) );
				List<Goods> used = req.goods( "usedGoods" );
				state.checkOwned( used );
				if ( null != state.leagueEntry ) {
					_payLeague( state.leagueEntry , req.num( "entranceType" ) );
					state.leagueEntry = null;
				}
				state.spendUsed( used );
				m.started = true;
				return state.withUser( new Dictionary<string , object> {
					{ "matchStartResult" , new {
						matchKey = m.matchKey,
						matchMode = true,
						stagesInfo = m.stageInfos ?? _stageInfos( m.stageNum , m.matchType ),
						bossStageInfo = _bossStageInfo( m ),
						usedGoods = state.shape( used ),
						buffGoods = new object[ 0 ],
						timeFreezeSeconds = 0,
					} },
				} );
			} );

			on( "match/invite" , req => {
				_match( req.str( "matchKey" ) );
				if ( null == state.anyUser( req.str( "inviteeMid" ) ) ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				return new { };
			} );

			on( "match/save" , req => _matchSave( req ) );

			on( "match/rank/friends" , req => new {
				matchFriendRankings = state.friends.Select( ( f , i ) => ( object )new {
					matchRanking = new { ranking = i + 1 , score = f.leagueGrade * 100 , mine = false , gameFriend = state.gameFriend( f ) },
					win = f.activeStage / 3,
					lose = f.activeStage / 5,
					matchGrade = f.leagueGrade,
					level = f.leagueGrade,
					state = 0,
				} ).ToArray( ),
			} );

			on( "match/league" , req => new {
				normalLeagueRankings = _leagueRankings( ),
				normalLeagueMyRanking = _userMatch( null , 0 ),
				premiumLeagueRankings = _leagueRankings( ),
				premiumLeagueMyRanking = _userMatch( null , 0 ),
				normalLeagueEvent = new { active = true , begin = State.now( ) - 86400000L , end = _weekEnd( ) , eventType = 0 , remainSeconds = ( _weekEnd( ) - State.now( ) ) / 1000 },
				leagueNormalStartCoin = LEAGUE_NORMAL_COIN,
				leaguePremiumStartHeart = LEAGUE_PREMIUM_HEART,
				leagueStartCoin = LEAGUE_NORMAL_COIN,
				leagueStartHeart = LEAGUE_PREMIUM_HEART,
				todayLeagueNormalCount = state.count( "league:NORMAL" ),
				maxTodayLeagueNormalCount = LEAGUE_NORMAL_MAX,
				todayLeaguePremiumCount = state.count( "league:PREMIUM" ),
				maxTodayLeaguePremiumCount = LEAGUE_PREMIUM_MAX,
			} );

			on( "match/league/detail" , req => new {
				leagueWin = state.leagueWin,
				leagueWinRewards = _winSteps.Select( w => new {
					winCount = w,
					rewards = state.shape( new[] { _winReward( w ) } ),
					rewarded = state.rewarded.Contains( "leagueWin:" + w ),
				} ).ToArray( ),
				leagueMyWeeklyRanking = _userMatch( null , 0 ),
				leagueMyRanking = new { ranking = _myLeagueRank( ) , score = state.leagueScore , mine = true , gameFriend = state.gameFriend( null ) },
				leagueStartCoin = LEAGUE_NORMAL_COIN,
				leagueStartHeart = LEAGUE_PREMIUM_HEART,
				todayLeagueCount = state.count( "league:NORMAL" ),
				maxTodayLeagueCount = LEAGUE_NORMAL_MAX,
			} );

			on( "match/league/reward" , req => {
				int winCount = req.num( "winCount" );
				if ( !_winSteps.Contains( winCount ) || state.leagueWin < winCount || state.rewarded.Contains( "leagueWin:" + winCount ) ) {
					throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
				}
				state.rewarded.Add( "leagueWin:" + winCount );
				Goods g = _winReward( winCount );
				state.add( g.goodsType , g.amount );
				return state.withUser( new Dictionary<string , object> {
					{ "leagueWinRewarded" , new { winCount = winCount , rewarded = true , rewards = state.shape( new[] { g } ) } },
				} );
			} );

			on( "match/league/reward/view" , req => new {
				leagueWeeklyRewards = new[] {
					new { rangeMin = 1 , rangeMax = 1 , rewards = state.shape( new[] { new Goods( State.DIAMOND , 50 ) } ) },
					new { rangeMin = 2 , rangeMax = 10 , rewards = state.shape( new[] { new Goods( State.DIAMOND , 20 ) } ) },
					new { rangeMin = 11 , rangeMax = 100 , rewards = state.shape( new[] { new Goods( State.COIN , 3000 ) } ) },
				},
				leagueWinScore = LEAGUE_WIN_SCORE,
				leagueLoseScore = LEAGUE_LOSE_SCORE,
				nextLeagueRemainSec = ( _weekEnd( ) - State.now( ) ) / 1000,
			} );

			on( "match/league/ranking" , req => new {
				leagueScoreRankings = _leagueRankings( ),
				leagueScoreMyRanking = _userMatch( null , 0 ),
				normalLeagueRankings = _leagueRankings( ),
				normalLeagueMyRanking = _userMatch( null , 0 ),
				nextLeagueRemainSec = ( _weekEnd( ) - State.now( ) ) / 1000,
			} );
		}

		/// <summary>
		/// The league's count key of today's entries, which fails once today's entries are all taken.
		/// </summary>
		private string _leagueCount( string league ) {
			bool premium = "PREMIUM" == league || "1" == league;
			string key = premium ? "league:PREMIUM" : "league:NORMAL";
			if ( ( premium ? LEAGUE_PREMIUM_MAX : LEAGUE_NORMAL_MAX ) <= state.count( key ) ) {
				throw new ApiError( ErrorCode.UNAVAILABLE_MATCH );
			}
			return key;
		}

		/// <summary>
		/// A league entry pays as its entrance button says: coins for the coin button, hearts for the heart button.
		/// </summary>
		private void _payLeague( string league , int entranceType ) {
			string key = _leagueCount( league );
			if ( ENTRANCE_HEART == entranceType ) {
				state.spend( State.HEART , LEAGUE_PREMIUM_HEART );
			}
			else if ( ENTRANCE_COIN == entranceType ) {
				state.spend( State.COIN , LEAGUE_NORMAL_COIN );
			}
			state.countUp( key );
		}

		/// <summary>
		/// A new match with this user as host in slot 0 (a co-op pool's guest in slot 1): its join token and the stages it plays. A
		/// battle or competition from matchmaking, or a co-op stage with a random partner, first joins
		/// another user's match of its kind (and stage; stage 0 takes any) that has not started and has a free slot. The token's key is the match's AES key (base64 of the
		/// SHA-256 of its match key), which the match socket encrypts the players' records with.
		/// Match keys run on across all users and states, so that no room of the match socket is
		/// taken for another match.
		/// </summary>
		private object _matchReply( Req req , int matchType , int numUser ) {
			Match m = null;
			bool staged = STAGE_COOPERATION == matchType || STAGE_MATCH == matchType;
			bool random = MATCH_MAKING == matchType || BINGO == matchType || ( staged && string.IsNullOrEmpty( req.str( "joinMids" ) ) );
			if ( random ) {
				m = state.matches.Values.FirstOrDefault( w => w.matchType == matchType && !w.started && w.players.Count < w.numUser
					&& !w.players.Contains( state.mid ) && ( !staged || 0 == req.num( "stageNum" ) || w.stageNum == req.num( "stageNum" ) ) );
			}
			if ( null == m ) {
				m = new Match( );
				m.matchKey = "M" + Interlocked.Increment( ref _matchSeq ).ToString( "D6" );
				m.matchType = matchType;
				m.numUser = numUser;
				m.stageNum = 0 < req.num( "stageNum" ) ? req.num( "stageNum" ) : 1 + state.maxClearedStage % 1000;
				if ( STAGE_COOPERATION == matchType && 0 == req.num( "stageNum" ) ) {
					m.stageInfos = _poolStages( m.stageNum );
					// The client joins a pool match only as a guest: the host's slot is the NPC partner's.
					m.players.Add( null );
				}
				state.matches[ m.matchKey ] = m;
			}
			int position = m.players.Count;
			m.players.Add( state.mid );
			matchType = m.matchType;
			numUser = m.numUser;
			// A partner plays the stages that the host set (match/stage/init), faces and all.
			Newtonsoft.Json.Linq.JArray set = m.stageInfos as Newtonsoft.Json.Linq.JArray;
			object[] stageInfos = null != set && 0 < set.Count ? set.Cast<object>( ).ToArray( ) : _stageInfos( m.stageNum , matchType );
			object boss = _bossStageInfo( m );
			return state.withUser( new Dictionary<string , object> {
				{ "matchJoinToken" , new {
					matchKey = m.matchKey,
					uri = MatchUrl,
					token = state.next( "T" ),
					key = aesKey( m.matchKey ),
					position = position,
					host = 0 == position,
					itemSlots = new[] { "IT0001" , "IT0002" , "IT0003" },
					matchType = matchType,
					bossCooperation = null != boss,
					stageNum = m.stageNum,
					numUser = numUser,
				} },
				{ "stageInfo" , stageInfos[ 0 ] },
				{ "stageInfos" , stageInfos },
				{ "bossStageInfo" , boss },
				{ "matchResult" , new { match4pPlayCount = Math.Max( 0 , 5 - state.count( "match" ) ) , tutorialRewards = new object[ 0 ] } },
			} );
		}

		/// <summary>
		/// The stage of a match made from the co-op pool, whose host is the NPC partner and so sets none:
		/// its play map with the faces (convertBlocks), each face on two neighbouring tiles of a row.
		/// </summary>
		private JArray _poolStages( int stageNum ) {
			JObject map = JObject.FromObject( state.playMap( stageNum , false , true ) );
			int pairs = ( int )map[ "pairs" ];
			int k = 0;
			map[ "convertBlocks" ] = new JArray( map[ "blocks" ].Select( row => new JArray( row.Select( c => 0 < ( int )c ? 1 + k++ / 2 % pairs : 0 ) ) ) );
			return new JArray( map );
		}

		/// <summary>
		/// The boss map of a co-op match on a boss stage, which makes it a co-op boss match; null otherwise.
		/// </summary>
		private object _bossStageInfo( Match m ) {
			return STAGE_COOPERATION == m.matchType && State.bossStage( m.stageNum ) ? state.bossPlayMap( m.stageNum ) : null;
		}

		/// <summary>
		/// The AES key of a match's join token.
		/// </summary>
		public static string aesKey( string matchKey ) {
			using ( SHA256 sha = SHA256.Create( ) ) {
				return Convert.ToBase64String( sha.ComputeHash( Encoding.UTF8.GetBytes( matchKey ) ) );
			}
		}

		/// <summary>
		/// Three maps from the stage on for a battle, one for a co-op stage or a stage match.
		/// </summary>
		private object[] _stageInfos( int stageNum , int matchType ) {
			bool coop = STAGE_COOPERATION == matchType || TEAM_COOPERATION == matchType || INDIVIDUAL_COOPERATION == matchType;
			int n = coop || STAGE_MATCH == matchType ? 1 : 3;
			return Enumerable.Range( 0 , n ).Select( i => state.playMap( stageNum + i , !coop , coop ) ).ToArray( );
		}

		private Match _match( string matchKey ) {
			Match m;
			if ( null == matchKey || !state.matches.TryGetValue( matchKey , out m ) ) {
				throw new ApiError( ErrorCode.INVALID_MATCH_ID );
			}
			return m;
		}

		/// <summary>
		/// A match that the match socket ended is won as its room decided, one record (and reward)
		/// per player of the room, the best first. Otherwise the user wins when the stage was cleared or more pairs
		/// were cleared than the NPC's blocks. A win or loss moves the league record; rewards go
		/// into the goods. Each player of a match saves it once.
		/// </summary>
		private object _matchSave( Req req ) {
			string key = req.str( "matchKey" ) ?? req.str( "gamekey" );
			Match m = _match( key );
			if ( m.savedBy.Contains( state.mid ) ) {
				throw new ApiError( ErrorCode.INVALID_MATCH_ID );
			}
			m.saved = true;
			m.savedBy.Add( state.mid );
			state.spendPlayed( req.goods( "usedGoods" ) );
			// The best player first: the result windows show record 0 as the best player.
			List<MatchPlayer> ended = null == m.ended ? null : m.ended.OrderByDescending( p => p.winner ).ThenByDescending( p => p.removedBlocks ).ToList( );
			MatchPlayer me = null == ended ? null : ended.FirstOrDefault( p => p.mid == state.mid );
			int mine = req.num( "clearedBlockPairCount" ) * 2;
			int npc = req.num( "npcClearBlocks" );
			bool win = null != me ? me.winner : req.flag( "cleared" ) || npc < mine;
			bool draw = null != me ? !ended.Any( p => p.winner ) : !req.flag( "cleared" ) && npc == mine;
			if ( null == me ) {
				_league( state , win , draw );
			}
			else if ( 1 == m.savedBy.Count ) {
				// A room's result counts for each of its players at its first save, so every result
				// window shows the others' records after this match, whoever saves first.
				foreach ( MatchPlayer p in ended ) {
					State u = _userOf( p );
					if ( null != u ) {
						_league( u , p.winner , draw );
					}
				}
			}
			state.countUp( "match" );
			Goods reward = _matchReward( win );
			state.add( reward.goodsType , reward.amount );

			if ( null != me ) {
				return state.withUser( new Dictionary<string , object> {
					{ "matchResult" , new {
						userMatchRecords = ended.Select( p => ( object )new {
							userMatch = p == me ? _userMatch( null , 0 ) : _userMatch( p ),
							gainExp = _gainExp( p.winner ),
							winner = p.winner,
							draw = draw,
							remainBlocks = p.remainBlocks,
							contributionRate = 1f / ended.Count,
							rewards = state.shape( new[] { _matchReward( p.winner ) } ),
						} ).ToArray( ),
						rewards = ended.Select( p => state.shape( new[] { _matchReward( p.winner ) } )[ 0 ] ).ToArray( ),
						match4pPlayCount = Math.Max( 0 , 5 - state.count( "match" ) ),
						tutorialRewards = new object[ 0 ],
					} },
				} );
			}

			Friend rival = state.friends.FirstOrDefault( );
			object[] records = {
				new { userMatch = _userMatch( null , 0 ) , gainExp = _gainExp( win ) , winner = win , draw = draw , remainBlocks = 0 , contributionRate = 0.5f , rewards = state.shape( new[] { reward } ) },
				new { userMatch = _userMatch( rival , 1 ) , gainExp = _gainExp( !win ) , winner = !win && !draw , draw = draw , remainBlocks = 0 , contributionRate = 0.5f , rewards = new object[ 0 ] },
			};
			return state.withUser( new Dictionary<string , object> {
				{ "matchResult" , new {
					userMatchRecords = records,
					rewards = state.shape( new[] { reward , _matchReward( !win ) } ),
					match4pPlayCount = Math.Max( 0 , 5 - state.count( "match" ) ),
					tutorialRewards = new object[ 0 ],
				} },
			} );
		}

		/// <summary>
		/// A league record (STUserMatch): this user's when f is null, else a friend's (an NPC when there is none).
		/// </summary>
		private object _userMatch( Friend f , int ranking ) {
			bool me = null == f && 0 == ranking;
			int score = me ? state.leagueScore : null == f ? 0 : f.leagueGrade * 100;
			return new {
				matchRanking = new {
					ranking = me ? _myLeagueRank( ) : ranking,
					score = score,
					mine = me,
					gameFriend = me ? state.gameFriend( null ) : null == f ? null : state.gameFriend( f ),
					character = me ? state.userCharacter( state.activeCharacter ) : null == f ? null : new { character = f.character , level = 1 + f.activeStage / 10 , amount = 1 , addamount = 0 },
				},
				win = me ? state.leagueWin : null == f ? 0 : f.activeStage / 3,
				lose = me ? state.leagueLose : null == f ? 0 : f.activeStage / 5,
				exp = me ? state.matchExp : 0,
				matchGrade = me ? state.leagueGrade : null == f ? 1 : f.leagueGrade,
				level = me ? state.leagueGrade : null == f ? 1 : f.leagueGrade,
				rankPoint = score,
				npc = !me && null == f,
			};
		}

		/// <summary>
		/// The league record of another player of a match socket's room: the record that the server
		/// keeps for that user, none for an NPC.
		/// </summary>
		private object _userMatch( MatchPlayer p ) {
			State u = _userOf( p );
			return new {
				matchRanking = new {
					ranking = 0,
					score = null == u ? 0 : u.leagueScore,
					mine = false,
					gameFriend = null == u ? new { mid = p.mid , displayName = p.displayName , pictureUrl = "" , npc = p.npc } : u.gameFriend( null ),
					character = null == u ? state.userCharacter( 1 ) : u.userCharacter( u.activeCharacter ),
				},
				win = null == u ? 0 : u.leagueWin,
				lose = null == u ? 0 : u.leagueLose,
				exp = null == u ? 0 : u.matchExp,
				matchGrade = null == u ? 1 : u.leagueGrade,
				level = null == u ? 1 : u.leagueGrade,
				rankPoint = null == u ? 0 : u.leagueScore,
				npc = p.npc,
			};
		}

		/// <summary>
		/// The user that the server keeps for a player of a match socket's room; null for an NPC.
		/// </summary>
		private State _userOf( MatchPlayer p ) {
			return p.npc ? null : userOf( p.mid );
		}

		/// <summary>
		/// The user that the server keeps under the mid, or null.
		/// </summary>
		public State userOf( string mid ) {
			lock ( stateLock ) {
				return _devices.Values.Concat( new[] { _state } ).FirstOrDefault( d => d.mid == mid );
			}
		}

		/// <summary>
		/// The experience that a match gives its winner and the others.
		/// </summary>
		private static int _gainExp( bool win ) {
			return win ? 30 : 10;
		}

		/// <summary>
		/// The coins that a match gives its winner and the others.
		/// </summary>
		private static Goods _matchReward( bool win ) {
			return new Goods( State.COIN , win ? 300 : 100 );
		}

		/// <summary>
		/// A league match's win, loss or draw in the user's record.
		/// </summary>
		private static void _league( State u , bool win , bool draw ) {
			if ( win ) {
				u.leagueWin++;
				u.leagueScore += LEAGUE_WIN_SCORE;
			}
			else if ( !draw ) {
				u.leagueLose++;
				u.leagueScore = Math.Max( 0 , u.leagueScore - LEAGUE_LOSE_SCORE );
			}
			u.matchExp += _gainExp( win );
			u.leagueGrade = 1 + u.leagueScore / 300;
		}

		private object[] _leagueRankings( ) {
			List<Tuple<Friend , int>> list = state.friends.Select( f => Tuple.Create( f , f.leagueGrade * 100 ) ).ToList( );
			list.Add( Tuple.Create( ( Friend )null , state.leagueScore ) );
			list.Sort( ( a , b ) => b.Item2.CompareTo( a.Item2 ) );
			return list.Select( ( t , i ) => null == t.Item1 ? _userMatch( null , 0 ) : _userMatch( t.Item1 , i + 1 ) ).ToArray( );
		}

		private int _myLeagueRank( ) {
			return 1 + state.friends.Count( f => f.leagueGrade * 100 > state.leagueScore );
		}

		private static Goods _winReward( int winCount ) {
			return 10 <= winCount ? new Goods( State.DIAMOND , 10 ) : new Goods( State.COIN , winCount * 300 );
		}

		private static long _weekEnd( ) {
			return new DateTimeOffset( DateTime.UtcNow.Date.AddDays( 7 - ( int )DateTime.UtcNow.DayOfWeek ) ).ToUnixTimeMilliseconds( );
		}
	}
}
