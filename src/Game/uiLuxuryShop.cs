/*
 * Lists luxury-shop products in a two-column vertical endless scroll view and sends a tapped
 * product to a confirmation window. init localises the labels, picks a route from the param, then
 * requests shop/product/luxury, and the response fills the scroll view. With a partnerGameFriend
 * in the param the route is CouplePropose; otherwise it is LuxuryShop. In the couple route a
 * purchase chains into the couple confirmation, and a confirmed couple request closes this window.
 * Each grid cell is a GridItemRing showing name, lifetime, price, currency icon and the amount
 * already owned.
 */
using UnityEngine;
using Evrera.Net;
using Api;
using System;
using Evrera;

namespace Game {
	public class UILuxuryShop : MonoWindow {

		/// <summary>
		/// Price label widths: the narrower one is used while the owned-amount badge sits beside
		/// the price, and the wider one when the badge is hidden.
		/// </summary>
		private static readonly int HAS_ITEM_PRICE_WIDTH = 110;
		private static readonly int NOT_HAS_ITEM_PRICE_WIDTH = 140;

		/// <summary>
		/// Read by GridItemRing so its particle effect can sort one above the scroll view.
		/// </summary>
		public int scrollViewSortingOrder { get { return _scrollview.sortingOrder; } }

		// widgets
		ButtonForNGUI _btnClose;
		ButtonForNGUI _btnQuestion;
		EndlessScrollView2 _scrollview;

		/// <summary>
		/// Set by _initRouteType on every init and read by the tap and close callbacks.
		/// </summary>
		RouteType _routeType;
		STGameFriend _partnerGameFriend;

		enum RouteType {
			LuxuryShop,
			CouplePropose,
		}

		protected override void _onAwake() {

			base._onAwake();

			// find widgets
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "BG/btnClose");
			_btnClose.onMouseClick = _onCloseBtn;


			_btnQuestion = Finder.findChild<ButtonForNGUI>(transform, "BG/btnQuestion");
			_btnQuestion.onMouseClick = _onQuestionBtn;

			_scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
			_scrollview.padding = -65;
			_scrollview.itemNumsPerLine = 2;
			_scrollview.cellSpaceX = 300f;
			_scrollview.cellSpaceY = 285f;
			_scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
			// Cells are built as GridItemRing copies of the itemOrigin template. The template
			// itself is hidden so that only the copies appear.
			_scrollview.itemType = typeof(GridItemRing);
			_scrollview.itemOrigin = Finder.findChild(_scrollview.transform, "grid/itemOrigin");
			_scrollview.itemOrigin.gameObject.SetActive(false);
			// Cells forward taps here, passing their model.
			_scrollview.callFromGridItem = _callFromGridItem;
		}

		private void _callFromGridItem(BaseModel m) {
			STProduct product = m as STProduct;
			if (product == null) {
				return;
			}
			// In the couple route, a product the player owns none of goes to the buy window first,
			// and only an owned product opens the couple window directly. In the shop route every
			// tap opens the buy window.
			if (_routeType == RouteType.LuxuryShop || Player.instance.getOwnGoodsAmount(product.goodsType) == 0
			) {
				_openUILuxuryShopBuy(product);
			}
			else if (_routeType == RouteType.CouplePropose) {
				_openUILuxuryShopCouple(product);
			}
		}

		private void _openUILuxuryShopBuy(STProduct product) {
			var param = new WindowParam();
			param.onClose = _onCloseBuyConfirm;
			param.aniType = WindowAniType.POP;
			param["product"] = product;
			// The route type travels in the param so the buy window knows which flow opened it.
			param["type"] = _routeType;
			WindowsManager.instance.show<UILuxuryShopBuy>("storyworld/ui_luxuryShopConfirm", param, true);
		}

		private void _openUILuxuryShopCouple(STProduct product) {
			var param = new WindowParam();
			param.onClose = _onCloseCoupleConfirm;
			param.aniType = WindowAniType.POP;
			param["product"] = product;
			param["partnerGameFriend"] = _partnerGameFriend;
			WindowsManager.instance.show<UILuxuryShopCouple>("storyworld/ui_luxuryShopConfirm", param, true);
		}

		#region callback
		private void _onCloseBuyConfirm(BaseModel m) {
			// Convert.ToBoolean(null) is false. A window closed without setting ok, such as by
			// cancel or close, therefore ends here with nothing refreshed.
			if (!Convert.ToBoolean(m["ok"])) {
				return;
			}
			// Resyncs the grid so owned amounts and badges reflect the purchase.
			_scrollview.sync();
			if (_routeType == RouteType.CouplePropose) {
				// m carries the product key that _openUILuxuryShopBuy put into the param, so the
				// couple window opens for the product just bought.
				var product = m["product"] as STProduct;
				if (product == null) {
					return;
				}
				_openUILuxuryShopCouple(product);
			}
		}

		private void _onCloseCoupleConfirm(BaseModel m) {
			if (!Convert.ToBoolean(m["ok"])) {
				return;
			}
			_scrollview.sync();
			// Once a couple request has been confirmed, the shop itself closes too.
			hide();
		}

		private void _onQuestionBtn(MouseEvent2D evt) {
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.POP;
			WindowsManager.instance.show<UICoupleDescription>("ui/ui_coupleDescription", param);
		}

		private void _onCloseBtn(MouseEvent2D evt) {
			this.hide();
		}
		#endregion

