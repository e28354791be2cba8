/*
 * Shows a seven-slot weekly attendance reward board. init resets the slot list and runs
 * _commonSetting. That method reads the day count, today's slot, and the Item_n, Amount_n and
 * Show_n values for each day from the window parameters. It hides all seven day slots, then
 * enables and fills only the first DailyTotal of them. The slot matching Today is stored, its
 * complete sprite is hidden and then shown again with its animation after one second, and its
 * reward is shown on the Receive button. The Receive button is the only control that closes the
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Evrera;

namespace Game
{
	public class WeeklyCheckWindow : MonoWindow
	{
		//보상 수령 버튼
		private ButtonForNGUI _btnReceive;

		//보상 벡터
		private List<DailyCheckDayCompo> _listDailyCheckCompo;

		//이벤트 기간
		private UILabel labelEventTerm; 

		//수령 버튼의 아이템 이미지 스프라이트
		private UISprite sprReceiveItemIcon;
		//수령 버튼의 아이템 수량.
		private UILabel labelReceiveItemAmount;

		//수령 버튼에 저장해둔 애니메이션을 실행시킬 DayCompo
		private DailyCheckDayCompo StoredPlayCompo;

		public override void init()
		{
			base.init();

			_listDailyCheckCompo = new List<DailyCheckDayCompo> (); 

			_windowSetting ();

			_initialized = true;
		}

		private void _windowSetting()
		{
			_commonSetting();
		}

		private void _commonSetting()
		{
			_btnReceive = Finder.findChild<ButtonForNGUI>(transform, "Container_1/Button_Receive");
			_btnReceive.onMouseClick = CloseWindow;

			sprReceiveItemIcon = Finder.findChild<UISprite>(transform, "Container_1/Button_Receive/spr_Item");
			labelReceiveItemAmount = Finder.findChild<UILabel>(transform, "Container_1/Button_Receive/Lebel_ItemNum");

			labelEventTerm = Finder.findChild<UILabel>(transform, "Container_1/LabelEventTime");

			// A count below 7 only logs a message and leaves the later slots hidden. A count above
			// 7 is capped at 7.
			int nDateTotal = Convert.ToInt32(param["DailyTotal"]);
			int nToday = Convert.ToInt32(param["Today"]);
			string EventStart = param["EventStart"].ToString();
			// The event-term label shows EventEnd alone.
			string EventEnd = param["EventEnd"].ToString();

			if (nDateTotal < 7)
			{
				MonoConsole.log("7일치 보상이 서버에서 다 오지 않았습니다.");
			}

			if (nDateTotal > 7)
			{
				MonoConsole.log("7일치 보상이 넘어서 왔습니다.");
				nDateTotal = 7;
			}

			for (int i = 0; i < 7; i++) //모든 보상을 꺼버리고 시작한다.
			{
				string _pathCheck = string.Format("Container_1/DailyCheck/Day_{0}", i + 1);
				Transform tfTemp = Finder.findChild<Transform>(transform, _pathCheck);
				tfTemp.gameObject.SetActive(false);
			}

			for (int i = 0; i < nDateTotal; i++) //7일전체 보상이 아닌, 받을 보상만 채우고 켠다.
			{
				// Slots and parameter keys are 1-based: for i = 2 the keys are Item_3, Amount_3
				// and Show_3, and the object is Day_3.
				int nDate 		= i + 1;
				string _day		= string.Format("Day{0}", nDate);
				string _item	= string.Format("Item_{0}", nDate);
				string _amount	= string.Format("Amount_{0}", nDate);
				string _show	= string.Format("Show_{0}", nDate);

				int nSlot 		= nDate;
				string sItemId	= param[_item].ToString();
				int nAmount		= Convert.ToInt32(param[_amount]);
				// Convert.ToBoolean accepts bool values and the strings "True" and "False"; other
				// strings throw.
				bool show		= Convert.ToBoolean(param[_show]);

				string _pathReward = string.Format("Container_1/DailyCheck/Day_{0}", i + 1);
				DailyCheckDayCompo tempCompo = Finder.findChild<DailyCheckDayCompo>(transform, _pathReward);

				tempCompo.gameObject.SetActive (true);

				if (tempCompo != null)
				{
					tempCompo.SettingComponent(nSlot, sItemId, nAmount, show, 1);
					_listDailyCheckCompo.Add(tempCompo);

					// Today is compared with the 1-based slot number, so Today 3 selects Day_3. If
					// Today is outside 1 to DailyTotal, no slot animates and the Receive button
					// keeps whatever it showed before.
					if (nSlot == nToday)
					{
						StoredPlayCompo = tempCompo;
						StoredPlayCompo.SetActiveCompleteSprite (false);
						// DelayedPlayAnim reads StoredPlayCompo, so it must be set before this
						// Invoke fires.
						Invoke ("DelayedPlayAnim", 1f);
	
						SetCurrentReceiveButton (sItemId, nAmount);
					}
				}
			}

			labelEventTerm.text = EventEnd;
		}

		private void DelayedPlayAnim()
		{
			StoredPlayCompo.SetActiveCompleteSprite (true);
			StoredPlayCompo.AnimationPlay ();
		}

		public override void hide()
		{
			base.hide();
		}

		//기존 배경 누르면 닫히게 된 기존 처리 변경됨. 보상을 받기 전에 닫아버리면 안됨.
		private void CloseWindow(MouseEvent2D evt)
		{
			// Only a click whose target is the Receive button closes the window.
			if (_btnReceive == evt.target)
			{
				hide();
			}
		}

		private void SetCurrentReceiveButton(string ItemID, int nAmount)
		{
			MCsvItem m = ProductInspector.instance.findItemRow(ItemID);

			// An unknown item id clears the icon, but the amount label is still set, for example
			// "x3".
			if (m != null)
			{
				sprReceiveItemIcon.spriteName = m.imgcode;
				sprReceiveItemIcon.MakePixelPerfect ();
			}
			else
				sprReceiveItemIcon.spriteName = string.Empty;

			labelReceiveItemAmount.text = string.Format("x{0}", nAmount);
		}
	}
}
