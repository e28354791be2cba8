/*
 * Shows one product offer, passed in as the "product" window parameter, and lets the player buy it
 * or close the window. _onAwake looks up the child widgets by path and points both buttons at
 * _onClickBtn, so it must run before init, whose SetUI writes to those widgets. SetUI fills in the
 * title, texts, price, discount badge and a grid of bundle goods. The grid reuses item objects
 * from earlier calls. A purchase goes either through PMManager for in-app payment or through an
 * HTTP "shop/purchase" request, and both paths end by hiding the window.
 */
using UnityEngine;
using System.Collections.Generic;

using Evrera;
using Evrera.Net;

using Api;

namespace Game
{
	public class UICrm : MonoWindow
	{
		private UILabel _txtTitle;

		private UILabel _txtProdName;

		private UILabel _txtProdDesc;

		private UILabel _txtLimited;

		private UILabel _txtInfoInApp;

		private UISprite _spSaleIcon;

		private UILabel _txtSale;

		private UICrmItemCtrl _crmCtrl;

		private UIGrid _grid;

		private UICrmItem _gridItem;

		private List<UICrmItem> _listItemObj = new List<UICrmItem> ();

		private ButtonForNGUI _btnClose;

		private ButtonForNGUI _btnBuy;

		private UILabel _txtBuyCost;

		private UILabel _txtOrigin;

		private UISprite _spBuyCostIcon;

		private STProduct _product;

		public UICrm ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			initInstances ();
		}

		public override void init ()
		{
			base.init ();

			_product = param ["product"] as STProduct;

			SetUI ();

			_initialized = true;
		}

