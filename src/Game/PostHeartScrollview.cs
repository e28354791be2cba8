/*
 * Loads the player's heart-type posts from the server into a scrolling list, one row per post,
 * with the post closest to expiring first. _onAwake sets spacing and the row type, wires the
 * shared row callback and sends the list request. The response stamps each post with the local
 * arrival time, hands the array to the base view and displays from index 0. Each row counts its
 * post down once a minute. A row asks the parent, through callFromGridItem, to drop it when its
 * time runs out, when a receive succeeds, or when a receive fails with code 920. The parent finds
 * the post by postId, removes it and rebuilds the models.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Evrera;
using Evrera.Net;
using Api;

namespace Game
{
	public class PostHeartScrollview : EndlessScrollView2
	{
		/// <summary>
		/// Posts currently shown, in the same order as the models given to the base view; rows
		/// refer back into it only by postId.
		/// </summary>
		private List<STPost> _postList;

		public PostHeartScrollview ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			cellSpaceY = 130f;
			padding = 85f;

			itemType = typeof(PostHeartScrollview.GridItem);
			callFromGridItem = _callFromGridItem;

			_reqPostboxTypeList();
		}

		/// <summary>
		/// Single handler for every row's removal request. Only postId is read here, so keys such
		/// as isReceive make no difference. If the id is already gone, for example a timer expiry
		/// arriving after a receive already removed it, a warning is logged and nothing changes.
		/// </summary>
		private void _callFromGridItem(BaseModel m)
		{
			var post = _postList.Find(x => x.postId == m["postId"].ToString());
			if (post == null)
			{
				MonoConsole.warnning("post cannot be null");
				return;
			}

			_postList.Remove(post);
			// The model array is rebuilt from the list after each removal, then sync refreshes the
			// visible rows.
			setModels(_postList.ToArray());
			sync();
		}
			
		private void _reqPostboxTypeList()
		{
			var http = new Http();
			http.addParam(new STPostType() { postType = EnumPostType.HEART.ToString() });
			http.send("post/listbytype", "get", _onLoadPostboxTypeList );
		}

		private void _onLoadPostboxTypeList ( Response res )
		{
			// Created on the first response and cleared on every response, so each response
			// replaces the list instead of adding to it.
			if (_postList == null) _postList = new List<STPost>();
			_postList.Clear();

			if (res.result.posts != null)
			{
				foreach ( var post in res.result.posts )
				{
					// Every post gets the same local timestamp, and rows subtract the time elapsed
					// since it from remainSec, so countdowns run from when the list arrived, not
					// from when a row was first drawn.
					post["setModelTime"] = DateTime.Now;
					_postList.Add( post );
				}
			}

			// Ascending remainSec: posts of 600 and 90 seconds end up as 90 then 600, so the
			// soonest to expire is on top.
			_postList.Sort(delegate(STPost x, STPost y)
			{
				return x.remainSec.CompareTo(y.remainSec);
			});

			setModels( _postList.ToArray() );

			display( 0 );
		}

		#region ======================== GridItem ========================
		private class GridItem : GridItemBase2
		{
			private UILabel _txtNick;
			private UILabel _txtMsg;
			private UILabel _txtRewardAmount;
			private UILabel _txtRemainTime;
			private UISprite _spRewardIcon;
			private ButtonForNGUI _btnGet;

			private STPost _post;
			private UISprite _spBG;
			private Color _originBgColor;
			private DateTime _setModelTime;
			private Coroutine _timerCoroutine;

			public GridItem ()
			{
			}

			protected override void _onAwake ()
			{
				base._onAwake ();

				_txtNick = Finder.findChild<UILabel>( transform, "Label_Nick" );
				_txtMsg = Finder.findChild<UILabel>( transform, "Label_Msg" );
				_txtRewardAmount = Finder.findChild<UILabel>( transform, "Sprite_Reward/Label_Amount" );
				_txtRemainTime = Finder.findChild<UILabel>( transform, "txtRemainTime" );
				_spRewardIcon = Finder.findChild<UISprite>( transform, "Sprite_Reward/Sprite_Icon" );

				_btnGet = Finder.findChild<ButtonForNGUI>( transform, "Btn_Get" );
				_btnGet.onMouseClick = _onClickReceive;
				_btnGet.effect = BUTTON_EFFECT.NONE;

				UILabel btnGetLabel = Finder.findChild<UILabel>( transform, "Btn_Get/Label" );
				btnGetLabel.text = Languages.instance.find("WORLD_LABEL_MAILBOX_GET");

				_spBG = Finder.findChild<UISprite>( transform, "spBG" );
				_originBgColor = _spBG.color;
			}

			protected override void _onSetModel ()
			{
				_post = param as STPost;
			}

			public override void display ()
			{
				_txtNick.text = _post.senderProfile.displayName;
				_txtMsg.text = Languages.instance.find("GET_SAUSAGE");

				// Only a single attachment is drawn; any other count just logs, leaving the icon
				// and amount as they were.
				if (_post.postAttachments.Length == 1)
				{
					MCsvItem itemInfo = ProductInspector.instance.findItemRow(_post.postAttachments[0].attachmentType);
					_spRewardIcon.spriteName = itemInfo.imgcode;
					_txtRewardAmount.text = _post.postAttachments[0].amount.ToString();
				}
				else
				{
					MonoConsole.log( "postAttachments size over" );
				}

				// Even model indexes (0, 2, 4...) get a fixed tint and odd ones restore the colour
				// captured in _onAwake, so the rows alternate.
				if ((modelIndex % 2) == 0)
					_spBG.color = new Color(255f / 255f, 235f / 255f, 204f / 255f);
				else
					_spBG.color = _originBgColor;

				if ( param["setModelTime"] != null ) _setModelTime = Convert.ToDateTime( param["setModelTime"] );

				// display can run again on the same row, so the earlier countdown is stopped
				// first, keeping one loop per row.
				if ( _timerCoroutine != null ) StopCoroutine( _timerCoroutine );
				_timerCoroutine = StartCoroutine(_remainTimer());
			}

			/// <summary>
			/// Recomputes from the stamp on each tick rather than decrementing. With remainSec 3600
			/// and 125 s elapsed it shows 3475. The label refreshes every 60 s, and once the value
			/// is 0 or below the loop exits and the row asks to be removed.
			/// </summary>
			private IEnumerator _remainTimer()
			{
				while (true)
				{
					TimeSpan diffTime = DateTime.Now - _setModelTime;
					long remainTime = _post.remainSec - Mathf.RoundToInt((float)diffTime.TotalSeconds);
					MonoConsole.log( "remainTimer diffTime", remainTime, _post.remainSec, Mathf.RoundToInt((float)diffTime.TotalSeconds) );

					_txtRemainTime.text = GlobalUtils.prettyRemainTimeInMin(remainTime);
					if (remainTime <= 0)
						break;

					yield return new WaitForSeconds(60f);
				}

				_removeMySelf();
			}

			private void _removeMySelf()
			{
				BaseModel m = new BaseModel();
				m["postId"] = _post.postId;
				if (callFromGridItem != null) callFromGridItem( m );
			}

			private void _onClickReceive(MouseEvent2D evt)
			{
				var http = new Http();
				http["postType"] = "HEART";
				http["postId"] = _post.postId;
				http.send("post/receive", "get", _onLoadPostReceive, _onLoadErrorPostReceive);
			}

			private void _onLoadPostReceive ( Response res )
			{
				BaseModel m = new BaseModel();
				m["postId"] = _post.postId;
				m["isReceive"] = true;
				if (callFromGridItem != null) callFromGridItem(m);
			}

			private void _onLoadErrorPostReceive ( Response res )
			{
				// Only error code 920 removes the row; any other error leaves it in place.
				if (res.code == 920)
				{
					_removeMySelf();
				}
			}
		}
		#endregion
	}

}
