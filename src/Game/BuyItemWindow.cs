/*
 * Shows a purchase window that offers three products. The products come from the window params
 * ITEM1 to ITEM3, and a preview panel describes the item behind ITEM1. init reads the params,
 * fills the preview, stores the three product ids and connects the close and buy buttons. A buy
 * click records the slot in _purchaseIndex and asks for confirmation. Only an ok answer sends the
 * shop purchase request for that slot's id. A successful reply adds the purchased amount to the
 * inventory and shows a result dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using Api;

namespace Game
{
	public class BuyItemWindow : MonoWindow
	{
		/// <summary>
		/// Number of purchase buttons. The Btn1 to Btn3 child paths, the viewer and button arrays,
		/// and the ITEM1 to ITEM3 params read in init all have to match it.
		/// </summary>
		private const int ITEM_COUNT = 3;

		MCsvProduct _csvProduct;
		/// <summary>
		/// Product ids in button order: index 0 comes from ITEM1, 1 from ITEM2 and 2 from ITEM3.
		/// The list is filled in init and indexed by _purchaseIndex.
		/// </summary>
		List<string> _productId;
		BuyProductViewer[] _buyViewer = new BuyProductViewer[ITEM_COUNT];
		ButtonForNGUI[] _btnItems = new ButtonForNGUI[ITEM_COUNT];
		ButtonForNGUI _btnClose;
		/// <summary>
		/// Slot of the last clicked buy button. It is kept while the confirmation dialog is open,
		/// so _itemPurchase knows which id to send.
		/// </summary>
		int _purchaseIndex;
		UISprite _spReview;
		UILabel _txtTitle;
		UILabel _txtItemInfo;

		#region don't modify
		/// <summary>
		/// Runs on the close button: it empties the id list first and then hides the window.
		/// </summary>
		void _destroy ()
		{
			_productId.Clear ();
			hide ();
		}

		public override void init ()
		{
			base.init ();
			// 화면 라벨명을 변경한다.
			_labelInitialized ();

			// 구매 아이템의 정보를 우측 창에 표시한다.
			string productId = param ["ITEM1"].ToString ();
			// The preview always describes the ITEM1 product. Its product row gives the item code
			// that the switch below tests.
			MCsvProduct product = ProductInspector.instance.findProductInfo (productId);
			MCsvItem item = ProductInspector.instance.findItemRow (product.itemcode);

			// Review Section
			_spReview = Finder.findChild<UISprite> (transform, "Container_0/ContainerPreView/SpReview");
			_txtTitle = Finder.findChild<UILabel> (transform, "Container_0/WindowBase/ContainerTitle/TxtTitle");
			_txtItemInfo = Finder.findChild<UILabel> (transform, "Container_0/ContainerPreView/labelItemInfo");

			// Set Item Info.
			switch (item.code) {
			case "IT0001":  // 힌트 (HINT)
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_hint";
				_txtItemInfo.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMPOP_HINTTEXT");
				break;
			case "IT0002":  // 셔플 (SHUFFLE)
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_shuffle";
				_txtItemInfo.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMPOP_SHUFFLETEXT");
				break;
			case "IT0003":  // Hummer
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_delete";
				_txtItemInfo.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMPOP_HAMMERTEXT");
				break;
			case "IT0004":  // 폭탄
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_boom";
				_txtItemInfo.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMPOP_BOMBTEXT");
				break;
			case "IT0006":   // 혼란
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_blind";
				_txtItemInfo.text = Languages.instance.find ("PVPMODE_LABEL_READY_ITEMPOP_HYPNOSIS");
				break;
			case "IT0005":   // 얼음 (Freeze)
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_freeze";
				_txtItemInfo.text = Languages.instance.find ("PVPMODE_LABEL_READY_ITEMPOP_FREEZING");
				break;
			case "IT0007":   // 실드
				_txtTitle.text = item.name;
				_spReview.spriteName = "review_skillcancel";
				_txtItemInfo.text = Languages.instance.find ("PVPMODE_LABEL_READY_ITEMPOP_SHIELD");
				break;
			default:
				_txtTitle.text = "NOT_INFO";
				_spReview.spriteName = string.Empty;
				_txtItemInfo.text = Languages.instance.find ("STAGE_LABEL_DETAIL_NOINFO");
				break;
			}

			// 구매 상품 데이터 초기화.
			_productId = new List<string> ();
			// The list order decides which product each button buys, because _windowSetting and
			// _itemPurchase both index the list by slot.
			_productId.Add (param ["ITEM1"].ToString ());
			_productId.Add (param ["ITEM2"].ToString ());
			_productId.Add (param ["ITEM3"].ToString ());
			_csvProduct = ProductInspector.instance.findProductInfo (_productId [0]);

			// 윈도우 버튼 초기화.
			_windowSetting ();

			// Set only after labels, preview, ids and buttons have all been prepared above.
			_initialized = true;
		}

		/// <summary>
		/// Gives every buy button the same localized buy text, finding each label by its Btn1 to
		/// Btn3 child path.
		/// </summary>
		private void _labelInitialized ()
		{
			var lbs = new UILabel[ITEM_COUNT];
			for (int i = 0; i < ITEM_COUNT; ++i) {
				lbs [i] = Finder.findChild<UILabel> (transform, string.Format ("Container_0/ContainerButton/Btn{0}/Label", i + 1));
				lbs [i].text = Languages.instance.find ("STAGE_LABEL_READY_ITEMBUY");
			}
		}

		/// <summary>
		/// Must run after _productId is filled, because each slot's viewer is given the id at the
		/// same index. The close button and all three buy buttons share one click handler.
		/// </summary>
		private void _windowSetting ()
		{
			// 닫기 버튼 이벤트 연결.
			_btnClose = Finder.findChild<ButtonForNGUI> (transform, "Container_0/WindowBase/BtnClose");
			_btnClose.onMouseClick = _onBtnClick;

			// 각 구매 버튼과 이벤트 연결.
			for (int i = 0; i < ITEM_COUNT; ++i) {
				_btnItems [i] = Finder.findChild<ButtonForNGUI> (transform, string.Format ("Container_0/ContainerButton/Btn{0}", i + 1));
				_btnItems [i].onMouseClick = _onBtnClick;
				// Each buy button gets its own BuyProductViewer, which shows the product id of
				// that slot.
				_buyViewer [i] = _btnItems [i].gameObject.AddComponent<BuyProductViewer> ();
				_buyViewer [i].showItem (_productId [i]);
			}
		}

		/// <summary>
		/// Acts only on MOUSE_CLICK and ignores other touch states. The event target is compared
		/// with the stored buttons to choose between close and one of the buy slots.
		/// </summary>
		void _onBtnClick (MouseEvent2D evt)
		{
			TouchState tsType = evt.type;
			switch (tsType) {
			case TouchState.MOUSE_CLICK:
				// 윈도우를 닫는다.
				if (_btnClose == evt.target) {
					_destroy ();
				} else if (_btnItems [0] == evt.target) { // 각 버튼 별 이벤트
					_purchaseIndex = 0;
					_btnItemBuyClick ();
				} else if (_btnItems [1] == evt.target) {
					_purchaseIndex = 1;
					_btnItemBuyClick ();
				} else if (_btnItems [2] == evt.target) {
					_purchaseIndex = 2;
					_btnItemBuyClick ();
				}
				break;
			}
		}


		/// <summary>
		/// Opens an ask dialog whose close callback is _dialogueReceive. Nothing is bought until
		/// that callback sees ok.
		/// </summary>
		void _btnItemBuyClick ()
		{
			WindowParam param = new WindowParam ();
			param ["msg"] = Languages.instance.find ("PRODUCT_BUY");
			param.onClose = _dialogueReceive;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgAskDialog (param);
		}

		void _dialogueReceive (BaseModel m)
		{
			// A false or missing ok value skips the purchase, so no request is sent.
			if (System.Convert.ToBoolean (m ["ok"])) {
				_itemPurchase ();
			}
		}
		
		void _itemPurchase ()
		{
			var http = new Http ();
			// Sends the id of the slot chosen before the dialog; for example, a click on Btn2
			// sends _productId[1].
			http.addParam (new STProductReceive () {
				productId = _productId [_purchaseIndex]
			});
			http.send ("shop/purchase", "get", _onResponseShopReceive);
		}
		
		/// <summary>
		/// There are three outcomes. Code 200 with msg SUCCESS credits the first purchase result to
		/// the inventory and shows the success dialog. Code 200 with any other msg shows nothing.
		/// Any other code shows the failure dialog.
		/// </summary>
		void _onResponseShopReceive (Response res)
		{
			// 성공하면.
			if (res.code == 200) {
				// 성공시
				if (res.msg == "SUCCESS") {
					// success
					Inventory.instance.updateCountPlus (res.result.purchaseResults [0].goodsType, res.result.purchaseResults [0].amount);
					WindowParam param = new WindowParam ();
					param ["msg"] = Languages.instance.find ("BUY_SUCCESS");
					param.aniType = WindowAniType.THREAD_DROP;
					WindowsManager.instance.ShowMsgDialog (param);
				}
			} else {
				WindowParam param = new WindowParam ();
				param ["msg"] = Languages.instance.find ("BUY_FAIL");
				param.aniType = WindowAniType.THREAD_DROP;
				WindowsManager.instance.ShowMsgDialog (param);
			}
		}


		/// <summary>
		/// Shows the heart-purchase success message in the same drop-animated dialog style used for
		/// other results.
		/// </summary>
		public void resultHeartBuy (int index)
		{
			WindowParam param = new WindowParam ();
			param ["msg"] = Languages.instance.find ("BUY_HEART_SUCCESS");
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgDialog (param);
		}

		#endregion
	}
}
