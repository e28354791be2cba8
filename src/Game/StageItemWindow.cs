/*
 * Lists the equippable items before a stage and tracks which ones the player selects. On awake,
 * and again after each shop visit, _setItemData rebuilds the item slots from the item table and
 * fills in the amounts the player owns. Clicking an owned item toggles it in stEquipStateList and
 * flips its Check sprite. Clicking an unowned item, or the buy button, records the owned amounts
 * and opens the item shop. When the shop closes, _reload restores checked selections and toggles
 * the slots of items bought during the visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Api;

namespace Game
{
	public class StageItemWindow : MonoObject
	{
		private UILabel _txtNotice;
		private ButtonForNGUI _btnBuy;
		private List<ButtonForNGUI> _btnItemList;
		private List<ProductViewer> _viewList;

		/// <summary>
		/// Items selected for the stage, each with amount 1. _setItemData and _reload rebuild this
		/// list, and clicks toggle entries in it.
		/// </summary>
		public List<STGoodsList> stEquipStateList;

		/// <summary>
		/// Owned amount per equip code, recorded before the shop opens and after it closes, so
		/// _reload can tell which items went from zero to owned.
		/// </summary>
		Dictionary<string, int> BeforeEquipedItemAmount;
		Dictionary<string, int> AfterEquipedItemAmount;

		protected override void _onAwake()
		{
			base._onAwake();
			_initInstances();
			_setItemData();
		}

		private void _initInstances()
		{
			_txtNotice = Finder.findChild<UILabel>(transform, "Label_Notice");
			_btnBuy = Finder.findChild<ButtonForNGUI>(transform, "BtnBuy");
			_btnBuy.onMouseClick = _onClickBtnBuy;
		}

		/// <summary>
		/// Keeps the item rows whose usemodeNormal parses to EQUIP and binds row i to the child
		/// named "Item" + i. A slot is used only if that child has both a button and a viewer, so
		/// _btnItemList and _viewList stay index-aligned with each other. int.Parse throws on a
		/// non-numeric usemodeNormal.
		/// </summary>
		private void _setItemData()
		{
			CSVParser csv = ProductInspector.instance.csvItem;

			List<MCsvItem> _Equip_code = new List<MCsvItem>();

			for (int i = 0; i < csv.list.Count; i++)
			{
				CSVRow row = csv.list[i];

				ProductInspector.ItemType _type = (ProductInspector.ItemType)int.Parse(row["usemodeNormal"].ToString());

				if (_type == ProductInspector.ItemType.EQUIP)
				{
					MCsvItem item = ProductInspector.instance.findItemRow(row["code"]);

					_Equip_code.Add(item);
				}
			}

			if (_viewList == null)
			{
				_viewList = new List<ProductViewer>();
			}

			_viewList.Clear();

			if (_btnItemList == null)
			{
				_btnItemList = new List<ButtonForNGUI>();
			}
			_btnItemList.Clear();

			if (stEquipStateList == null)
			{
				stEquipStateList = new List<STGoodsList>();
			}
			// The selection is cleared here, which is why _reload must re-add the checked items
			// afterwards.
			stEquipStateList.Clear();

			for (int i = 0; i < _Equip_code.Count; i++)
			{
				string itemName = "Item" + i.ToString();

				ButtonForNGUI Btn_ItemEquip = Finder.findChild<ButtonForNGUI>(transform, itemName);
				ProductViewer productviewer = Finder.findChild<ProductViewer>(transform, itemName);

				if (Btn_ItemEquip != null && productviewer != null)
				{
					Btn_ItemEquip.onMouseClick = _onClickEquipItem;

					_btnItemList.Add(Btn_ItemEquip);

					STGoodsList st = new STGoodsList();
					st.goodsType = _Equip_code[i].code;
					st.amount = 0;

					STGoodsList[] stGoodsList = Player.instance.ownGoods;

					// A null ownGoods array counts as owning nothing, so the amount stays 0.
					if (stGoodsList == null)
					{
						stGoodsList = new STGoodsList[0];
					}

					for (int j = 0; j < stGoodsList.Length; ++j)
					{
						if (st.goodsType.Equals(stGoodsList[j].goodsType))
						{
							st.amount = stGoodsList[j].amount;
							break;
						}
					}
					
					productviewer.stItem = st;

					_viewList.Add(productviewer);

				}
			}
		}

		/// <summary>
		/// Maps each equip code to the owned amount, or to 0 when the item is not owned.
		/// Dictionary.Add throws on a repeated key, so a code listed twice in the table or in
		/// ownGoods fails here.
		/// </summary>
		private Dictionary<string, int> _setItemEquipAmount()
		{
			CSVParser csv = ProductInspector.instance.csvItem;

			List<MCsvItem> _Equip_code = new List<MCsvItem>();

			Dictionary<string, int> _itemAmountDic = new Dictionary<string, int>();

			for (int i = 0; i < csv.list.Count; i++)
			{
				CSVRow row = csv.list[i];

				ProductInspector.ItemType _type = (ProductInspector.ItemType)int.Parse(row["usemodeNormal"].ToString());

				if (_type == ProductInspector.ItemType.EQUIP)
				{
					MCsvItem item = ProductInspector.instance.findItemRow(row["code"]);

					_Equip_code.Add(item);
				}
			}

			for (int i = 0; i <_Equip_code.Count; i++)
			{
				bool IsHave = false;

				STGoodsList[] stGoodsList = Player.instance.ownGoods ?? new STGoodsList[0];

				for (int j = 0; j < stGoodsList.Length; ++j)
				{
					if ( _Equip_code[i].code.Equals(stGoodsList[j].goodsType) )
					{
						_itemAmountDic.Add(stGoodsList[j].goodsType, stGoodsList[j].amount);

						IsHave = true;
					}
				}

				if ( IsHave == false)
				{
					_itemAmountDic.Add(_Equip_code[i].code, 0);
				}

			}

			return _itemAmountDic;

		}

		private void _onClickEquipItem(MouseEvent2D evt)
		{
			ButtonForNGUI btn = _btnItemList.Find(x => x.Equals(evt.target));

			if ( btn != null )
			{
				ADBrixManager.Instance.Retention(ADBrixManager.eRetentions.shop_stage);

				STGoodsList st = btn.GetComponent<ProductViewer>().stItem;
				
				// An unowned item cannot be selected. The click opens the shop instead, after
				// recording the same amounts the buy button records.
				if ( st.amount < 1 )
				{
					BeforeEquipedItemAmount = _setItemEquipAmount();

					WindowParam param = new WindowParam();
					param.onClose = _reload;
					param.aniType = WindowAniType.THREAD_DROP;

					WindowsManager.instance.dialogue<UIItemShop2018>("ui/ui_Itemshop_2018", param, true);
				}
				else
				{
					// IT1004 is refused while the parent UIStageReady has StoreUnlimitStage set. A
					// message is shown and nothing is toggled.
					if ( st.goodsType == "IT1004" )
					{
						UIStageReady stageReady = WindowsManager.instance.getMother(transform) as UIStageReady;

						if(stageReady.StoreUnlimitStage == true)
						{
							WindowParam param = new WindowParam();
							param["msg"] = Languages.instance.find("CANBOT_BUY_TIMEPLUS");
							param.aniType = WindowAniType.POP;

							WindowsManager.instance.ShowMsgDialog(param);
							
							return;
						}
					}

					// The Check sprite's active state mirrors membership in stEquipStateList;
					// _reload reads it back to rebuild the list.
					st.amount = 1;

					if (stEquipStateList.Contains(st))
					{
						stEquipStateList.Remove(st);
					}
					else
					{
						stEquipStateList.Add(st);
					}

					UISprite sprCheck = Finder.findChild<UISprite>(btn.transform, "Check");

					bool b = sprCheck.gameObject.activeInHierarchy;

					sprCheck.gameObject.SetActive(!b);

				}

			}
		}

		private void _onClickBtnBuy(MouseEvent2D evt)
		{
			ADBrixManager.Instance.Retention(ADBrixManager.eRetentions.shop_stage);

			BeforeEquipedItemAmount = _setItemEquipAmount();

			WindowParam param = new WindowParam();
			param.onClose = _reload;
			param.aniType = WindowAniType.THREAD_DROP;

			WindowsManager.instance.dialogue<UIItemShop2018>("ui/ui_Itemshop_2018", param, true);
		}

		/// <summary>
		/// Runs when the shop closes. _setItemData clears stEquipStateList, so selections are
		/// restored from the Check sprites first. Then each code owned at 0 before and nonzero
		/// after toggles a fixed slot: IT1002 slot 0, IT1003 slot 1, IT1004 slot 2 (skipped when
		/// StoreUnlimitStage is set) and IT1005 slot 3. BeforeEquipedItemAmount must be filled
		/// before the shop opens, and both paths that open it do so.
		/// </summary>
		private void _reload(Evrera.Net.BaseModel m)
		{
			_setItemData();

			for (int i = 0; i < _btnItemList.Count; ++i)
			{
				UISprite sprCheck = Finder.findChild<UISprite>(_btnItemList[i].transform, "Check");

				bool bCheck = sprCheck.gameObject.activeInHierarchy;

				if (bCheck == true)
				{
					STGoodsList st = _viewList[i].stItem;

					st.amount = 1;
					stEquipStateList.Add(st);
				}
			}

			AfterEquipedItemAmount = _setItemEquipAmount();

			foreach( var before in BeforeEquipedItemAmount)
			{
				if ( before.Value == 0)
				{
					foreach( var after in AfterEquipedItemAmount)
					{
						if ( before.Key == after.Key && after.Value != 0)
						{
							if ( after.Key == "IT1002")
							{
								STGoodsList st = _btnItemList[0].GetComponent<ProductViewer>().stItem;
								st.amount = 1;

								if (stEquipStateList.Contains(st))
								{
									stEquipStateList.Remove(st);
								}
								else
								{
									stEquipStateList.Add(st);
								}

								UISprite sprCheck = Finder.findChild<UISprite>(_btnItemList[0].transform, "Check");

								bool b = sprCheck.gameObject.activeInHierarchy;

								sprCheck.gameObject.SetActive(!b);
							}
							else if ( after.Key == "IT1003")
							{
								STGoodsList st = _btnItemList[1].GetComponent<ProductViewer>().stItem;
								st.amount = 1;

								if (stEquipStateList.Contains(st))
								{
									stEquipStateList.Remove(st);
								}
								else
								{
									stEquipStateList.Add(st);
								}

								UISprite sprCheck = Finder.findChild<UISprite>(_btnItemList[1].transform, "Check");

								bool b = sprCheck.gameObject.activeInHierarchy;

								sprCheck.gameObject.SetActive(!b);

							}
							else if (after.Key == "IT1004")
							{
								STGoodsList st = _btnItemList[2].GetComponent<ProductViewer>().stItem;

								UIStageReady stageReady = WindowsManager.instance.getMother(transform) as UIStageReady;

								if (stageReady.StoreUnlimitStage == true)
								{
									Debug.LogWarning(" Turn Mode is Not Support Add Item Item");

									// Moves on to the next entry of the inner loop, leaving this
									// item unselected.
									continue;
								}

								st.amount = 1;

								if (stEquipStateList.Contains(st))
								{
									stEquipStateList.Remove(st);
								}
								else
								{
									stEquipStateList.Add(st);
								}

								UISprite sprCheck = Finder.findChild<UISprite>(_btnItemList[2].transform, "Check");

								bool b = sprCheck.gameObject.activeInHierarchy;

								sprCheck.gameObject.SetActive(!b);
							}
							else if (after.Key == "IT1005")
							{
								STGoodsList st = _btnItemList[3].GetComponent<ProductViewer>().stItem;
								st.amount = 1;

								if (stEquipStateList.Contains(st))
								{
									stEquipStateList.Remove(st);
								}
								else
								{
									stEquipStateList.Add(st);
								}

								UISprite sprCheck = Finder.findChild<UISprite>(_btnItemList[3].transform, "Check");

								bool b = sprCheck.gameObject.activeInHierarchy;

								sprCheck.gameObject.SetActive(!b);
							}
						}
					}
				}
			}

			BeforeEquipedItemAmount.Clear();
			AfterEquipedItemAmount.Clear();
		}

	}
}
