/*
 * Collects a star rating from 1 to 5 and a text message, and posts them to the server. init finds
 * all the widgets, starts the rating at five stars, and sets m_strNextStep from the "nextstep"
 * parameter. Clicking a star updates the rating and its label. Send posts only when the text was
 * edited, is not empty and is not the guide text; it then disables Send for one second. A success
 * response shows a thanks dialog. Closing that dialog, like Close or Cancel, writes "WindowsClose"
 * and hides this window.
 */
using Evrera;
using Evrera.Net;
using System;
using UnityEngine;

namespace Game
{
	public class UIUserOpinionWindow : MonoWindow
	{
		private ButtonForNGUI _btnClose;
		private ButtonForNGUI _btnSend;
		private ButtonForNGUI _btnCancle;
		/// <summary>
		/// Five star buttons: index 0 is one star and index 4 is five stars.
		/// </summary>
		private ButtonForNGUI[] _btnStar;

		private UIInput _inputMessage;
		private UILabel _txtMessage;
		private UILabel _txtAverage;
		/// <summary>
		/// Set on any input change and never reset, so it only records whether the user has typed
		/// at least once.
		/// </summary>
		private bool m_bCheckTextChange;
		/// <summary>
		/// Stored as a float, but star clicks only ever set whole values from 1 to 5.
		/// </summary>
		private float m_fStarRating;

		/// <summary>
		/// Either empty or "retry". It is copied into param["WindowsClose"] when this window
		/// closes.
		/// </summary>
		private string m_strNextStep;//다음 생성해줘야할 UI

		protected override void _onAwake()
		{
			base._onAwake();

			// Widgets are looked up in init rather than here, so the handlers and _onDestroy
			// depend on init having run.
			_initialized = true;
		}

		protected override void _onDestroy()
		{
			base._onDestroy();
			_btnSend.enable = true;
		}

		public override void init()
		{
			base.init();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_1/Container_WindowPanel/Button_Close");
			_btnSend = Finder.findChild<ButtonForNGUI>(transform, "Container_1/Button_Send");
			_btnCancle = Finder.findChild<ButtonForNGUI>(transform, "Container_1/Button_Cancle");

			_btnStar = new ButtonForNGUI[5];
			for (var i = 0; i < 5; i++)
			{
				string _path = string.Format("Container_1/StarBox/StarEm{0}", i + 1);
				_btnStar[i] = Finder.findChild<ButtonForNGUI>(transform, _path);
				_btnStar[i].onMouseClick = this._onClickStarBtn;
			}

			_inputMessage = Finder.findChild<UIInput>(transform, "Container_1/UI_InputMsg");

			EventDelegate.Add(_inputMessage.onSubmit, OnInputSubmit);
			EventDelegate.Add(_inputMessage.onChange, OnInputChange);

			_txtMessage = Finder.findChild<UILabel>(transform, "Container_1/UI_InputMsg/Label_Message");

			_txtAverage = Finder.findChild<UILabel>(transform, "Container_1/Label_aver");
			_txtAverage.text = string.Empty;

			_btnClose.onMouseClick = _onClickBtn;
			_btnSend.onMouseClick = _onClickBtn;
			_btnCancle.onMouseClick = _onClickBtn;

			m_bCheckTextChange = false;
			m_fStarRating = 5.0f;

			if(param != null)
			{
				// Both null and the literal string "null" mean there is no next step.
				if (param["nextstep"] == null || param["nextstep"].ToString() == "null")
					m_strNextStep = string.Empty;
				else
					m_strNextStep = "retry";

			}
			else
				m_strNextStep = string.Empty;

			// With the starting rating of 5, i < 5 holds for every index, so all stars start lit
			// and the label shows the top rating text.
			for (int i = 0; i < 5; i++)
			{
				if (i < m_fStarRating)
					_btnStar[i].GetComponent<UISprite>().spriteName = "ic_star_level";
				else
					_btnStar[i].GetComponent<UISprite>().spriteName = "ic_star_level_g";
			}

			_txtAverage.text = "최고";

			_labelInitialized();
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
			m_bCheckTextChange = true;
		}

		private void _labelInitialized()
		{
			_inputMessage.defaultText = Languages.instance.find("MESSAGE_TEXTGUIDE");
		}

