/*
 * Displays one received message with the sender's nick, its text and an optional gift, plus delete
 * and reply buttons. init first binds widgets and click handlers in _initInstances, then fills
 * them from param in _show, which reads nick, msg, GiftID and GiftAmount, while mid picks the
 * button set. A message whose mid is Admin gets the button set with delete only. Delete asks for
 * confirmation and sends a MESSAGE receive request for postId; reply opens MessageSendWindow
 * addressed to the sender.
 */
using Api;
using Evrera;
using Evrera.Net;
using System;
using UnityEngine;

namespace Game
{
	public class MessageViewWindow : MonoWindow
	{
		private UILabel _txtMsg;

		private UILabel _txtFriendName;

		private UILabel _txtGiftName;

		private UILabel _txtGiftAmount;

		private UISprite _spGiftIcon;

		private UISprite[] _spGiftMask;

		private ButtonForNGUI _btnClose;

		private GameObject _objNomralBtn;

		private GameObject _objNoReplyBtn;

		private ButtonForNGUI _btnNoReplyDel;

		private ButtonForNGUI _btnNormalDel;

		private ButtonForNGUI _btnNormalReply;

		private ButtonForNGUI _btnGet;

		public override void init()
		{
			base.init();
			this._initInstances();
			this._show();
		}

