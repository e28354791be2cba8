// Part of the stand-in for the game's server: friends, rankings, couples and referrals.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer {
	public partial class Server {
		private static readonly int[] _referSteps = { 1 , 3 , 5 , 10 };
		private const int DESTINY_COIN = 500;
		private const int DESTINY_DIAMOND = 10;

		private void _addSocialRoutes( ) {
			on( "social/friends/game" , req => new { gameFriends = _friends( req ) } );

			on( "social/friends/requested" , req => new { friendRequestedUsers = state.requested.Select( state.gameFriend ).ToArray( ) } );

			on( "social/friends/game/accept" , req => {
				Friend f = state.requested.FirstOrDefault( x => x.mid == req.str( "inviterMid" ) );
				if ( null == f ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				if ( !req.flag( "deny" ) && State.MAX_FRIENDS <= state.friends.Count ) {
					throw new ApiError( ErrorCode.EXCEED_FRIENDS_LIMIT );
				}
				state.requested.Remove( f );
				if ( req.flag( "deny" ) ) {
					state.users.Add( f );
					return new { friendRequestedUsers = state.requested.Select( state.gameFriend ).ToArray( ) };
				}
				state.friends.Add( f );
				return new {
					acceptedGameFriend = state.gameFriend( f ),
					friendRequestedUsers = state.requested.Select( state.gameFriend ).ToArray( ),
				};
			} );

			on( "social/friends/game/invite" , req => {
				string mid = req.str( "inviteeMid" );
				if ( mid == state.mid ) {
					throw new ApiError( ErrorCode.SELF_INVITE_NOT_ALLOWED );
				}
				Friend f = state.anyUser( mid );
				if ( null == f ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				if ( state.friends.Contains( f ) || state.invited.Contains( mid ) ) {
					throw new ApiError( ErrorCode.ALREADY_INVITED_USER );
				}
				if ( State.MAX_FRIENDS <= state.friends.Count ) {
					throw new ApiError( ErrorCode.EXCEED_FRIENDS_LIMIT );
				}
				state.invited.Add( mid );
				return _recommend( );
			} );

			on( "social/friends/recommend" , req => _recommend( ) );

			on( "social/friends/remove" , req => {
				Friend f = _friend( req.str( "friendMid" ) );
				state.friends.Remove( f );
				state.users.Add( f );
				return new { gameFriends = state.friends.Select( state.gameFriend ).ToArray( ) };
			} );

			on( "social/friends/phonebook" , req => new { gameFriends = state.friends.Select( state.gameFriend ).ToArray( ) } );

			on( "social/find" , req => {
				string code = req.str( "userCode" );
				if ( string.IsNullOrEmpty( code ) ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				if ( code == state.userCode ) {
					throw new ApiError( ErrorCode.SELF_INVITE_NOT_ALLOWED );
				}
				Friend f = state.friends.Concat( state.requested ).Concat( state.users ).FirstOrDefault( x => x.userCode == code );
				if ( null == f ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				return new { findUser = state.gameFriend( f ) };
			} );

			on( "social/like" , req => {
				Friend f = state.anyUser( req.str( "likeMid" ) ?? req.str( "inviteeMid" ) );
				if ( null == f ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				f.likes++;
				return new { gameFriendProfile = state.gameFriend( f ) };
			} );

			on( "social/profile" , req => {
				string mid = req.str( "mid" , state.mid );
				Friend f = state.anyUser( mid );
				if ( null == f && mid != state.mid ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				return new { gameFriendProfile = state.gameFriend( f ) };
			} );

			on( "social/share/rankChange" , req => {
				if ( null == state.anyUser( req.str( "pushMid" ) ) ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				return new { };
			} );

			on( "social/starRanking" , req => {
				object[] friends = _starRanking( state.friends );
				object[] global = _starRanking( state.friends.Concat( state.requested ).Concat( state.users ) );
				object mine = global.Concat( friends ).FirstOrDefault( r => ( bool )r.GetType( ).GetProperty( "mine" ).GetValue( r ) );
				long next = new DateTimeOffset( DateTime.UtcNow.Date.AddDays( 7 - ( int )DateTime.UtcNow.DayOfWeek ) ).ToUnixTimeMilliseconds( );
				return new {
					starRanking = friends,
					globalStarRanking = global,
					globalMyRanking = mine,
					nextRewardTimestamp = next,
					nextRewardRemainSec = ( next - State.now( ) ) / 1000,
				};
			} );

			on( "social/destiny/spin" , req => {
				bool premium = req.flag( "premium" );
				List<Friend> pool = state.users.Concat( state.requested ).ToList( );
				if ( 0 == pool.Count ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				if ( premium ) {
					state.spend( State.DIAMOND , DESTINY_DIAMOND );
				}
				else {
					state.spend( State.COIN , DESTINY_COIN );
				}
				Friend f = pool[ state.random( 0 , pool.Count ) ];
				return state.withUser( new Dictionary<string , object> { { "destiny" , state.gameFriend( f ) } } );
			} );

			on( "social/facebook/put" , req => {
				if ( string.IsNullOrEmpty( req.str( "facebookId" ) ) ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				List<Goods> rewards = new List<Goods>( );
				if ( null == state.facebookId ) {
					rewards.Add( new Goods( State.DIAMOND , 10 ) );
					state.add( State.DIAMOND , 10 );
				}
				state.facebookId = req.str( "facebookId" );
				return state.withUser( new Dictionary<string , object> { { "facebookLinkRewards" , state.shape( rewards ) } } );
			} );

			// The code of a user who invited this one: once, for coins, and that user counts a referral.
			on( "social/recommend/code" , req => {
				string code = req.str( "code" );
				if ( code == state.userCode ) {
					throw new ApiError( ErrorCode.SELF_INVITE_NOT_ALLOWED );
				}
				if ( null == state.friends.Concat( state.requested ).Concat( state.users ).FirstOrDefault( x => x.userCode == code ) ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				if ( !state.rewarded.Add( "recommendCode" ) ) {
					throw new ApiError( ErrorCode.ALREADY_REGISTERED_USER );
				}
				state.add( State.COIN , 500 );
				return state.withUser( );
			} );

			on( "social/refer/list" , req => _refer( null ) );

			on( "social/refer/recv" , req => {
				List<Goods> got = new List<Goods>( );
				foreach ( int step in _referSteps ) {
					if ( state.lastRecvReferCount < step && step <= state.referCount ) {
						got.Add( _referReward( step ) );
					}
				}
				if ( 0 == got.Count ) {
					throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
				}
				foreach ( Goods g in got ) {
					state.add( g.goodsType , g.amount );
				}
				state.lastRecvReferCount = state.referCount;
				return _refer( got );
			} );

			on( "social/couple/requested" , req => new {
				ringRequests = state.ringRequests.Select( r => new { mid = r[ 0 ] , goodsType = r[ 1 ] , gameFriend = state.gameFriend( state.anyUser( r[ 0 ] ) ) } ).ToArray( ),
			} );

			on( "social/couple/request" , req => {
				Friend f = _friend( req.str( "partnerMid" ) );
				string ring = req.str( "goodsTypeId" );
				state.spend( ring , 1 );
				state.countUp( "coupleRequest" );
				return state.withUser( );
			} );

			on( "social/couple/accept" , req => {
				string[] request = state.ringRequests.FirstOrDefault( r => r[ 0 ] == req.str( "requesterMid" ) );
				if ( null == request ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				state.ringRequests.Remove( request );
				if ( !req.flag( "deny" ) ) {
					state.partnerMid = request[ 0 ];
					state.rewarded.Add( "ring:" + request[ 1 ] );
				}
				return state.withUser( new Dictionary<string , object> { { "couple" , _couple( ) } } );
			} );
		}

		private object[] _friends( Req req ) {
			int start = Math.Max( 0 , req.num( "start" ) );
			int count = req.has( "count" ) ? req.num( "count" ) : state.friends.Count;
			return state.friends.Skip( start ).Take( count ).Select( state.gameFriend ).ToArray( );
		}

		private object _recommend( ) {
			List<Friend> pool = state.users.Where( f => !state.invited.Contains( f.mid ) ).ToList( );
			// The most liked user comes as popular, the others as recommended friends: each user once, with the destiny spins' prices.
			List<Friend> popular = pool.OrderByDescending( f => f.likes ).Take( 1 ).ToList( );
			return new {
				recommendFriends = pool.Except( popular ).Select( state.gameFriend ).ToArray( ),
				recommendPopular = popular.Select( state.gameFriend ).ToArray( ),
				destinyNormalGoods = new { productId = "DESTINY" , goodsType = "DESTINY" , amount = 1 , purchaseMethod = State.BY_COIN , price = DESTINY_COIN , currency = "COIN" },
				destinyPremiumGoods = new { productId = "DESTINY_PREMIUM" , goodsType = "DESTINY_PREMIUM" , amount = 1 , purchaseMethod = State.BY_DIAMOND , price = DESTINY_DIAMOND , currency = "DIAMOND" },
			};
		}

		/// <summary>
		/// The users and this one by stars, most first.
		/// </summary>
		private object[] _starRanking( IEnumerable<Friend> others ) {
			List<Tuple<Friend , int>> list = others.Select( f => Tuple.Create( f , f.activeStage * 2 ) ).ToList( );
			list.Add( Tuple.Create( ( Friend )null , state.star ) );
			list.Sort( ( a , b ) => b.Item2.CompareTo( a.Item2 ) );
			return list.Select( ( t , i ) => state.ranking( i + 1 , t.Item1 , t.Item2 , 0 ) ).ToArray( );
		}

		private static Goods _referReward( int step ) {
			return 10 <= step ? new Goods( State.DIAMOND , 30 ) : new Goods( State.COIN , step * 500 );
		}

		private object _refer( List<Goods> rewarded ) {
			return state.withUser( new Dictionary<string , object> {
				{ "referCount" , state.referCount },
				{ "lastRecvReferCount" , state.lastRecvReferCount },
				{ "referRewards" , _referSteps.Select( s => new { count = s , reward = new { goodsType = _referReward( s ).goodsType , amount = _referReward( s ).amount } } ).ToArray( ) },
				{ "referRewarded" , state.shape( rewarded ?? new List<Goods>( ) ) },
			} );
		}

		private object _couple( ) {
			if ( null == state.partnerMid ) {
				return null;
			}
			return new {
				partnerMid = state.partnerMid,
				partnerPic = "",
				goodsType = state.rewarded.Where( r => r.StartsWith( "ring:" ) ).Select( r => r.Substring( 5 ) ).LastOrDefault( ),
				beginAt = State.now( ),
				endAt = State.now( ) + 30 * 86400000L,
				breakup = false,
				postCount = state.total( "message" ),
				coopCount = 0,
			};
		}
	}
}