		private void _onClickBtn(MouseEvent2D evt)
		{
			if (evt.target == _btnClose || evt.target == _btnCancle)
			{
				if (m_strNextStep == string.Empty)
					param["WindowsClose"] = null;
				else
					param["WindowsClose"] = m_strNextStep;

				hide();
			}
			else if (evt.target == _btnSend)
			{
				// The comparison uses the label's displayed text, so a message equal to the guide
				// text is treated as not written.
				if (m_bCheckTextChange && !_txtMessage.text.Equals(Languages.instance.find("MESSAGE_TEXTGUIDE")) && !_txtMessage.text.Equals(string.Empty))
				{
					if (m_fStarRating != 0)
					{
						// Send stays disabled until _dealay runs one second later through Invoke,
						// whether or not the server has answered.
						_btnSend.enable = false;
						SendUserOpinion(m_fStarRating, _txtMessage.text);
						Invoke("_dealay", 1.0f);
					}
					else
					{
						WindowParam wp = new WindowParam();
						wp["msg"] = Languages.instance.find("MESSAGE_WRITENONE");
						wp.aniType = WindowAniType.THREAD_DROP;
						WindowsManager.instance.ShowMsgDialog(wp);
					}
				}
				else
				{
					WindowParam wp = new WindowParam();
					wp["msg"] = Languages.instance.find("MESSAGE_WRITENONE");
					wp.aniType = WindowAniType.THREAD_DROP;
					WindowsManager.instance.ShowMsgDialog(wp);
				}
			}

		}

		private void _onClickStarBtn(MouseEvent2D evt)
		{
			// If the clicked target matches no star, the index stays 0 and the rating becomes one
			// star.
			int _index = 0;

			for (int i = 0; i < 5; i++)
			{
				if (evt.target == _btnStar[i])
				{
					_index = i;
					break;
				}
			}

			// Stars up to and including the clicked one are lit. Clicking the third star lights
			// indices 0 to 2 and sets the rating to 3.
			for (int i = 0; i < 5; i++)
			{
				if (i <= _index)
					_btnStar[i].GetComponent<UISprite>().spriteName = "ic_star_level";
				else
					_btnStar[i].GetComponent<UISprite>().spriteName = "ic_star_level_g";
			}

			m_fStarRating = _index + 1;

			// Each whole rating from 1 to 5 maps to its own label text.
			if (m_fStarRating == 1.0f)
				_txtAverage.text = "최악";
			else if (m_fStarRating == 2.0f)
				_txtAverage.text = "별로";
			else if (m_fStarRating == 3.0f)
				_txtAverage.text = "보통";
			else if (m_fStarRating == 4.0f)
				_txtAverage.text = "좋음";
			else if (m_fStarRating == 5.0f)
				_txtAverage.text = "최고";
		}

		private void _dealay()
		{
			_btnSend.enable = true;
		}

		private void SendUserOpinion(float rating, string textMessage)
		{
			Http http = new Http();
			// The rating is posted as a float, for example 4.0 for four stars, together with the
			// label text, to "help/save".
			http["rating"] = rating;
			http["message"] = textMessage;
			http.send("help/save", "post", onResponseSendUserOpinion);
		}

		private void onResponseSendUserOpinion(Api.Response res)
		{
			// Both a 200 code and the message "SUCCESS" are required. Any other response shows
			// nothing and leaves the window open.
			if (res.code == 200 && res.msg == "SUCCESS")
			{
				WindowParam wp = new WindowParam();
				wp["msg"] = Languages.instance.find("MSG_OPINION_THANKS");
				wp.aniType = WindowAniType.POP;
				wp.onClose = _oncloseThanksDialogue;

				WindowsManager.instance.ShowMsgDialog(wp);
			}
		}

		/// <summary>
		/// Runs when the thanks dialog closes, and gives the same close result as the Close and
		/// Cancel buttons.
		/// </summary>
		private void _oncloseThanksDialogue(BaseModel m)
		{
			if (m_strNextStep == string.Empty)
				param["WindowsClose"] = null;
			else
				param["WindowsClose"] = m_strNextStep;

			hide();
		}
	}
}
