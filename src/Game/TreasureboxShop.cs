/*
 * Runs a treasure box shop window where three boxes are opened with keys. init finds the UI
 * elements and then requests each box's key cost; the reply fills the cost labels, stores the
 * costs and lights every box the player can afford. Clicking a box checks the stored key count
 * against its cost, remembers the box type and asks for confirmation. On OK a reward request is
 * sent, and a successful reply locks input and plays a box-coloured Spine animation. When the
 * animation ends, input is unlocked and the prize window opens.
 */
using Evrera;
using Evrera.Net;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

namespace Game
{
	public class TreasureboxShop : MonoWindow
	{
		private ButtonForNGUI _btnClose;
		private ButtonForNGUI _btnBox1;
		private ButtonForNGUI _btnBox2;
		private ButtonForNGUI _btnBox3;
		private Transform _TransBoxLight1;
		private Transform _TransBoxLight2;
		private Transform _TransBoxLight3;
		private UILabel _labelNumBox1;
		private UILabel _labelNumBox2;
		private UILabel _labelNumBox3;
		private UILabel _labelMyKeyCount;
		/// <summary>
		/// Box chosen by the last affordable click. It stays NONE until then, and it picks both the
		/// animation and the prize text.
		/// </summary>
		private Api.TreasureBoxType _storedTreasereBox;
		/// <summary>
		/// Key costs for boxes 1 to 3, filled from the list reply; they hold 0 until that reply
		/// arrives.
		/// </summary>
		private int _storeValue1;
		private int _storeValue2;
		private int _storeValue3;
		/// <summary>
		/// Key count last read from the owned items. Click checks use this copy, so it is only as
		/// fresh as the last UpdateBoxState.
		/// </summary>
		private int _stroeMyAmount;
		private Transform _transEffectPanel;
		private SkeletonAnimation _spine;
		private Api.STPrize _storedReward;
		public TreasureboxShop()
		{
		}

		public override void init()
		{
			base.init();
			this._initInstances();
			this._reqTreasureBoxRewardList();
		}

		protected override void _onUpdate()
		{
		}

		private void SetBuyButton(int nPurchaseMethod, float fPrice, bool bUnavailable)
		{
		}

