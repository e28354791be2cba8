/*
 * Lets the player write a text message to another player and post it to the server, showing the
 * send price and a free badge on the send button. _onAwake binds the widgets and reads the price
 * and free state from Player.instance. init then takes the receiver from param and, when that
 * receiver is the couple partner, switches the badge to the couple free flag. Sending needs an
 * edited, non-guide, non-empty text, and a successful reply closes the window and replaces
 * Player.instance.coupleInfo.
 */
using Api;
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
	public class MessageSendWindow : MonoWindow
	{
		private ButtonForNGUI _btnClose;

		private ButtonForNGUI _btnSend;

		private UISprite _spIconPrice;

		private UILabel _txtPrice;

		private GameObject _objFree;

		private UIInput _inputMessage;

		private UILabel _txtFriendName;

		private UILabel _txtMessage;

		private string _receiverMid;

		private string _receiverNick;

		private EventDelegate onSubmit;

		/// <summary>
		/// Set true by the first onChange from the input; until then a send attempt counts as an
		/// empty message.
		/// </summary>
		private bool m_bCheckTextChange;

		protected override void _onAwake()
		{
			base._onAwake();
			this._btnClose = Finder.findChild<ButtonForNGUI>(this.transform, "Container_1/Container_WindowPanel/Button_Close");
			this._btnSend = Finder.findChild<ButtonForNGUI>(this.transform, "Container_1/Button_Send");
			this._spIconPrice = Finder.findChild<UISprite>(this._btnSend.transform, "spIcon");
			this._txtPrice = Finder.findChild<UILabel>(this._btnSend.transform, "txtPrice");
			this._spIconPrice.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod((int)Player.instance.postMessageGoods.purchaseMethod, string.Empty);
			this._txtPrice.text = GlobalUtils.prettyPrizeAmount((int)Player.instance.postMessageGoods.price);
			this._objFree = Finder.findChild(this._btnSend.transform, "free").gameObject;
			// Default free state for any receiver; init overrides it for the couple partner, and
			// the badge's active state is what SendHttpMessageata sends as the free flag.
			this._objFree.SetActive(Player.instance.m.freePostMessage);
			this._inputMessage = Finder.findChild<UIInput>(this.transform, "Container_1/UI_InputMsg");
			EventDelegate.Add(this._inputMessage.onSubmit, new EventDelegate.Callback(this.OnInputSubmit));
			EventDelegate.Add(this._inputMessage.onChange, new EventDelegate.Callback(this.OnInputChange));
			this._txtFriendName = Finder.findChild<UILabel>(this.transform, "Container_1/Label_Mid");
			this._txtMessage = Finder.findChild<UILabel>(this.transform, "Container_1/UI_InputMsg/Label_Message");
			this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
			this._btnSend.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
			this.m_bCheckTextChange = false;
		}

		protected override void _onDestroy()
		{
			base._onDestroy();
			// Undoes the disable from a send whose one-second re-enable may not have run yet.
			this._btnSend.enable = true;
		}

		public override void init()
		{
			base.init();
			// Without both receiver keys this returns before setting _initialized and the receiver
			// fields.
			if (this.param == null || this.param["ReceiverMid"] == null || this.param["ReceiverNick"] == null)
			{
				return;
			}
			this._inputMessage.defaultText = Languages.instance.find("MESSAGE_TEXTGUIDE");
			this._receiverMid = this.param["ReceiverMid"].ToString();
			this._receiverNick = this.param["ReceiverNick"].ToString();
			this._txtFriendName.text = this._receiverNick;
			if (Player.instance.coupleInfo != null && this._receiverMid == Player.instance.coupleInfo.partnerMid)
			{
				this._objFree.SetActive(Player.instance.m.freePostCouple);
			}
			this._initialized = true;
		}

		public override void hide()
		{
			base.hide();
		}

		private void OnInputSubmit()
		{
			Debug.Log("OnInputSubmit ================ ");
		}

		private void OnInputChange()
		{
			this.m_bCheckTextChange = true;
		}

		private void _onClickBtn(MouseEvent2D evt)
		{
			if (evt.target == this._btnClose)
			{
				this.hide();
			}
			else if (evt.target == this._btnSend)
			{
				// The label can show the guide text given as defaultText in init, so matching it
				// counts as no message, just like an empty string; any failing check shows the
				// MESSAGE_WRITENONE dialog instead.
				if (this.m_bCheckTextChange && !this._txtMessage.text.Equals(Languages.instance.find("MESSAGE_TEXTGUIDE")) && this._txtMessage.text != string.Empty)
				{
					this._btnSend.enable = false;
					this.SendHttpMessageata(this._receiverMid, this._txtMessage.text);
					// Invoke finds _dealay by its name string, so renaming that method leaves the
					// button disabled; otherwise the button stays disabled for one second.
					base.Invoke("_dealay", 1f);
				}
				else
				{
					WindowParam windowParam = new WindowParam();
					windowParam["msg"] = Languages.instance.find("MESSAGE_WRITENONE");
					windowParam.aniType = WindowAniType.THREAD_DROP;
					WindowsManager.instance.ShowMsgDialog(windowParam);
				}
			}
		}

		private void _dealay()
		{
			this._btnSend.enable = true;
		}

		private void SendHttpMessageata(string textReceiveMid, string textMessage)
		{
			Http http = new Http();
			http.addParam(new STMessageSend
			{
				receiverMid = textReceiveMid,
				content = textMessage,
				free = this._objFree.activeSelf
			});
			http.send("post/send/message", "post", new Http.__CallBack(this.onResponseSendMessage));
		}

		private void onResponseSendMessage(Response res)
		{
			// Only code 200 with msg SUCCESS is handled; any other response leaves the window open
			// and does nothing further here.
			if (res.code == 200 && res.msg == "SUCCESS")
			{
				WindowParam windowParam = new WindowParam();
				windowParam["msg"] = Languages.instance.find("MESSAGE_SEND");
				windowParam.aniType = WindowAniType.THREAD_DROP;
				WindowsManager.instance.ShowMsgDialog(windowParam);
				this.hide();
				// The couple info is replaced by whatever the server returns, so a reply without
				// couple data sets Player.instance.coupleInfo to null, which the partner check in
				// init then skips.
				Player.instance.coupleInfo = res.result.couple;
			}
		}
	}
}
