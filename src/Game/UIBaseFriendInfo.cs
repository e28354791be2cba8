/*
 * Base window for a friend's profile, with heart, message, invite and like buttons. _onAwake finds
 * the buttons and their disabled twins, routes all four clicks to one handler, and hides the heart
 * button and every disabled twin. init then takes the friend record from the gameFriend parameter
 * and keeps its mid. Heart, invite and like each send a GET request keyed by that mid and show a
 * notification naming the friend, while message opens a send window instead. Subclasses read
 * _stGameFriend and _strMid and may override the like response.
 */
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
	public abstract class UIBaseFriendInfo : MonoWindow
	{
		private ButtonForNGUI _btnLike;
		private ButtonForNGUI _btnHeart;
		private ButtonForNGUI _btnMsg;
		private ButtonForNGUI _btnAdd;
		private GameObject _objBtnLikeDis;
		private GameObject _objBtnHeartDis;
		private GameObject _objBtnAddDis;
		/// <summary>
		/// The friend's mid, set in init; every request and the message window address the friend
		/// by it.
		/// </summary>
		protected string _strMid;
		protected Api.STGameFriend _stGameFriend;
		protected UIBaseFriendInfo()
		{
		}

		protected override void _onAwake()
		{
			base._onAwake();
			this._btnHeart = Finder.findChild<ButtonForNGUI>(base.transform, "buttons/btnHeart");
			this._btnMsg = Finder.findChild<ButtonForNGUI>(base.transform, "buttons/btnMsg");
			this._btnAdd = Finder.findChild<ButtonForNGUI>(base.transform, "buttons/btnAdd");
			this._btnLike = Finder.findChild<ButtonForNGUI>(base.transform, "buttons/btnLike");
			this._objBtnLikeDis = Finder.findChild(base.transform, "buttons/btnLike_dis").gameObject;
			this._objBtnHeartDis = Finder.findChild(base.transform, "buttons/btnHeart_dis").gameObject;
			this._objBtnAddDis = Finder.findChild(base.transform, "buttons/btnAdd_dis").gameObject;
			this._btnHeart.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
			this._btnMsg.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
			this._btnAdd.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
			this._btnLike.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
			// The heart button starts hidden and is shown again only by _updateBtnHeart or
			// _setActiveButtons.
			this._btnHeart.gameObject.SetActive(false);
			this._objBtnLikeDis.SetActive(false);
			this._objBtnHeartDis.SetActive(false);
			this._objBtnAddDis.SetActive(false);
		}

		public override void init()
		{
			base.init();
			// Returns early without a friend record, leaving _stGameFriend and _strMid unset; the
			// button handlers rely on both.
			if (this.param == null || this.param["gameFriend"] == null)
			{
				return;
			}
			this._stGameFriend = (this.param["gameFriend"] as Api.STGameFriend);
			if (this._stGameFriend == null)
			{
				return;
			}
			this._strMid = this._stGameFriend.mid;
		}

		private void _onClickBtn(MouseEvent2D evt)
		{
			if (evt.target == this._btnHeart)
			{
				this._reqPostSendHeart();
				return;
			}
			if (evt.target == this._btnMsg)
			{
				this._reqSendMessage();
				return;
			}
			if (evt.target == this._btnAdd)
			{
				this._reqFriendsGameInvite();
				return;
			}
			if (evt.target == this._btnLike)
			{
				this._reqSocialLike();
			}
		}

		private void _reqPostSendHeart()
		{
			Http http = new Http();
			http["receiverMid"] = this._strMid;
			http.send("post/send/heart", "get", new Http.__CallBack(this._onLoadPostSendHeart));
		}

		/// <summary>
		/// Runs on any reply. It shows the notice, sets enableHeartSend to false on the friend
		/// record and swaps the button for its disabled twin.
		/// </summary>
		private void _onLoadPostSendHeart(Api.Response res)
		{
			WindowParam windowParam = new WindowParam();
			windowParam["msg"] = Languages.instance.find("HEART_SENT", new object[]
			{
				this._stGameFriend.displayName
			});
			WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", windowParam);
			this._stGameFriend.enableHeartSend = false;
			this._updateBtnHeart();
		}

		private void _updateBtnHeart()
		{
			// Exactly one of the pair is visible: the live button while a heart can be sent, and
			// the disabled twin otherwise.
			this._btnHeart.gameObject.SetActive(this._stGameFriend.enableHeartSend);
			this._objBtnHeartDis.SetActive(!this._stGameFriend.enableHeartSend);
		}

		private void _reqSendMessage()
		{
			WindowParam windowParam = new WindowParam();
			windowParam["ReceiverMid"] = this._strMid;
			windowParam["ReceiverNick"] = this._stGameFriend.displayName;
			windowParam.aniType = WindowAniType.THREAD_DROP;
			windowParam.onClose = new WindowParam.__onClose(this._onCloseMessageWindow);
			WindowsManager.instance.show<MessageSendWindow>("ui/ui_messageSendWindow", windowParam, true, true);
		}

		private void _onCloseMessageWindow(BaseModel m)
		{
			MonoConsole.highlight(new object[]
			{
				"on close send msg"
			});
		}

		private void _reqFriendsGameInvite()
		{
			Http http = new Http();
			// The invite request names the friend as inviteeMid, the like request as likeMid and
			// the heart request as receiverMid.
			http["inviteeMid"] = this._strMid;
			http.send("social/friends/game/invite", "get", new Http.__CallBack(this._onLoadFriendsGameInvite));
		}

		private void _onLoadFriendsGameInvite(Api.Response res)
		{
			WindowParam windowParam = new WindowParam();
			windowParam["msg"] = Languages.instance.find("REQUEST_ADD_FRIEND", new object[]
			{
				this._stGameFriend.displayName
			});
			WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", windowParam);
			this._updateBtnAdd();
		}

		private void _updateBtnAdd()
		{
		}

		private void _reqSocialLike()
		{
			Http http = new Http();
			http["likeMid"] = this._strMid;
			http.send("social/like", "get", new Http.__CallBack(this._onLoadSocialLike));
		}

		/// <summary>
		/// Virtual so subclasses can react to a like; the base passes the friend's display name as
		/// the notice's argument.
		/// </summary>
		protected virtual void _onLoadSocialLike(Api.Response res)
		{
			WindowParam windowParam = new WindowParam();
			windowParam["msg"] = Languages.instance.find("SYSTEM_SENDLIKE", new object[]
			{
				this._stGameFriend.displayName
			});
			WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", windowParam);
			this._updateBtnLike();
		}

		private void _updateBtnLike()
		{
		}

		protected void _updateFriendButtons()
		{
			this._updateBtnLike();
		}

		/// <summary>
		/// Sets every button and every disabled twin to the same state, so passing true shows both
		/// halves of each pair at once.
		/// </summary>
		protected void _setActiveButtons(bool isActive)
		{
			this._btnAdd.gameObject.SetActive(isActive);
			this._btnMsg.gameObject.SetActive(isActive);
			this._btnLike.gameObject.SetActive(isActive);
			this._btnHeart.gameObject.SetActive(isActive);
			this._objBtnLikeDis.SetActive(isActive);
			this._objBtnHeartDis.SetActive(isActive);
			this._objBtnAddDis.SetActive(isActive);
		}
	}
}