		private void _initInstances()
		{
			this._btnClose = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/BtnClose");
			this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onCloseButtonClick);
			this._btnBox1 = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/BtnBox1");
			this._btnBox1.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onBuyButtonClick);
			this._btnBox2 = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/BtnBox2");
			this._btnBox2.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onBuyButtonClick);
			this._btnBox3 = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/BtnBox3");
			this._btnBox3.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onBuyButtonClick);
			this._labelNumBox1 = Finder.findChild<UILabel>(base.transform, "Container_0/BtnBox1/Lebel_ItemNum");
			this._labelNumBox2 = Finder.findChild<UILabel>(base.transform, "Container_0/BtnBox2/Lebel_ItemNum");
			this._labelNumBox3 = Finder.findChild<UILabel>(base.transform, "Container_0/BtnBox3/Lebel_ItemNum");
			this._TransBoxLight1 = Finder.findChild<Transform>(base.transform, "Container_0/BtnBox1/active_on");
			this._TransBoxLight2 = Finder.findChild<Transform>(base.transform, "Container_0/BtnBox2/active_on");
			this._TransBoxLight3 = Finder.findChild<Transform>(base.transform, "Container_0/BtnBox3/active_on");
			this._labelMyKeyCount = Finder.findChild<UILabel>(base.transform, "Container_0/MyKey/Lebel_ItemNum");
			this._transEffectPanel = Finder.findChild<Transform>(base.transform, "Container_0/ResultEffectPanel");
			this._spine = Finder.findChild<SkeletonAnimation>(base.transform, "Container_0/ResultEffectPanel/spine");
			this._spine.state.Event += new global::Spine.AnimationState.TrackEntryEventDelegate(this._handlerEvent);
			this._TransBoxLight1.gameObject.SetActive(false);
			this._TransBoxLight2.gameObject.SetActive(false);
			this._TransBoxLight3.gameObject.SetActive(false);
			this._transEffectPanel.gameObject.SetActive(false);
			this._storedTreasereBox = Api.TreasureBoxType.NONE;
		}

		private void _handlerEvent(TrackEntry trackEntry, global::Spine.Event e)
		{
			SpineUtils.preEventHandler(trackEntry, e);
		}

		private void _reqTreasureBoxRewardList()
		{
			Http http = new Http();
			http.send("treasure/list", "get", new Http.__CallBack(this._onResponseTreasureBoxList));
		}

		private void _onResponseTreasureBoxList(Api.Response res)
		{
			// Marks the window initialized here rather than in init, so this happens only once the
			// list reply has come back.
			this._initialized = true;
			// Box 1 shows the three-key value, box 2 the two-key value and box 3 the one-key
			// value; a value of 3 reads "x3".
			this._labelNumBox1.text = string.Format("x{0}", res.result.treasureBoxInfo.threeRequiredKeys);
			this._labelNumBox2.text = string.Format("x{0}", res.result.treasureBoxInfo.twoRequiredKeys);
			this._labelNumBox3.text = string.Format("x{0}", res.result.treasureBoxInfo.oneRequiredKeys);
			this._storeValue1 = res.result.treasureBoxInfo.threeRequiredKeys;
			this._storeValue2 = res.result.treasureBoxInfo.twoRequiredKeys;
			this._storeValue3 = res.result.treasureBoxInfo.oneRequiredKeys;
			this.UpdateBoxState();
		}

		private void UpdateBoxState()
		{
			// Looks up the owned goods entry by its item code; a missing entry counts as zero
			// keys.
			Api.STGoodsList sTGoodsList = ProductInspector.instance.findOwnedItem("IT8010");
			this._TransBoxLight1.gameObject.SetActive(false);
			this._TransBoxLight2.gameObject.SetActive(false);
			this._TransBoxLight3.gameObject.SetActive(false);
			if (sTGoodsList == null)
			{
				this._labelMyKeyCount.text = "0";
				this._stroeMyAmount = 0;
			}
			else
			{
				this._labelMyKeyCount.text = sTGoodsList.amount.ToString();
				this._stroeMyAmount = sTGoodsList.amount;
			}
			// Each box lights independently. E.g. with 2 keys and costs 3, 2 and 1, boxes 2 and 3
			// light and box 1 stays dark.
			if (this._stroeMyAmount >= this._storeValue1)
			{
				this._TransBoxLight1.gameObject.SetActive(true);
			}
			if (this._stroeMyAmount >= this._storeValue2)
			{
				this._TransBoxLight2.gameObject.SetActive(true);
			}
			if (this._stroeMyAmount >= this._storeValue3)
			{
				this._TransBoxLight3.gameObject.SetActive(true);
			}
		}

		private void _reqTreasureBoxPurchase(Api.TreasureBoxType type)
		{
			Http http = new Http();
			// The enum name is sent as is, e.g. GOLD, as the treasureBoxType query value.
			http["treasureBoxType"] = type.ToString();
			http.send("treasure/reward", "get", new Http.__CallBack(this._onResponseTreasureBoxPurchase));
		}

		private void _onResponseTreasureBoxPurchase(Api.Response res)
		{
			// Non-success replies are dropped without a message, leaving the key count and the
			// lights unchanged.
			if (res.code != 200 || res.msg != "SUCCESS")
			{
				return;
			}
			if (ProductInspector.instance.findOwnedItem("IT8010") == null)
			{
				this._labelMyKeyCount.text = "0";
			}
			else
			{
				this._labelMyKeyCount.text = ProductInspector.instance.findOwnedItem("IT8010").amount.ToString();
			}
			this._storedReward = res.result.treasureBoxReward;
			// Input stays locked for the whole animation; only DelayedShowPrize turns these flags
			// back on.
			ButtonForNGUI.globalEnable = false;
			DeviceInputManager.instance.enable = false;
			TouchConfig.enable = false;
			this._transEffectPanel.gameObject.SetActive(true);
			// The effect panel takes the window's sorting layer one order above it and the Spine
			// renderer two above, so the animation draws over both.
			this._transEffectPanel.gameObject.GetComponent<UIPanel>().sortingLayerName = base.gameObject.GetComponent<UIPanel>().sortingLayerName;
			this._transEffectPanel.gameObject.GetComponent<UIPanel>().sortingOrder = base.gameObject.GetComponent<UIPanel>().sortingOrder + 1;
			string text = string.Empty;
			// Animation name per box: GOLD plays red, SILVER blue, BRONZE brown, and any other
			// type also brown.
			if (this._storedTreasereBox == Api.TreasureBoxType.GOLD)
			{
				text = "red";
			}
			else if (this._storedTreasereBox == Api.TreasureBoxType.SILVER)
			{
				text = "blue";
			}
			else if (this._storedTreasereBox == Api.TreasureBoxType.BRONZE)
			{
				text = "brown";
			}
			else
			{
				text = "brown";
			}
			this._spine.state.SetAnimation(0, text, false);
			this._spine.GetComponent<MeshRenderer>().sortingLayerName = base.gameObject.GetComponent<UIPanel>().sortingLayerName;
			this._spine.GetComponent<MeshRenderer>().sortingOrder = base.gameObject.GetComponent<UIPanel>().sortingOrder + 2;
			// Schedules the prize display for when the chosen clip's duration has passed, e.g. a
			// 2.5 second clip shows the prize 2.5 seconds later. Invoke finds the method by name,
			// so renaming DelayedShowPrize breaks this call.
			base.Invoke("DelayedShowPrize", this._spine.skeletonDataAsset.GetSkeletonData(true).FindAnimation(text).Duration);
			// Refreshes the stored key count and the lights after the spend by reading the owned
			// items again.
			this.UpdateBoxState();
		}

		private void DelayedShowPrize()
		{
			DeviceInputManager.instance.enable = true;
			ButtonForNGUI.globalEnable = true;
			TouchConfig.enable = true;
			this._transEffectPanel.gameObject.SetActive(false);
			// Shows the reward kept from the purchase reply, because Invoke cannot pass arguments.
			this._showPrize(this._storedReward);
		}

		private void _onCloseButtonClick(MouseEvent2D evt)
		{
			this.hide();
		}

		private void _onBuyButtonClick(MouseEvent2D evt)
		{
			// Each box checks its own cost first; a short count shows the not-enough-keys message
			// and sends nothing.
			if (evt.target == this._btnBox1)
			{
				if (this._stroeMyAmount < this._storeValue1)
				{
					this.showNotEnoughKey();
					return;
				}
				this._storedTreasereBox = Api.TreasureBoxType.GOLD;
				this._btnItemBuyClick();
			}
			else if (evt.target == this._btnBox2)
			{
				if (this._stroeMyAmount < this._storeValue2)
				{
					this.showNotEnoughKey();
					return;
				}
				this._storedTreasereBox = Api.TreasureBoxType.SILVER;
				this._btnItemBuyClick();
			}
			else if (evt.target == this._btnBox3)
			{
				if (this._stroeMyAmount < this._storeValue3)
				{
					this.showNotEnoughKey();
					return;
				}
				this._storedTreasereBox = Api.TreasureBoxType.BRONZE;
				this._btnItemBuyClick();
			}
		}

		/// <summary>
		/// Only asks for confirmation; the purchase itself waits for _dialogueReceive.
		/// </summary>
		private void _btnItemBuyClick()
		{
			WindowParam windowParam = new WindowParam();
			windowParam["msg"] = Languages.instance.find("TREASUREBOX_OPEN");
			windowParam.onClose = new WindowParam.__onClose(this._dialogueReceive);
			windowParam.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgAskDialog(windowParam);
		}

		private void showNotEnoughKey()
		{
			WindowParam windowParam = new WindowParam();
			windowParam["msg"] = Languages.instance.find("NOT_ENOUGH_KEY");
			windowParam.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgDialog(windowParam);
		}

		private void _dialogueReceive(BaseModel m)
		{
			// Only an ok value that converts to true sends the request, for the box remembered at
			// click time.
			if (Convert.ToBoolean(m["ok"]))
			{
				this._itemPurchase(this._storedTreasereBox);
			}
		}

		private void _itemPurchase(Api.TreasureBoxType type)
		{
			this._reqTreasureBoxPurchase(type);
		}

		private void _showPrize(Api.STPrize prize)
		{
			WindowParam windowParam = new WindowParam();
			windowParam["prize"] = prize;
			windowParam["title"] = "BOX PRIZE";
			// Body text follows the same box choice as the animation, with a generic text for any
			// other type.
			if (this._storedTreasereBox == Api.TreasureBoxType.GOLD)
			{
				windowParam["body"] = "금 상자 오픈";
			}
			else if (this._storedTreasereBox == Api.TreasureBoxType.SILVER)
			{
				windowParam["body"] = "파란 상자 오픈";
			}
			else if (this._storedTreasereBox == Api.TreasureBoxType.BRONZE)
			{
				windowParam["body"] = "나무 상자 오픈";
			}
			else
			{
				windowParam["body"] = "보물 상자 오픈";
			}
			windowParam.aniType = WindowAniType.POP;
			WindowsManager.instance.show<UIPrize>("ui/ui_prize", windowParam, true, true);
		}
	}
}
