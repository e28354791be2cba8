/*
 * Daily check-in reward window. init reads DailyTotal and Today, plus 1-based Day_n, Item_n,
 * Amount_n and Show_n entries, from the window param, and fills the matching Day_n cell for each
 * day. The cell whose day equals Today has its mark hidden and replayed with animation one second
 * later. The receive button shows that day's item and amount and closes the window when clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrera;
using Api;

namespace Game
{
	public class DailyCheckWindow : Evrera.MonoWindow {
		private ButtonForNGUI	_btnReceive;

		private List<DailyCheckDayCompo> _listDailyCheckCompo;

		private UISprite sprReceiveItemIcon;
		private UILabel	labelReceiveItemAmount;

		private DailyCheckDayCompo StoredPlayCompo;

		public override void init()
		{
			base.init();
			
			_listDailyCheckCompo = new List<DailyCheckDayCompo>();
			
			BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_08_check);

			_windowSetting();

			_initialized = true;
		}

		void _windowSetting()
		{
			this._commonSetting();
		}

		private void _commonSetting()
		{
			_btnReceive		= Finder.findChild<ButtonForNGUI>(transform, "Container_1/Button_Receive");
			_btnReceive.onMouseClick = CloseWindow;

			sprReceiveItemIcon			= Finder.findChild<UISprite>(transform, "Container_1/Button_Receive/spr_Item");
			labelReceiveItemAmount	= Finder.findChild<UILabel>(transform, "Container_1/Button_Receive/Lebel_ItemNum");
			
			// The param must hold every key from 1 to DailyTotal, and a child
			// "Container_1/DailyCheck/Day_n" must exist for each n.
			int nDailyTotal = System.Convert.ToInt32(param["DailyTotal"]);
			int nToday		= System.Convert.ToInt32(param["Today"]);

			for (int ii = 0; ii< nDailyTotal; ii++)
			{
				string strDay			= string.Format("Day_{0}"	,	ii + 1);
				string strItemKey		= string.Format("Item_{0}"	,	ii + 1);
				string strAmount		= string.Format("Amount_{0}",	ii + 1);
				string strShow			= string.Format("Show_{0}"	,	ii + 1);

				int nDay			= System.Convert.ToInt32(param[strDay]);
				string strItem		= param[strItemKey].ToString();
				int nItemAmount		= System.Convert.ToInt32(param[strAmount]);
				bool bShow			= System.Convert.ToBoolean(param[strShow]);
				
				string strPath = string.Format("Container_1/DailyCheck/Day_{0}", ii + 1);
				DailyCheckDayCompo	ShowDailyCheckCompo = Finder.findChild<DailyCheckDayCompo>(transform, strPath);

				ShowDailyCheckCompo.SettingComponent(nDay, strItem, nItemAmount, bShow, 2);
				_listDailyCheckCompo.Add(ShowDailyCheckCompo);

				// Today is matched by the param's day value, not by the loop index.
				if (nDay == nToday)
				{
					//Show Complete
					StoredPlayCompo = ShowDailyCheckCompo;
					StoredPlayCompo.SetActiveCompleteSprite(false);
					// Invoke finds the method by its name string, so DelayedPlayAnim must keep
					// that name.
					Invoke("DelayedPlayAnim", 1f);
					
					SetCurrentReceiveButton(strItem, nItemAmount);
				}
			}
		}
			
		private void	DelayedPlayAnim()
		{
			StoredPlayCompo.SetActiveCompleteSprite(true);
			StoredPlayCompo.AnimationPlay();
		}

		public override void hide()
		{
			base.hide();
		}
		
		private void CloseWindow(Evrera.MouseEvent2D evt)
		{
			if (_btnReceive == evt.target)
			{
				hide();
			}
		}

		/// <summary>
		/// Shows an empty icon when the item ID has no row, but still sets the amount text, for
		/// example "x3".
		/// </summary>
		private void SetCurrentReceiveButton(string ItemID, int nAmount)
		{
			MCsvItem row = ProductInspector.instance.findItemRow(ItemID);
			if (null != row)
			{
				sprReceiveItemIcon.spriteName = row.imgcode;
			}
			else
			{
				sprReceiveItemIcon.spriteName = string.Empty;
			}

			labelReceiveItemAmount.text = string.Format("x{0}", nAmount);
		}
	}
}
