/*
 * Shows the player's message-type posts as a scrolling list, built like the heart list: request on
 * awake, stamp each post with its arrival time, sort by least remaining time, set models, then
 * display from the top. Each row shows the sender's name, the text and a profile picture, and
 * counts down once a minute. Pressing read opens a message window with the post's details. When
 * that window closes, its callback marks the post deleted, and the parent shows a notification
 * before removing the row. A row whose time runs out is removed without the notification.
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
	public class PostMessageScrollview : EndlessScrollView2
	{
		private List<STPost> _postList;

		public PostMessageScrollview ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			cellSpaceY = 130f;
			padding = 85f;

			itemType = typeof(PostMessageScrollview.GridItem);
			callFromGridItem = _callFromGridItem;

			_reqPostboxTypeList();
		}

		/// <summary>
		/// Receives removal requests from rows; only the isDelete flag changes the outcome, by
		/// adding a notification before the post is dropped.
		/// </summary>
		private void _callFromGridItem(BaseModel m)
		{
			var post = _postList.Find(x => x.postId == m["postId"].ToString());
			if (post == null)
			{
				MonoConsole.warnning("post cannot be null");
				return;
			}

			// isDelete is set only on the read window's close path, so a timer expiry removes the
			// row silently.
			if ((m["isDelete"] != null) && Convert.ToBoolean(m["isDelete"]))
			{
				WindowParam param = new WindowParam();
				param["msg"] = "쪽지가 삭제되었습니다.";
				WindowsManager.instance.notify<UINotification>( "ui/ui_notifyWindow", param );
			}

			_postList.Remove(post);
			setModels(_postList.ToArray());
			sync();
		}

		private void _reqPostboxTypeList()
		{
			var http = new Http();
			http.addParam(new STPostType() { postType = EnumPostType.MESSAGE.ToString() });
			http.send("post/listbytype", "get", _onLoadPostboxTypeList );
		}

		private void _onLoadPostboxTypeList ( Response res )
		{
			// Created on the first response and cleared each time, so the list always holds
			// exactly one response's posts.
			if (_postList == null) _postList = new List<STPost>();
			_postList.Clear();

			if (res.result.posts != null)
			{
		
				foreach ( var post in res.result.posts )
				{
					post["setModelTime"] = DateTime.Now;
					_postList.Add( post );
				}
			}

			// Ascending remainSec, so the message closest to expiring is listed first.
			_postList.Sort(delegate(STPost x, STPost y)
			{
				return x.remainSec.CompareTo(y.remainSec);
			});

			setModels( _postList.ToArray() );

			display( 0 );
		}

		#region ======================== GridItem ========================
		internal class GridItem : GridItemBase2
		{
			private UILabel _txtNick;
			private UILabel _txtMsg;
			private UILabel _txtRemainTime;
			private UITexture _txProfile;
			private ButtonForNGUI _btnRead;

			private STPost _post;
			private DateTime _setModelTime;
			private Coroutine _timerRoutine;

			public GridItem ()
			{
			}

			protected override void _onAwake ()
			{
				base._onAwake ();

				_txtNick = Finder.findChild<UILabel>( transform, "Label_Nick" );
				_txtMsg = Finder.findChild<UILabel>( transform, "Label_Msg" );
				_txtRemainTime = Finder.findChild<UILabel>( transform, "txtRemainTime" );
				_txProfile = Finder.findChild<UITexture>( transform, "Sprite_Profile/Texture" );

				_btnRead = Finder.findChild<ButtonForNGUI>( transform, "btnRead" );
				_btnRead.onMouseClick = _onClickRead;
				_btnRead.effect = BUTTON_EFFECT.NONE;

				UILabel btnLabel = Finder.findChild<UILabel>( _btnRead.transform, "Label" );
				btnLabel.text = Languages.instance.find("MESSAGE_READ");
			}

			protected override void _onSetModel ()
			{
				_post = param as STPost;
			}

			public override void display ()
			{
				_txtNick.text = _post.senderProfile.displayName;
				_txtMsg.text = _post.content;
				// The picture is loaded into this row's texture by the sender's mid and url each
				// time the row is displayed.
				ProfileLoaderManager.instance.load( _post.senderProfile.mid, _post.senderProfile.pictureUrl, _txProfile);

				// Without a stamp, _setModelTime keeps whatever this row held before.
				if ( param["setModelTime"] != null ) _setModelTime = Convert.ToDateTime( param["setModelTime"] );

				// Stopping the previous countdown keeps a single timer per row when display runs
				// again.
				if ( _timerRoutine != null ) StopCoroutine( _timerRoutine );
				_timerRoutine = StartCoroutine(_remainTimer());
			}

			private IEnumerator _remainTimer()
			{
				while (true)
				{
					TimeSpan diffTime = DateTime.Now - _setModelTime;
					// remainSec minus elapsed whole seconds: 300 with 59.6 s elapsed rounds to 60
					// and shows 240.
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

			private void _onClickRead(MouseEvent2D evt)
			{
				// The message window gets the sender and content, and onClose is _delete, so
				// closing it removes this post from the list.
				WindowParam param = new WindowParam();
				param["postId"] = _post.postId;
				param["mid"] = _post.senderProfile.mid;
				param["nick"] = _post.senderProfile.displayName;
				param["msg"] = _post.content;
				param.onClose = _delete;
				param.aniType = WindowAniType.POP;
				WindowsManager.instance.show<MessageViewWindow> ( "ui/ui_messageViewWindow", param, true, true );
			}

			/// <summary>
			/// Reuses the model handed back by the window's close callback, adding postId and
			/// isDelete before forwarding it to the parent.
			/// </summary>
			private void _delete ( BaseModel m )
			{
				m["postId"] = _post.postId;
				m["isDelete"] = true;
				if (callFromGridItem != null) callFromGridItem(m);
			}
		}
		#endregion
	}

}