		private void initInstances ()
		{
			// Only the title label is kept if it is already assigned; every other widget reference
			// is looked up again on each call.
			if (_txtTitle == null) {
				_txtTitle = Finder.findChild<UILabel> (transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
			}

			_txtProdName = Finder.findChild<UILabel> (transform, "txtProdName");
			_txtProdDesc = Finder.findChild<UILabel> (transform, "txtProdDesc");
			_txtLimited = Finder.findChild<UILabel> (transform, "txtlimited");
			_txtInfoInApp = Finder.findChild<UILabel> (transform, "txtcancel");

			_spSaleIcon = Finder.findChild<UISprite> (transform, "btnPurchase/spSale");
			_txtSale = Finder.findChild<UILabel> (transform, "btnPurchase/spSale/txtDiscount");

			_btnClose = Finder.findChild<ButtonForNGUI> (transform, "foundation/btnClose");
			_btnClose.onMouseClick = _onClickBtn;

			_btnBuy = Finder.findChild<ButtonForNGUI> (transform, "btnPurchase");
			_btnBuy.onMouseClick = _onClickBtn;
			_txtBuyCost = Finder.findChild<UILabel> (transform, "btnPurchase/table/label");
			_txtOrigin = Finder.findChild<UILabel> (transform, "btnPurchase/txtOrigin");
			_spBuyCostIcon = Finder.findChild<UISprite> (transform, "btnPurchase/table/icon");

			_grid = Finder.findChild<UIGrid> (transform, "grid_item_pos");
			// A template item inside the grid. setItem clones it for each bundle entry, and the
			// template itself is never shown.
			_gridItem = Finder.findChild<UICrmItem> (_grid.transform, "item_form");
		}

		/// <summary>
		/// Fills grid slot nIdx. An existing pooled item is reused and shown again; otherwise the
		/// template is cloned. For example, with 2 pooled items and 3 bundle goods, slots 0 and 1
		/// are reused and slot 2 is cloned.
		/// </summary>
		private void setItem (int nIdx, STGoodsList prod)
		{
			// The template is hidden on every call so it never appears as an extra entry beside
			// the clones.
			_gridItem.gameObject.SetActive (false);

			if (nIdx < _listItemObj.Count) {
				_listItemObj [nIdx].gameObject.SetActive (true);
				_listItemObj [nIdx].SetModes (prod);
			} else {
				GameObject _itemObj = Instantiate (_gridItem.gameObject) as GameObject;
				// The clone is reparented under the grid, then its local transform is reset so it
				// starts at the grid origin with unit scale.
				_itemObj.transform.SetParent (_grid.transform);
				_itemObj.transform.localScale = Vector3.one;
				_itemObj.transform.localRotation = Quaternion.identity;
				_itemObj.transform.localPosition = Vector3.zero;

				UICrmItem comp = _itemObj.GetComponent <UICrmItem> ();
				comp.SetModes (prod);
				// Adding the clone to the pool lets a later SetUI reuse it instead of
				// instantiating again.
				_listItemObj.Add (comp);
			}
		}

		public void SetUI ()
		{
			// The title lookup key is the product id with every "PCRM" removed, e.g. "PCRM12"
			// becomes "12".
			string strTitleIndex = _product.productId.Replace ("PCRM", string.Empty);
			_txtTitle.text = Languages.instance.findCrmTitle (strTitleIndex);
			_txtProdName.text = Languages.instance.findCrmName (_product.goodsType);
			_txtProdDesc.text = Languages.instance.findCrmDesc (_product.goodsType);
			_txtLimited.text = Languages.instance.find ("CRM_ONLY");
			_txtInfoInApp.text = Languages.instance.find ("CRM_REFUND");

			_spBuyCostIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod (_product.purchaseMethod, _product.currency);

			// Decimals are shown only when the price has a fractional part. For example, 4.99
			// leaves 0.99 above zero, so the "N" format is used (two decimals by default); 1000
			// leaves 0, so "N0" prints it with group separators and no decimals.
			int iDiscounted = (int)_product.discountedPrice;
			float fDiscounted = _product.discountedPrice - iDiscounted;
			if (0 < fDiscounted)
				_txtBuyCost.text = _product.discountedPrice.ToString ("N");
			else
				_txtBuyCost.text = _product.discountedPrice.ToString ("N0");
			
			// The refund notice is visible only for in-app purchases.
			_txtInfoInApp.enabled = _product.purchaseMethod == ((int)PurchaseMethod.IAP) ? true : false;

			// A rate of zero or below also hides the struck-through original price.
			if (_product.discountRate <= 0)
			{
				_txtSale.text = string.Empty;
				// 할인율 없을시
				_spSaleIcon.gameObject.SetActive (false);
				_txtOrigin.gameObject.SetActive (false);
			}
			else
			{
				_txtSale.text = _product.discountRate + "%";
				_spSaleIcon.gameObject.SetActive (true);
				_txtOrigin.gameObject.SetActive (true);
				// The original price uses the same whole-number test as the discounted price
				// above.
				int iPrice = (int)_product.price;
				float fPrice = _product.price - iPrice;
				if (0 < fPrice)
					_txtOrigin.text = _product.price.ToString ("N");
				else
					_txtOrigin.text = _product.price.ToString ("N0");
			}

			// Every pooled item is hidden first, so items left from a product with more bundle
			// goods do not stay visible.
			for (int i = 0; i < _listItemObj.Count; i ++)
			{
				_listItemObj [i].gameObject.SetActive (false);
			}

			for (int i = 0; i < _product.bundleGoods.Length; i ++)
			{
				setItem (i, _product.bundleGoods [i]);
			}
		}

		// 인앱 결제
		private void BuyInAppCrm ()
		{
			// On success, null is passed to _onResBuyItem, which skips the success dialog and only
			// hides. On failure the window hides directly.
			BaseSingleton<PMManager>.Instance.OnPurchase (_product, new SelleDor.Unity.PPEventHandler (delegate(string msg) {
				_onResBuyItem (null);
			}, delegate(string msg) {
				hide ();
			}
			));
		}
		private void _onClickBtn (MouseEvent2D evt)
		{
			// The clicked button is found by comparing the event target with the stored button
			// references.
			if (evt.target == _btnBuy) {

				// 인앱결제
				if (_product.purchaseMethod == ((int)PurchaseMethod.IAP)) {
					BuyInAppCrm ();
				} else {
					Http http = new Http ();
					http ["productId"] = _product.productId;

					http.send ("shop/purchase", "get", _onResBuyItem);
				}
			} else if (evt.target == _btnClose) {
				hide ();
			}
		}

		private void _onResBuyItem (Api.Response res)
		{
			// A dialog appears only for a non-null response with code 200; the window hides in
			// every case.
			if (res != null) {
				if (res.code == 200) {
					WindowParam winParam = new WindowParam ();
					winParam ["msg"] = Languages.instance.findCrmName (_product.goodsType) + Languages.instance.find ("BUY_SUCCESS");
					winParam.aniType = WindowAniType.THREAD_DROP;
					WindowsManager.instance.ShowMsgDialog (winParam);

				}
			}
			hide ();
		}

		private void onCLoseCheckDialog (BaseModel m)
		{
			hide ();
		}

	}
}
