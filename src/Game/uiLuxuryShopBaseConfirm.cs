/*
 * Shared base for the two luxury-shop confirmation windows. _onAwake finds the common widgets.
 * init reads the product from the param, looks up its item row and ring metadata, and fills the
 * icon, name, lifetime and two description lines. Subclasses toggle the buy or couple section and
 * fill _txtDetailDesc after calling base.init, reading the _product and itemName it has set.
 */
using UnityEngine;
using Evrera;
using Api;

namespace Game {
	public abstract class UILuxuryShopBaseConfirm : MonoWindow {

		/// <summary>
		/// Reads back the label text, which init sets to the item row's name.
		/// </summary>
		protected string itemName { get { return _txtItemName.text; } }

		// widgets
		ButtonForNGUI _btnClose;
		protected UILabel _txtTitle;
		protected GameObject _objBuy;
		protected GameObject _objCouple;

		UISprite _spItemIcon;
		UILabel _txtItemName;
		UILabel _txtItemDay;
		UILabel _txtMultiDesc;
		UILabel _txtSendDesc;
		protected UILabel _txtDetailDesc;

		protected STProduct _product;

		protected override void _onAwake() {
			base._onAwake();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/btnClose");
			_btnClose.onMouseClick = _onCloseBtn;

			_txtTitle = Finder.findChild<UILabel>(transform, "Container_0/BG/spWindowTitleL/txtTitle");
			_objBuy = Finder.findChild(transform, "Container_0/buy").gameObject;
			_objCouple = Finder.findChild(transform, "Container_0/couple").gameObject;
			_spItemIcon = Finder.findChild<UISprite>(transform, "Container_0/itemDesc/spIcon");
			_txtItemName = Finder.findChild<UILabel>(transform, "Container_0/itemDesc/txtName");
			_txtItemDay = Finder.findChild<UILabel>(transform, "Container_0/itemDesc/txtDay");
			_txtMultiDesc = Finder.findChild<UILabel>(transform, "Container_0/itemDesc/desc/multi");
			_txtSendDesc = Finder.findChild<UILabel>(transform, "Container_0/itemDesc/desc/send");
			_txtDetailDesc = Finder.findChild<UILabel>(transform, "Container_0/detailDesc/txt");
		}
		#region callback
		private void _onCloseBtn(MouseEvent2D evt) {
			hide();
		}
		#endregion
		#region View
		#region Init
		public override void init() {
			base.init();
			// Each early return leaves _initialized false and the labels unfilled. _product stays
			// set once the cast succeeds, even if a later lookup fails.
			if (param == null || param["product"] == null) {
				return;
			}
			_product = param["product"] as STProduct;
			if (_product == null) {
				return;
			}
			MCsvItem ring = ProductInspector.instance.findItemRow(_product.goodsType);
			if (ring == null) {
				return;
			}
			STRingMeta ringMeta = GameMetaData.instance.findRingMeta(_product.goodsType);
			if (ringMeta == null) {
				return;
			}
			_spItemIcon.spriteName = ring.imgcode;
			_spItemIcon.MakePixelPerfect();
			_txtItemName.text = ring.name;
			_txtItemDay.text = ringMeta.expireDays.ToString() + " days";
			// freeCooperationPlay and freePostSendCount are passed as format arguments to the
			// localised strings.
			_txtMultiDesc.text = Languages.instance.find("LUXURY_SHOP_CONFIRM_DEFAULT_ITEM_DESC_MULTI", ringMeta.freeCooperationPlay);
			_txtSendDesc.text = Languages.instance.find("LUXURY_SHOP_CONFIRM_DEFAULT_ITEM_DESC_SEND", ringMeta.freePostSendCount);
			_initialized = true;
		}
		#endregion
		#endregion
	}
}
