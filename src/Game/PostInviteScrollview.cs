/*
 * Awake sets the row layout and item type, hooks the row callback and asks the server for the
 * invitations. The reply fills _postList, stamps each post with the local time it arrived, sorts
 * it and hands the rows to the base view. Each row counts its own time down and, when it expires
 * or its receive request ends, calls back with its postId. The view then drops that post from
 * _postList and resyncs, so _postList stays the one source the rows are rebuilt from.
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
	/// <summary>
	/// Mailbox list of co-op match invitations (INVITE_MATCH posts), the soonest-expiring first.
	/// A row shows the sender and the invitation's text; accepting receives the post, and rows
	/// that are received, expired or refused with code 920 leave the list.
	/// </summary>
	public class PostInviteScrollview : EndlessScrollView2
	{
		private List<STPost> _postList;

		public PostInviteScrollview ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			cellSpaceY = 130f;
			padding = 85f;

			itemType = typeof(PostInviteScrollview.GridItem);
			callFromGridItem = _callFromGridItem;

			_reqPostboxTypeList();
		}

		private void _callFromGridItem(BaseModel m)
		{
			// A postId no longer in the list only logs a warning and changes nothing.
			var post = _postList.Find(x => x.postId == m["postId"].ToString());
			if (post == null)
			{
				MonoConsole.warnning("post cannot be null");
				return;
			}

			_postList.Remove(post);
			setModels(_postList.ToArray());
			sync();
		}

		private void _reqPostboxTypeList()
		{
			var http = new Http();
			http.addParam(new STPostType() { postType = EnumPostType.INVITE_MATCH.ToString() });
			http.send("post/listbytype", "get", _onLoadPostboxTypeList );
		}

		private void _onLoadPostboxTypeList ( Response res )
		{
			if (_postList == null) _postList = new List<STPost>();
			// Cleared so each reply replaces the list rather than adding to it; a reply with no
			// posts leaves it empty and shows the empty marker.
			_postList.Clear();

			if (res.result.posts != null)
			{
				foreach ( var post in res.result.posts )
				{
					// remainSec counts from this moment, so the row subtracts the seconds elapsed
					// since this stamp.
					post["setModelTime"] = DateTime.Now;
					_postList.Add( post );
				}
			}

			// Ascending remainSec: a post with 120 seconds left sorts before one with 3600.
			_postList.Sort(delegate(STPost x, STPost y)
			{
				return x.remainSec.CompareTo(y.remainSec);
			});

			setModels( _postList.ToArray() );

			if (null != empty)
			{
				empty.SetActive(0 == _postList.Count);
			}

			display( 0 );
		}

		#region ======================== GridItem ========================
		private class GridItem : GridItemBase2
		{
			private UILabel _txtNick;
			private UILabel _txtMsg;
			private UILabel _txtRemainTime;
			private UITexture _profilePic;
			private ButtonForNGUI _btnAccept;

			private STPost _post;
			private UISprite _spBG;
			private Color _originBgColor;
			private DateTime _setModelTime;

			public GridItem ()
			{
			}

			protected override void _onAwake ()
			{
				base._onAwake ();

				_txtNick = Finder.findChild<UILabel>( transform, "Label_Nick" );
				_txtMsg = Finder.findChild<UILabel>( transform, "Label_Msg" );
				_txtRemainTime = Finder.findChild<UILabel>( transform, "txtRemainTime" );
				_profilePic = Finder.findChild<UITexture>( transform, "profilePic" );

				_btnAccept = Finder.findChild<ButtonForNGUI>( transform, "Btn_Get" );
				_btnAccept.onMouseClick = _onClickAccept;
				_btnAccept.effect = BUTTON_EFFECT.NONE;

				UILabel btnLabel = Finder.findChild<UILabel>( transform, "Btn_Get/Label" );
				btnLabel.text = Languages.instance.find("BTN_OK");

				_spBG = Finder.findChild<UISprite>( transform, "spBG" );
				_originBgColor = _spBG.color;
			}

			protected override void _onSetModel ()
			{
				_post = param as STPost;
			}

			public override void display ()
			{
				if (null == _post)
					return;

				_txtNick.text = _post.senderProfile.displayName;
				_txtMsg.text = string.IsNullOrEmpty(_post.content) ? _post.title : _post.content;
				ProfileLoaderManager.instance.load(_post.senderProfile.mid, _post.senderProfile.pictureUrl, _profilePic);

				if ((modelIndex % 2) == 0)
					_spBG.color = new Color(255f / 255f, 235f / 255f, 204f / 255f);
				else
					_spBG.color = _originBgColor;

				if ( param["setModelTime"] != null ) _setModelTime = Convert.ToDateTime( param["setModelTime"] );

				// Stops a timer left from an earlier model before starting a new one, so a reused
				// row runs only one timer.
				StopAllCoroutines();
				StartCoroutine(_remainTimer());
			}

			private IEnumerator _remainTimer()
			{
				while (true)
				{
					TimeSpan diffTime = DateTime.Now - _setModelTime;
					// With remainSec 3600 and 90.4 seconds elapsed, RoundToInt gives 90 and the
					// row shows 3510 seconds.
					long remainTime = _post.remainSec - Mathf.RoundToInt((float)diffTime.TotalSeconds);

					_txtRemainTime.text = GlobalUtils.prettyRemainTimeInMin(remainTime);
					if (remainTime <= 0)
						break;

					// Checked once a minute, so a row can stay up to a minute after its time runs
					// out.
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

			private void _onClickAccept(MouseEvent2D evt)
			{
				var http = new Http();
				http["postType"] = EnumPostType.INVITE_MATCH.ToString();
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
				// Only code 920 removes the row; other errors leave it in place for another try.
				if (res.code == 920)
				{
					_removeMySelf();
				}
			}
		}
		#endregion
	}
}
