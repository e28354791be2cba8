/*
 * Builds a popup listing the items a player has equipped, from an item count and per-item name,
 * description and type values in the window parameters. init first adds any requested depth to the
 * panel, then _commonSetting resizes the background and title to fit the item count. It also looks
 * up the four fixed item rows and their labels by path, and collects the complete parameter
 * entries into a list. SettingEquipedItemWindow hides every row, then reveals and fills the row
 * that matches each entry's name. For buff entries it shows the buff piece icon with the shared
 * harmony value, and it spreads the visible rows vertically around their starting positions.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrera;

namespace Game
{
	public class EquipedItemWindow : MonoWindow 
	{
		/// <summary>
		/// One entry read from the parameters: Name chooses which of the four rows is used, Desc
		/// becomes that row's label text, and a Type of exactly "buff" turns on the row's buff
		/// piece icon.
		/// </summary>
		private struct EquipedBuffStructure
		{
			public string Type;
			public string Name;
			public string Desc;
		}

		/// <summary>
		/// The four background pieces are resized together in _commonSetting, each growing by 80
		/// units of height for every item beyond the first.
		/// </summary>
		private UISprite _bg_Left;
		private UISprite _bg_Right;
		private UISprite _bg_InLeft;
		private UISprite _bg_InRight;


		/// <summary>
		/// One row per supported item name; SettingEquipedItemWindow hides every row first and
		/// shows one only when an entry with its exact name arrives, so an entry with any other
		/// name shows nothing.
		/// </summary>
		private Transform transItemEasyCombo;
		private Transform transItemEasyMode;
		private Transform transItemTimeAdd;
		private Transform transItemScoreBoost;

		// 아이템 이름 표시
		private UILabel uiLabel_ItemEasyCombo;
		private UILabel uiLabel_ItemEasyMode;
		private UILabel uiLabel_ItemTimeAdd;
		private UILabel uiLabel_ItemScoreBoost;

		// 버프면 버프조각 표시
		private Transform transBuffEasyCombo;
		private Transform transBuffEasyMode;
		private Transform transBuffTimeAdd;
		private Transform transBuffScoreBoost;

		// 버프면 버프조각 보유수 표시
		private UILabel uiLabel_HarmonyEasyCombo;
		private UILabel uiLabel_HarmonyEasyMode;
		private UILabel uiLabel_HarmonyTimeAdd;
		private UILabel uiLabel_HarmonyScoreBoost;

		// 창 정보 라벨
        private UISprite bg_Title;
		private UILabel uiLabel_Title;

		public EquipedItemWindow()
		{
		}

		public override void init()
		{
			base.init();
			
			_labelInitialized();
			// The offset is applied only when the depth parameter exists and is above zero, and it
			// is added to the panel's existing depth: a panel at depth 10 opened with depth 5 ends
			// at 15.
			if( param["depth"] != null && (int)param["depth"] > 0 )
			{
				GetComponent<UIPanel>().depth += (int)param["depth"];
			}
			_windowSetting();
			_initialized = true;
		}

		private void _windowSetting()
		{
			_commonSetting();
		}

		private void _labelInitialized()
		{
		}

		private void _commonSetting()
		{
			// Stays zero when itemNum is absent; the loop then reads no entries and the size
			// formulas below shrink, for example the outer background becomes 350 - 80 = 270 high.
			int listCount = 0;
			if( param != null && param["itemNum"] != null )
			{
				listCount = System.Convert.ToInt32( param["itemNum"] );
			}

			string windowType = param["Type"].ToString();

            this.bg_Title = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindow_Title");
            // Moves the title up by half the extra height so it follows the top edge of the taller
            // background: with three items the shift is (3 - 1) * 80 / 2 = 80 units.
            this.bg_Title.transform.localPosition += new Vector3(0, (listCount - 1) * 80 / 2, 0);
			

            // 배경 화면
			_bg_Left = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindow_Left");
			_bg_Right = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindow_Right");
			_bg_InLeft = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindowIn_Left");
			_bg_InRight = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindowIn_Right");

			// Outer pieces are 350 high for one item plus 80 per further item, so four items give
			// 350 + 3 * 80 = 590; the inner pieces use a 330 base and a width of 290 instead of
			// 298, keeping the same 80-per-item growth.
			_bg_Left.SetDimensions(298, 350 + (listCount - 1) * 80);
			_bg_Right.SetDimensions(298, 350 + (listCount - 1) * 80);
			_bg_InLeft.SetDimensions(290, 330 + (listCount - 1) * 80);
			_bg_InRight.SetDimensions(290, 330 + (listCount - 1) * 80);

			// 아이템 아이콘
			transItemEasyCombo = Finder.findChild<Transform>(transform, "Container_0/ItemEasyCombo");
			transItemEasyMode = Finder.findChild<Transform>(transform, "Container_0/ItemEasyMode");
			transItemTimeAdd = Finder.findChild<Transform>(transform, "Container_0/ItemTimeAdd");
			transItemScoreBoost = Finder.findChild<Transform>(transform, "Container_0/ItemScoreBoost");

			// 아이템 이름 표시
			uiLabel_ItemEasyCombo = Finder.findChild<UILabel>(transform, "Container_0/ItemEasyCombo/Label");
			uiLabel_ItemEasyMode = Finder.findChild<UILabel>(transform, "Container_0/ItemEasyMode/Label");
			uiLabel_ItemTimeAdd = Finder.findChild<UILabel>(transform, "Container_0/ItemTimeAdd/Label");
			uiLabel_ItemScoreBoost = Finder.findChild<UILabel>(transform, "Container_0/ItemScoreBoost/Label");

			// 버프면 버프조각 표시
			transBuffEasyCombo = Finder.findChild<Transform>(transform, "Container_0/ItemEasyCombo/IconBuff");
			transBuffEasyMode = Finder.findChild<Transform>(transform, "Container_0/ItemEasyMode/IconBuff");
			transBuffTimeAdd = Finder.findChild<Transform>(transform, "Container_0/ItemTimeAdd/IconBuff");
			transBuffScoreBoost = Finder.findChild<Transform>(transform, "Container_0/ItemScoreBoost/IconBuff");

			// 버프면 버프조각 보유수 표시
			uiLabel_HarmonyEasyCombo = Finder.findChild<UILabel>(transform, "Container_0/ItemEasyCombo/IconBuff/BuffLabel");
			uiLabel_HarmonyEasyMode = Finder.findChild<UILabel>(transform, "Container_0/ItemEasyMode/IconBuff/BuffLabel");
			uiLabel_HarmonyTimeAdd = Finder.findChild<UILabel>(transform, "Container_0/ItemTimeAdd/IconBuff/BuffLabel");
			uiLabel_HarmonyScoreBoost = Finder.findChild<UILabel>(transform, "Container_0/ItemScoreBoost/IconBuff/BuffLabel");

			List<EquipedBuffStructure> buffItemList = new List<EquipedBuffStructure>();

			// Keys are numbered 0 to itemNum - 1, and an index missing any of its three keys is
			// skipped rather than ending the loop. The list can therefore hold fewer entries than
			// itemNum, while the background above is still sized by itemNum.
			for (int i = 0; i < listCount; i++)
			{
				string key_itemName = string.Format("item_{0}", i);
				string key_itemDesc = string.Format("item_desc_{0}", i);
				string key_itemType = string.Format("item_type_{0}", i);

				if (param != null && param[key_itemName] != null && param[key_itemDesc] != null && param[key_itemType] != null)
				{
					EquipedBuffStructure buff = new EquipedBuffStructure();

					buff.Type = param[key_itemType].ToString();
					buff.Name = param[key_itemName].ToString();
					buff.Desc= param[key_itemDesc].ToString();

					buffItemList.Add(buff);
				}
			}
				
			SettingEquipedItemWindow(buffItemList);
		}

		/// <summary>
		/// Receives the parsed entries, not just names; each entry's Name, Desc and Type are all
		/// used below.
		/// </summary>
		private void SettingEquipedItemWindow(List<EquipedBuffStructure> listItemName)
		{
			List<Transform> listActiveTrans = new List<Transform>();

			// Every row starts hidden so that only rows named in the list end up visible, whatever
			// the prefab's initial state.
			transItemEasyCombo	.gameObject.SetActive(false);
			transItemEasyMode	.gameObject.SetActive(false);
			transItemTimeAdd	.gameObject.SetActive(false);
			transItemScoreBoost	.gameObject.SetActive(false);

			int buffCount = listItemName.Count;

			for (int i = 0; i < listItemName.Count; i++)
			{
				// Names are compared exactly and case-sensitively. A name that appears twice
				// refills the same row and adds its transform to listActiveTrans a second time,
				// which changes the count used by the layout step at the end.
				if (listItemName[i].Name == "EASY_COMBO")
				{
					transItemEasyCombo.gameObject.SetActive(true);
					uiLabel_ItemEasyCombo.text = listItemName[i].Desc;

					if(listItemName[i].Type == "buff")
					{
						transBuffEasyCombo.gameObject.SetActive(true);
						// Each buff row shows the same harmony number, taken from the shared PVP
						// match state, rather than a value carried by the entry.
						uiLabel_HarmonyEasyCombo.text = string.Format("{0}", SharedPVPJoinData.instance.MatchState.harmony);
					}
					else
					{
						transBuffEasyCombo.gameObject.SetActive(false);
					}

					listActiveTrans.Add(transItemEasyCombo);
				}
				else if (listItemName[i].Name == "EASY_MODE")
				{
					transItemEasyMode.gameObject.SetActive(true);
					uiLabel_ItemEasyMode.text = listItemName[i].Desc;

					if(listItemName[i].Type == "buff")
					{
						transBuffEasyMode.gameObject.SetActive(true);
						uiLabel_HarmonyEasyMode.text = string.Format("{0}", SharedPVPJoinData.instance.MatchState.harmony);
					}
					else
					{
						transBuffEasyMode.gameObject.SetActive(false);
					}

					listActiveTrans.Add(transItemEasyMode);
				}
				else if (listItemName[i].Name == "TIME_EXTENDER")
				{
					transItemTimeAdd.gameObject.SetActive(true);
					uiLabel_ItemTimeAdd.text = listItemName[i].Desc;

					if(listItemName[i].Type == "buff")
					{
						transBuffTimeAdd.gameObject.SetActive(true);
						uiLabel_HarmonyTimeAdd.text = string.Format("{0}", SharedPVPJoinData.instance.MatchState.harmony);
					}
					else
					{
						transBuffTimeAdd.gameObject.SetActive(false);
					}

					listActiveTrans.Add(transItemTimeAdd);
				}
				else if (listItemName[i].Name == "BOOSTER")
				{
					transItemScoreBoost.gameObject.SetActive(true);
					uiLabel_ItemScoreBoost.text = listItemName[i].Desc;

					if(listItemName[i].Type == "buff")
					{
						transBuffScoreBoost.gameObject.SetActive(true);
						uiLabel_HarmonyScoreBoost.text = string.Format("{0}", SharedPVPJoinData.instance.MatchState.harmony);
					}
					else
					{
						transBuffScoreBoost.gameObject.SetActive(false);
					}

					listActiveTrans.Add(transItemScoreBoost);
				}
			}

			// Offsets are added to each row's current local position in list order. Two rows move
			// to +40 and -40, three rows to +80, 0 and -80, and four rows to +120, +40, -40 and
			// -120, keeping rows 80 apart. One row, or any other count, gets no offset.
			if (listActiveTrans.Count == 2)
			{
				listActiveTrans[0].localPosition += new Vector3(0, 40, 0);
				listActiveTrans[1].localPosition += new Vector3(0, -40, 0);
			}
			else if (listActiveTrans.Count == 3)
			{
				listActiveTrans[0].localPosition += new Vector3(0, 80, 0);
				listActiveTrans[2].localPosition += new Vector3(0, -80, 0);
			}
			else if (listActiveTrans.Count == 4)
			{
				listActiveTrans[0].localPosition += new Vector3(0, 120, 0);
				listActiveTrans[1].localPosition += new Vector3(0, 40, 0);
				listActiveTrans[2].localPosition += new Vector3(0, -40, 0);
				listActiveTrans[3].localPosition += new Vector3(0, -120, 0);
			}
		}

		public override void hide()
		{
			base.hide();
		}

		// 닫기 눌렀을때
		private void _onCloseButtonClick( Evrera.MouseEvent2D evt )
		{
			hide();
		}
	}
}