		private void _initInstances()
		{
			this._txtFriendName = Finder.findChild<UILabel>(this.transform, "Container_0/Label_Mid");
			this._txtMsg = Finder.findChild<UILabel>(this.transform, "Container_0/Label_Msg");
			this._txtGiftName = Finder.findChild<UILabel>(this.transform, "Container_0/Container_Gift/Label_Title");
			this._txtGiftAmount = Finder.findChild<UILabel>(this.transform, "Container_0/Container_Gift/Sprite_Gift/Sprite_Icon/Label");
			this._spGiftIcon = Finder.findChild<UISprite>(this.transform, "Container_0/Container_Gift/Sprite_Gift/Sprite_Icon");
			this._btnClose = Finder.findChild<ButtonForNGUI>(this.transform, "Container_0/Btn_Close");
			this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickClose);
			this._objNomralBtn = Finder.findChild(this.transform, "Container_0/normal").gameObject;
			this._objNoReplyBtn = Finder.findChild(this.transform, "Container_0/noReply").gameObject;
			this._btnNormalDel = Finder.findChild<ButtonForNGUI>(this._objNomralBtn.transform, "Btn_Del");
			this._btnNormalDel.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickDel);
			this._btnNormalReply = Finder.findChild<ButtonForNGUI>(this._objNomralBtn.transform, "Btn_Reply");
			this._btnNormalReply.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickReply);
			this._btnNoReplyDel = Finder.findChild<ButtonForNGUI>(this._objNoReplyBtn.transform, "Btn_Del");
			this._btnNoReplyDel.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickDel);
			this._initButton();
			this._btnGet = Finder.findChild<ButtonForNGUI>(this.transform, "Container_0/Container_Gift/Btn_Get");
			this._btnGet.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickGet);
			this._spGiftMask = new UISprite[]
			{
				Finder.findChild<UISprite>(this.transform, "Container_0/Container_Gift/Sprite_Mask_L"),
				Finder.findChild<UISprite>(this.transform, "Container_0/Container_Gift/Sprite_Mask_R")
			};
			this._localizie();
		}

		private void _initButton()
		{
			// Exactly one group is active: normal, with delete and reply, for ordinary senders,
			// and noReply, with delete only, for Admin.
			this._objNomralBtn.SetActive(!this._isAdminMsg());
			this._objNoReplyBtn.SetActive(this._isAdminMsg());
		}

		private bool _isAdminMsg()
		{
			// A null param or a missing mid counts as a normal message, so the reply button shows.
			return this.param != null && this.param["mid"] != null && this.param["mid"].ToString() == "Admin";
		}

		private void _localizie()
		{
			UILabel uILabel = Finder.findChild<UILabel>(this.transform, "Container_0/Container_Gift/Btn_Get/Label");
			uILabel.text = Languages.instance.find("WORLD_LABEL_MAILBOX_GET");
		}

		private void _show()
		{
			// Precondition: param holds nick and msg; unlike _isAdminMsg, nothing here checks for
			// null.
			this._txtFriendName.text = this.param["nick"].ToString();
			this._txtMsg.text = this.param["msg"].ToString();
			MCsvItem mCsvItem = null;
			// A gift is shown only when GiftID is present, non-empty and found by findItemRow, and
			// then GiftAmount must also be present; any other case shows the MESSAGE_GIFT_NONE
			// text with a blank amount and icon.
			if (this.param["GiftID"] != null)
			{
				string value = this.param["GiftID"].ToString();
				if (!string.IsNullOrEmpty(value))
				{
					mCsvItem = ProductInspector.instance.findItemRow(value);
				}
			}
			if (mCsvItem != null)
			{
				this._txtGiftName.text = mCsvItem.name;
				this._txtGiftAmount.text = this.param["GiftAmount"].ToString();
				this._spGiftIcon.spriteName = mCsvItem.imgcode;
			}
			else
			{
				this._txtGiftName.text = Languages.instance.find("MESSAGE_GIFT_NONE");
				this._txtGiftAmount.text = string.Empty;
				this._spGiftIcon.spriteName = string.Empty;
			}
			// Without a gift the Get button's collider is disabled and the left and right masks
			// are shown over the gift area.
			bool hasGift = mCsvItem != null;
			this._btnGet.GetComponent<BoxCollider>().enabled = hasGift;
			for (int i = 0; i < this._spGiftMask.Length; i++)
			{
				this._spGiftMask[i].gameObject.SetActive(!hasGift);
			}
			this._initialized = true;
		}

		private void _onClickDel(MouseEvent2D evt)
		{
			WindowParam windowParam = new WindowParam();
			windowParam["msg"] = Languages.instance.find("SYSTEM_MESSAGEDELPOP");
			windowParam.onClose = new WindowParam.__onClose(this._dialogueReceive);
			windowParam.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgAskDialog(windowParam);
		}

		private void _dialogueReceive(BaseModel m)
		{
			// Convert.ToBoolean turns a missing ok value (null) into false, so closing the dialog
			// without ok does nothing.
			if (Convert.ToBoolean(m["ok"]))
			{
				Http http = new Http();
				http.addParam(new STPostReceive
				{
					postType = "MESSAGE",
					postId = this.param["postId"].ToString()
				});
				// Both the success handler and error code 920 close this window; other errors
				// leave it open.
				http.send("post/receive", "get", new Http.__CallBack(this._onResponseReceive), new Http.__CallBack(this._onErrorResponseReceive));
			}
		}

		private void _onResponseReceive(Response res)
		{
			this.hide();
		}

		private void _onErrorResponseReceive(Response res)
		{
			if (res.code == 920)
			{
				this._onResponseReceive(res);
			}
		}

		private void _onClickReply(MouseEvent2D evt)
		{
			WindowParam windowParam = new WindowParam();
			// The sender's mid and nick become the reply's receiver; MessageSendWindow.init needs
			// both keys to set itself up.
			windowParam["ReceiverMid"] = this.param["mid"];
			windowParam["ReceiverNick"] = this.param["nick"];
			windowParam.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<MessageSendWindow>("ui/ui_messageSendWindow", windowParam, true, true);
		}

		private void _onClickGet(MouseEvent2D evt)
		{
		}

		private void _onClickClose(MouseEvent2D evt)
		{
			// Drops the opener's onClose callback before hiding; the delete path hides through
			// _onResponseReceive without clearing it, so only that path keeps the callback.
			this.param.onClose = null;
			this.hide();
		}
	}
}
