/*
 * Buy variant of the luxury-shop confirmation: it shows the price and currency icon, and the buy
 * button sends shop/purchase with the productId. After the response a success dialog opens.
 * Closing that dialog writes ok = true into this window's param and hides the window; UILuxuryShop
 * reads that flag to resync and, in the couple route, continue.
 */
using Api;
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game {
	public class UILuxuryShopBuy : UILuxuryShopBaseConfirm {
		// widgets
		ButtonForNGUI _btnCancle;
		ButtonForNGUI _btnBuy;

		UISprite _spPriceIcon;
		UILabel _txtPrice;

		protected override void _onAwake() {
			base._onAwake();

			_objBuy.SetActive(true);
			_objCouple.SetActive(false);

			_txtTitle.text = Languages.instance.find("LUXURY_SHOP_BUY_TITLE");
			_btnCancle = Finder.findChild<ButtonForNGUI>(_objBuy.transform, "btnCancle");
			_btnCancle.onMouseClick = _onCancleBtn;
			_btnBuy = Finder.findChild<ButtonForNGUI>(_objBuy.transform, "btnBuy");
			_btnBuy.onMouseClick = _onBuyBtn;
			_spPriceIcon = Finder.findChild<UISprite>(_btnBuy.transform, "spIcon");
			_txtPrice = Finder.findChild<UILabel>(_btnBuy.transform, "Label");
		}

		#region callback
		private void _onCancleBtn(MouseEvent2D evt) {
			// Closing this way leaves ok unset, which the shop treats as not confirmed.
			hide();
		}
		private void _onBuyBtn(MouseEvent2D evt) {
			var http = new Http();
			http["productId"] = _product.productId;
			http.send("shop/purchase", "get", _onLoadBuy);
		}

		/// <summary>
		/// The response is not inspected; reaching this callback is enough to show the success
		/// dialog.
		/// </summary>
		private void _onLoadBuy(Response m) {
			var param = new WindowParam();
			param["msg"] = Languages.instance.find("BUY_SUCCESS");
			param.aniType = WindowAniType.POP;
			param.onClose = _onCloseConfim;
			WindowsManager.instance.ShowMsgDialog(param);
		}

		private void _onCloseConfim(BaseModel m) {
			param["ok"] = true;
			hide();
		}
		#endregion
		#region View
		#region Init
		public override void init() {
			base.init();
			// Format arguments: {0} item name, {1} currency name for the purchase method, {2}
			// price.
			_txtDetailDesc.text = string.Format(Languages.instance.find("LUXURY_SHOP_BUY_DESC"), itemName, ProductInspector.instance.GetLanguageByPurchaseMethod(_product.purchaseMethod), _product.price);
			_spPriceIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(_product.purchaseMethod, string.Empty);
			_txtPrice.text = _product.price.ToString();
		}
		#endregion
		#endregion
	}
}
