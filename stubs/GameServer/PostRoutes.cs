// Part of the stand-in for the game's server: the post box. A post received moves its attachments
// into the user's goods; a heart request received sends a heart back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer {
	public partial class Server {
		private const long POST_DAYS_MS = 7 * 86400000L;

		private static readonly string[] _postTypes = {
			"NONE", "HEART_REQUEST", "HEART", "KEY_REQUEST", "GIFT", "HEART_REQUEST_REPLY", "HEART_REQUEST_REPLY_REWARD",
			"INVITE_REWARD", "ADMIN_SEND", "COUPON", "MESSAGE", "INVITE_MATCH",
		};

		private void _addPostRoutes( ) {
			on( "post/listbytype" , req => new { posts = _posts( _postType( req ) ) } );

			on( "post/receive" , req => {
				Post post = state.posts.FirstOrDefault( p => p.postId == req.str( "postId" ) );
				if ( null == post ) {
					throw new ApiError( ErrorCode.NO_SUCH_POST );
				}
				state.posts.Remove( post );
				if ( 1 == post.postType ) {
					state.countUp( "heartSend" );
				}
				foreach ( Goods g in post.attachments ) {
					state.add( g.goodsType , g.amount );
				}
				return state.withUser( new Dictionary<string , object> {
					{ "postRewards" , state.prizes( post.attachments ) },
					{ "posts" , _posts( post.postType ) },
				} );
			} );

			on( "post/send/heart" , req => {
				Friend f = _friend( req.str( "receiverMid" ) );
				if ( f.heartSentDay == State.today( ) ) {
					throw new ApiError( ErrorCode.EXCEED_HEART_LIMIT );
				}
				f.heartSentDay = State.today( );
				state.countUp( "heartSend" );
				return state.withUser( new Dictionary<string , object> {
					{ "gameFriends" , state.friends.Select( state.gameFriend ).ToArray( ) },
				} );
			} );

			on( "post/request/heart" , req => {
				_friend( req.str( "receiverMid" ) );
				state.countUp( "heartRequest" );
				return new { };
			} );

			on( "post/send/message" , req => {
				if ( string.IsNullOrEmpty( req.str( "content" ) ) ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				if ( null == state.anyUser( req.str( "receiverMid" ) ) ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				// A message a day is free, and one a day to the couple's partner; the others are paid.
				string free = req.str( "receiverMid" ) == state.partnerMid ? "coupleMessage" : "freeMessage";
				if ( req.flag( "free" ) && 0 == state.count( free ) ) {
					state.countUp( free );
				}
				else {
					state.spend( State.COIN , State.MESSAGE_PRICE );
				}
				state.countUp( "message" );
				return state.withUser( new Dictionary<string , object> { { "couple" , _couple( ) } } );
			} );
		}

		/// <summary>
		/// The post type by name ("GIFT") or number; -1 (all) when absent.
		/// </summary>
		private static int _postType( Req req ) {
			string s = req.str( "postType" );
			if ( string.IsNullOrEmpty( s ) ) {
				return -1;
			}
			int n = Array.IndexOf( _postTypes , s );
			if ( 0 <= n ) {
				return n;
			}
			return int.TryParse( s , out n ) ? n : -1;
		}

		private object[] _posts( int postType ) {
			long now = State.now( );
			state.posts.RemoveAll( p => now - p.sendDtm > POST_DAYS_MS );
			return state.posts.Where( p => postType < 0 || p.postType == postType ).Select( p => ( object )new {
				postId = p.postId,
				postType = p.postType,
				reason = p.reason,
				senderProfile = state.senderProfile( p.senderMid ),
				title = p.title,
				content = p.content,
				sendDtm = p.sendDtm,
				remainSec = ( POST_DAYS_MS - ( now - p.sendDtm ) ) / 1000,
				postAttachments = p.attachments.Select( g => new { attachmentType = g.goodsType , amount = g.amount } ).ToArray( ),
			} ).ToArray( );
		}

		private Friend _friend( string mid ) {
			Friend f = state.friends.FirstOrDefault( x => x.mid == mid );
			if ( null == f ) {
				throw new ApiError( ErrorCode.NO_SUCH_USER );
			}
			return f;
		}
	}
}
