/*
 * Builds one merged post list from several post types fetched in sequence, then shows it as a
 * scrolling list sorted by least remaining time. _onAwake starts the chain through
 * _reqPostboxTypeList, which resets the index and the list. Each response appends its posts; while
 * the index is below 2 it advances the index and sends the next request. So HEART, GIFT and
 * HEART_REQUEST are requested one after another, and sorting and display happen only after the
 * third response. Rows render either as a heart request with a read button or as a gift with a
 * receive button, chosen by postType. Every row reports back through callFromGridItem with a
 * postId, and the parent may show a gift notification and a gacha result window before removing
 * the post.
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
	public class PostMessageScrollview2018 : EndlessScrollView2
	{
		private List<STPost> _postList;

		public PostMessageScrollview2018 ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			cellSpaceY = 130f;
			padding = 85f;

			itemType = typeof(PostMessageScrollview2018.GridItem);
			callFromGridItem = _callFromGridItem;

			_reqPostboxTypeList();
		}

		/// <summary>
		/// Removal handler for all rows. The notification and reward check happen only when
		/// _isShowNotifyGet agrees; whenever the id is found, the post is removed and the models
		/// rebuilt.
		/// </summary>
		private void _callFromGridItem(BaseModel m)
		{
			var post = _postList.Find(x => x.postId == m["postId"].ToString());
			if (post == null)
			{
				MonoConsole.warnning("post cannot be null");
				return;
			}

			if (_isShowNotifyGet(m, post))
			{
				WindowParam param = new WindowParam();

				// One attachment formats POST_GIFT_MSG with the item's name, or with an empty
				// string when no item row exists for its type; two or more attachments use
				// POST_GIFT_MANY_MSG.
				if ( post.postAttachments.Length == 1 )
                {
					MCsvItem itemInfo = ProductInspector.instance.findItemRow( post.postAttachments[0].attachmentType );
					if ( itemInfo != null )
                    {
						param["msg"] = string.Format( Languages.instance.find("POST_GIFT_MSG"), Languages.instance.findItemName(post.postAttachments[0].attachmentType) );
                    }
					else
                    {
						param["msg"] = string.Format( Languages.instance.find("POST_GIFT_MSG"), string.Empty );
					}
				}
				else
                {
					param["msg"] = Languages.instance.find("POST_GIFT_MANY_MSG");
				}

				
				WindowsManager.instance.notify<UINotification>( "ui/ui_notifyWindow", param );

				// Only a successful gift receive builds a model with isReceive, and that same
				// model carries postRewards, so this call normally gets the server's array.
				_checkPostRewards( m["postRewards"] as STPrize[] );
			}

			_postList.Remove(post);
			setModels(_postList.ToArray());
			sync();
		}

		/// <summary>
		/// Returns false for a post with no attachments, or with any attachment of the three listed
		/// types however many others it has. Otherwise it returns true only when the model carries
		/// isReceive set true. Expiry, delete and 920 removals carry no isReceive and so never
		/// notify.
		/// </summary>
		private bool _isShowNotifyGet(BaseModel m, STPost post)
        {
			if ( post.postAttachments == null || post.postAttachments.Length == 0 ) return false;

			for ( int idx = 0; idx < post.postAttachments.Length; ++idx )
            {
				string type = post.postAttachments[idx].attachmentType;
				if ( type == "IT9001" || type == "IT9002" || type == "IT9003" ) return false;
			}

			return (m["isReceive"] != null) && Convert.ToBoolean( m["isReceive"] );
		}

		/// <summary>
		/// Opens at most one gacha result window: the loop skips rewards of other goodsType and
		/// stops at the first CH1001.
		/// </summary>
		private void _checkPostRewards( STPrize[] postRewards )
        {
			if ( postRewards == null )
            {
				MonoConsole.error( "postRewards cannot be null" );
				return;
            }

			for ( int idx = 0; idx < postRewards.Length; ++idx )
			{
				if ( postRewards[idx].goodsType != "CH1001" ) continue;

				WindowParam param = new WindowParam();
				param.aniType = WindowAniType.THREAD_DROP;
				param["target"] = "result";
				WindowsManager.instance.show<UIGachaResult>( "charactershop/ui_gachaResult", param, true, true );
				break;
			}
		}

		/// <summary>
		/// Position in the request chain. Values 0 to 4 each select a post type in
		/// _reqPostboxTypeList2018, any other value sends no postType, and
		/// _onLoadPostboxTypeList2018 advances it after each response.
		/// </summary>
		private int SendPostIndex;

		private void _reqPostboxTypeList2018 ()
		{
			var http = new Http();
			if (SendPostIndex == 0)
				http.addParam(new STPostType() { postType = EnumPostType.HEART.ToString() });
			else if (SendPostIndex == 1)
				http.addParam(new STPostType() { postType = EnumPostType.GIFT.ToString() });
			else if (SendPostIndex == 2)
				http["postType"] = EnumPostType.HEART_REQUEST.ToString();
			else if (SendPostIndex == 3)
				http.addParam(new STPostType() { postType = EnumPostType.MESSAGE.ToString() });
			else if (SendPostIndex == 4)
				http.addParam(new STPostType() { postType = "INVITE_MATCH" });
			http.send("post/listbytype", "get", _onLoadPostboxTypeList2018 );
		}


		/// <summary>
		/// Resets the index and the list before the first request, so a new chain starts empty at
		/// HEART.
		/// </summary>
		private void SendPostboxTypeList2018 ()
		{
			if (_postList == null) _postList = new List<STPost>();
			SendPostIndex = 0;
			_postList.Clear();
			_reqPostboxTypeList2018();
		}

		/// <summary>
		/// Appends rather than clears, which is how the responses merge. For example, 2 heart
		/// posts, then 3 gifts, then 1 request give six posts, sorted together after the third
		/// response.
		/// </summary>
		private void _onLoadPostboxTypeList2018 ( Response res )
		{
			if (res.result.posts != null)
			{
		
				foreach ( var post in res.result.posts )
				{
					post["setModelTime"] = DateTime.Now;
					_postList.Add( post );
				}
			}
			// Responses at index 0 and 1 trigger the next request; the response that arrives with
			// the index at 2 ends the chain and shows the list.
			if (SendPostIndex < 2)
			{
				SendPostIndex++;
				_reqPostboxTypeList2018();
			}
			else
			{
				_postList.Sort(delegate(STPost x, STPost y)
				{
					return x.remainSec.CompareTo(y.remainSec);
				});

				setModels(_postList.ToArray());

				display (0);
			}
		}

		private void _reqPostboxTypeList()
		{
			SendPostboxTypeList2018();
		}

		private void _onLoadPostboxTypeList ( Response res )
		{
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

			_postList.Sort(delegate(STPost x, STPost y)
				{
					return x.remainSec.CompareTo(y.remainSec);
				});

			setModels(_postList.ToArray());

			display (0);
		}

		#region ======================== GridItem ========================
		private class GridItem : GridItemBase2
		{
			private UILabel _txtNick;
			private UILabel _txtTitle;
			private UILabel _txtMsg;
			private UILabel _txtBtn;
			private UILabel _txtRewardAmount;
			private UILabel _txtRemainTime;
			private UISprite _spRewardIcon;

			private UISprite _spProfile;
			private UITexture _spProfileTexture;
			private ButtonForNGUI _btnGet;
			private ButtonForNGUI _btnRead;
			private ButtonForNGUI _btnJoin;

			private STPost _post;
			private UISprite _spBG;
			private Color _originBgColor;
			private DateTime _setModelTime;
			private Coroutine _timerRoutine;

			public GridItem ()
			{
			}

			/// <summary>
			/// The nick label, the profile sprite and all three buttons start hidden; display and
			/// the two layout methods turn on only what each layout uses.
			/// </summary>
			protected override void _onAwake ()
			{
				base._onAwake ();

				_txtNick = Finder.findChild<UILabel> ( transform, "Label_Nick" );
				_txtNick.gameObject.SetActive (false);
				_spProfile = Finder.findChild<UISprite> ( transform, "Sprite_Profile" );
				_spProfile.gameObject.SetActive (false);
				_txtTitle = Finder.findChild<UILabel>( transform, "Label_Title" );
				_txtMsg = Finder.findChild<UILabel>( transform, "Label_Msg" );
				_txtRewardAmount = Finder.findChild<UILabel>( transform, "Sprite_Reward/Label_Amount" );
				_txtRemainTime = Finder.findChild<UILabel>( transform, "txtRemainTime" );
				_spRewardIcon = Finder.findChild<UISprite>( transform, "Sprite_Reward/Sprite_Icon" );
				_spProfileTexture = Finder.findChild<UITexture>( transform, "Sprite_Reward/Texture" );

				_btnGet = Finder.findChild<ButtonForNGUI>( transform, "Btn_Get" );
				_btnGet.onMouseClick = _onClickReceive;
				_btnGet.effect = BUTTON_EFFECT.NONE;
				_btnGet.gameObject.SetActive (false);

				_btnRead = Finder.findChild<ButtonForNGUI>( transform, "Btn_Read" );
				_btnRead.onMouseClick = _onClickRead;
				_btnRead.effect = BUTTON_EFFECT.NONE;
				_btnRead.gameObject.SetActive (false);
				_txtBtn = Finder.findChild<UILabel>( transform, "Btn_Read/Label" );

				_btnJoin = Finder.findChild<ButtonForNGUI>( transform, "Btn_Join" );
				_btnJoin.effect = BUTTON_EFFECT.NONE;
				_btnJoin.gameObject.SetActive (false);


				UILabel btnGetLabel = Finder.findChild<UILabel>( transform, "Btn_Get/Label" );
				btnGetLabel.text = Languages.instance.find("WORLD_LABEL_MAILBOX_GET");

				_spBG = Finder.findChild<UISprite>( transform, "spBG" );
				_originBgColor = _spBG.color;
			}

			protected override void _onSetModel ()
			{
				_post = param as STPost;
			}

			/// <summary>
			/// Gift layout. The message lists every attachment as POST_ITEM text, joined with
			/// commas, with amounts formatted by N0 (12000 becomes 12,000 under an English
			/// culture). A single attachment also gets its item icon, or ic_gift when the item row
			/// is missing, plus its amount. Several attachments show ic_gift and a blank amount.
			/// Even modelIndex rows get the fixed tint, and odd rows get the original colour.
			/// </summary>
			public void SetDisplayPostGiftScrollview(){
				_btnGet.gameObject.SetActive (true);
				_spRewardIcon.gameObject.SetActive (true);

				string str = string.Empty;				
				for (int i = 0; i < _post.postAttachments.Length; i++) {
					var attachment = _post.postAttachments [i];
					str += Languages.instance.exchange (Languages.instance.find("POST_ITEM"), Languages.instance.findItemName(attachment.attachmentType), (attachment.amount).ToString("N0"));
					if (i != _post.postAttachments.Length - 1)
						str += ",";
				}				
				_txtMsg.text = str;

				if (_post.postAttachments.Length == 1)
				{
					MCsvItem itemInfo = ProductInspector.instance.findItemRow(_post.postAttachments[0].attachmentType);
					if ( itemInfo != null )
                    {
						_spRewardIcon.spriteName = itemInfo.imgcode;
					}
					else
                    {
						_spRewardIcon.spriteName = "ic_gift";
					}
					
					_txtRewardAmount.text = _post.postAttachments[0].amount.ToString();
				}
				else
				{
					_spRewardIcon.spriteName = "ic_gift";
					_txtRewardAmount.text = string.Empty;
				}

				if ((modelIndex % 2) == 0)
					_spBG.color = new Color(255f / 255f, 235f / 255f, 204f / 255f);
				else
					_spBG.color = _originBgColor;

				if ( param["setModelTime"] != null )
					_setModelTime = Convert.ToDateTime( param["setModelTime"] );
			}

			/// <summary>
			/// Heart request layout: the sender's name replaces the reason title set in display and
			/// also fills the POST_REQ message.
			/// </summary>
			public void SetDisplayPostHeartRequestScrollview()
			{
				_btnRead.gameObject.SetActive (true);
				_spProfileTexture.gameObject.SetActive (true);

				string nick = _post.senderProfile.displayName;
				_txtTitle.text = nick;
				_txtMsg.text = string.Format(Languages.instance.find("POST_REQ"),nick);
				_txtBtn.text = Languages.instance.find("WORLD_LABEL_RANKING_SENT");

				if ( param["setModelTime"] != null )
					_setModelTime = Convert.ToDateTime( param["setModelTime"] );
			}

			/// <summary>
			/// Hides the icon and the profile texture first, so the chosen layout re-enables what
			/// it uses. postType 1 selects the heart request layout and any other value the gift
			/// layout. The countdown restarts only after the layout has copied setModelTime into
			/// _setModelTime.
			/// </summary>
			public override void display ()
			{
				_spRewardIcon.gameObject.SetActive (false);
				_spProfileTexture.gameObject.SetActive (false);
				_txtTitle.text = Languages.instance.find("POST_"+_post.reason.ToString());
				if(_post.postType == 1)
					SetDisplayPostHeartRequestScrollview ();
				else
					SetDisplayPostGiftScrollview ();
				
				if ( _timerRoutine != null ) StopCoroutine( _timerRoutine );
				_timerRoutine = StartCoroutine(_remainTimer());
			}

			private void _onClickRead(MouseEvent2D evt)
			{
				// The numeric postType is cast to the enum and sent by its name.
				EnumPostType postType = (EnumPostType)_post.postType;
				var http = new Http();
				http["postId"] = _post.postId;
				http["postType"] = postType.ToString();
				http.send("post/receive", "get", _onLoadPostReceive);
			}

			/// <summary>
			/// A successful read shows a dialog; the row is removed only when that dialog closes
			/// and calls _delete.
			/// </summary>
			private void _onLoadPostReceive ( Response res )
			{
				string str = string.Format( Languages.instance.find("HEART_SENT"), _post.senderProfile.displayName );
				WindowParam param = new WindowParam();
				param["msg"] = str;
				param.onClose = _delete;
				param.aniType = WindowAniType.POP;
				WindowsManager.instance.ShowMsgDialog (param);
			}

			private void _delete ( BaseModel m )
			{
				m["postId"] = _post.postId;
				m["isDelete"] = true;
				if (callFromGridItem != null) callFromGridItem(m);
			}

			/// <summary>
			/// Same countdown as the other rows: remainSec minus the rounded seconds since the list
			/// arrived, refreshed every 60 s, then removal at 0 or below.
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

			/// <summary>
			/// Gift receive. Success forwards the server's postRewards with isReceive, so the
			/// parent can notify and check rewards; error code 920 removes the row, and other
			/// errors leave it.
			/// </summary>
			private void _onClickReceive(MouseEvent2D evt)
			{
				var http = new Http();
				http["postType"] = "GIFT";
				http["postId"] = _post.postId;
				http.send("post/receive", "get", _onResponseReceive, _onLoadErrorPostReceive);
			}

			private void _onResponseReceive ( Response res )
			{
				BaseModel m = new BaseModel();
				m["postId"] = _post.postId;
				m["postRewards"] = res.result.postRewards;
				m["isReceive"] = true;
				if (callFromGridItem != null) callFromGridItem(m);
			}

			private void _onLoadErrorPostReceive ( Response res )
			{
				if (res.code == 920)
				{
					_removeMySelf();
				}
			}
		}
		#endregion
	}

}