		//----------------------------public-------------------------/
		//----------------------------private------------------------/
		private void _initLocalize() {
			var title = Finder.findChild<UILabel>(transform, "BG/etc/SpWindowTitleL/Label");
			title.text = Languages.instance.find("LUXURY_SHOP_TITLE");
			// Fills three tip labels: i = 0..2 gives paths BG/tipLabel 1 to BG/tipLabel 3 and keys
			// LUXURY_SHOP_TIP_1 to LUXURY_SHOP_TIP_3.
			for (int i = 0; i < 3; i++) {
				string path = string.Format("BG/tipLabel {0}", i + 1);
				var tipLabel = Finder.findChild<UILabel>(transform, path);
				tipLabel.text = Languages.instance.find("LUXURY_SHOP_TIP_" + (i + 1));
			}
		}
		#region View
		#region Init
		public override void init() {
			base.init();
			_initLocalize();
			_initRouteType();
			// The list request goes last because its response is what sets _initialized.
			_reqLuxuryShopList();
		}

		private void _initRouteType() {
			// No param, or a param without partnerGameFriend, means the plain shop route.
			if (param == null || param["partnerGameFriend"] == null) {
				_routeType = RouteType.LuxuryShop;
				return;
			}
			_partnerGameFriend = param["partnerGameFriend"] as STGameFriend;
			_routeType = RouteType.CouplePropose;
		}

		#region ReqTest
		private void _reqLuxuryShopList() {
			var http = new Http();
			http.send("shop/product/luxury", "get", _onLoadLuxuryShopList);
		}

		private void _onLoadLuxuryShopList(Response res) {
			// With no products the grid stays empty and _initialized stays false.
			if( res.result.products == null ) return;

			_scrollview.setModels(res.result.products);
			// display(0) draws starting from the first model.
			_scrollview.display(0);
			_initialized = true;
		}
		#endregion
		#endregion

		private class GridItemRing : GridItemBase2 {
			// widgets
			UILabel _txtName;
			UILabel _txtDays;
			ButtonForNGUI _btnBuy;
			UISprite _spBuyIcon;
			UILabel _txtBuyPrice;
			GameObject _objAmountBg;
			UILabel _txtAmount;
			UISprite _spIcon;
			UILuxuryShop _luxuryShop;
			UnityEngine.ParticleSystem _psTwinkle;

			STProduct _product;

			protected override void _onAwake() {
				base._onAwake();

				_txtName = Finder.findChild<UILabel>(transform, "txtName");
				_txtDays = Finder.findChild<UILabel>(transform, "txtDay");
				_btnBuy = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
				_btnBuy.onMouseClick = _onBuyBtn;
				_spBuyIcon = Finder.findChild<UISprite>(_btnBuy.transform, "spIcon");
				_txtBuyPrice = Finder.findChild<UILabel>(_btnBuy.transform, "txtPrice");
				_objAmountBg = Finder.findChild(_btnBuy.transform, "amountBg").gameObject;
				_txtAmount = Finder.findChild<UILabel>(_objAmountBg.transform, "txtAmount");
				_spIcon = Finder.findChild<UISprite>(transform, "spIcon");
				// mother is the owning window. If it has no UILuxuryShop component, the particle
				// sorting in display is skipped.
				_luxuryShop = mother.GetComponent<UILuxuryShop>();
				_psTwinkle = Finder.findChild<UnityEngine.ParticleSystem>(_spIcon.transform, "Shop_TwinkleEffect");
			}

			private void _onBuyBtn(MouseEvent2D evt) {
				if (callFromGridItem != null) {
					// Passes this cell's model on to UILuxuryShop._callFromGridItem.
					callFromGridItem(param);
				}
			}
			public override void display() {
				// Relies on _onSetModel having stored _product first. If the item row or ring meta
				// is missing, it returns and the cell keeps whatever it showed before.
				MCsvItem ring = ProductInspector.instance.findItemRow(_product.goodsType);
				if (ring == null) {
					return;
				}
				var ringMeta = GameMetaData.instance.findRingMeta(_product.goodsType);
				if (ringMeta == null) {
					return;
				}
				_txtName.text = ring.name;
				// For expireDays 30 this reads "30 days".
				_txtDays.text = ringMeta.expireDays.ToString() + " days";
				_spBuyIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(_product.purchaseMethod, string.Empty);
				_spBuyIcon.MakePixelPerfect();
				// The sprite is first set to its pixel-perfect size, then scaled to 80 percent of
				// it.
				_spBuyIcon.transform.localScale = Vector3.one * 0.8f;
				_txtBuyPrice.text = _product.price.ToString();
				_updateHasGoods();
				_spIcon.spriteName = ring.imgcode;
				_spIcon.MakePixelPerfect();

				if (_luxuryShop != null) {
					LayerManager.ChangeSortingLayer(_psTwinkle, LayerManager.SortingLayers.Window, _luxuryShop.scrollViewSortingOrder + 1);
				}
			}

			private void _updateHasGoods() {
				// Owning 2 shows the badge with "2" and a 110-wide price; owning 0 hides the badge
				// and widens the price to 140.
				if (Player.instance.getOwnGoodsAmount(_product.goodsType) > 0) {
					_txtBuyPrice.width = HAS_ITEM_PRICE_WIDTH;
					_objAmountBg.SetActive(true);
					_txtAmount.text = Player.instance.getOwnGoodsAmount(_product.goodsType).ToString();
				} else {
					_txtBuyPrice.width = NOT_HAS_ITEM_PRICE_WIDTH;
					_objAmountBg.SetActive(false);
				}
			}

			protected override void _onSetModel() {
				// Caches the model as a product for display and _updateHasGoods.
				_product = param as STProduct;
			}
		}

		#endregion
	}
}
