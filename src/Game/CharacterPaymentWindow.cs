/*
 * Shows a confirmation window that asks the player to pay for a character upgrade or a skill
 * change. init looks up the labels, sprites and buttons, then fills them from the window's param
 * entries "type", "msg" and "goods". If the player owns a coupon of the matching kind, the button
 * shows the coupon count and icon; otherwise it shows the product's price and purchase-method
 * icon. Either button writes true or false into param["ok"] and hides the window.
 */
using Evrera;
using UnityEngine;

namespace Game
{
	public class CharacterPaymentWindow : MonoWindow
	{
		private UILabel _txtTitle;

		private UILabel _txtValue;

		private Transform normal;

		private UISprite sprIcon;

		private UILabel _txtAmount;

		private UILabel _txtAmount_shadow;

		private Transform coupon;

		private UISprite sprCouponIcon;

		private UILabel _txtCouponAmount;

		private UILabel _txtCouponAmount_shadow;

		protected ButtonForNGUI _btnClose;

		protected ButtonForNGUI _btnPayment;

		public CharacterPaymentWindow()
		{
		}

		public override void init()
		{
			base.init();
			_commonSetting();
			_initialized = true;
		}

		protected override void _onAwake()
		{
			base._onAwake();
		}

		/// <summary>
		/// Child paths are fixed strings, so renaming a child in the prefab leaves the field null
		/// and breaks the later assignments.
		/// </summary>
		private void _commonSetting()
		{
			this._txtTitle = Finder.findChild<UILabel>(base.transform, "TitleBg/titleLabel");
			this._txtValue = Finder.findChild<UILabel>(base.transform, "txtValue");
			this._btnPayment = Finder.findChild<ButtonForNGUI>(base.transform, "btncash");
			this._btnPayment.onMouseEvent = new ButtonForNGUI.__onMouseEvent(this.OnMouseEvent);
			this.normal = Finder.findChild<Transform>(base.transform, "btncash/normal");
			this.sprIcon = Finder.findChild<UISprite>(base.transform, "btncash/normal/iconCash");
			this._txtAmount = Finder.findChild<UILabel>(base.transform, "btncash/normal/txt");
			this._txtAmount_shadow = Finder.findChild<UILabel>(base.transform, "btncash/normal/txtShadow");
			this.coupon = Finder.findChild<Transform>(base.transform, "btncash/coupon");
			this.sprCouponIcon = Finder.findChild<UISprite>(base.transform, "btncash/coupon/iconCash");
			this._txtCouponAmount = Finder.findChild<UILabel>(base.transform, "btncash/coupon/txt");
			this._txtCouponAmount_shadow = Finder.findChild<UILabel>(base.transform, "btncash/coupon/txtShadow");
			this._btnClose = Finder.findChild<ButtonForNGUI>(base.transform, "Button_Close");
			this._btnClose.onMouseEvent = new ButtonForNGUI.__onMouseEvent(this.OnMouseEvent);
			// A type other than UPGRADE or SKILLCHANGE leaves the title text as it was in the
			// prefab.
			if (this.param["type"] != null)
			{
				string str = this.param["type"].ToString();
				if (str == "UPGRADE")
				{
					this._txtTitle.text = Languages.instance.find("CHARACTER_UPGRADE_TITLE");
				}
				else if (str == "SKILLCHANGE")
				{
					this._txtTitle.text = Languages.instance.find("CHARACTER_SKILLCHANGE_TITLE");
				}
			}
			if (this.param["msg"] != null)
			{
				this._txtValue.text = this.param["msg"].ToString();
			}
			// The coupon lookup uses "type", not "goods", so an unknown type leaves coupon null
			// and falls through to the price display.
			if (this.param["goods"] != null)
			{
				string str1 = this.param["type"].ToString();
				Api.STGoodsList coupon = null;
				if (str1 == "UPGRADE")
				{
					coupon = Player.instance.GetOwnCoupon(CouponItemType.Coupon_CharacterUpgrade);
				}
				else if (str1 == "SKILLCHANGE")
				{
					coupon = Player.instance.GetOwnCoupon(CouponItemType.Coupon_SkillChange);
				}
				// Only one of the normal and coupon child groups is active at a time; each branch
				// switches both of them.
				if (coupon != null)
				{
					this.normal.gameObject.SetActive(false);
					this.coupon.gameObject.SetActive(true);
					this._txtCouponAmount.text = string.Format("{0}", coupon.amount);
					this._txtCouponAmount_shadow.text = string.Format("{0}", coupon.amount);
					// The coupon's goodsType selects the item row whose imgcode names the icon
					// sprite, and MakePixelPerfect resizes the sprite to fit that image.
					MCsvItem item = ProductInspector.instance.findItemRow(coupon.goodsType);
					this.sprCouponIcon.spriteName = item.imgcode;
					this.sprCouponIcon.MakePixelPerfect();
				}
				else
				{
					// The as-cast yields null when "goods" holds some other type.
					Api.STProduct sTProduct = this.param["goods"] as Api.STProduct;
					this.normal.gameObject.SetActive(true);
					this.coupon.gameObject.SetActive(false);
					this._txtAmount.text = string.Format("{0}", sTProduct.price);
					this._txtAmount_shadow.text = string.Format("{0}", sTProduct.price);
					this.sprIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(sTProduct.purchaseMethod, string.Empty);
				}
			}
		}

		/// <summary>
		/// Only MOUSE_CLICK events act; Close stores false and Payment stores true under "ok", then
		/// hides the window.
		/// </summary>
		private void OnMouseEvent(MouseEvent2D evt)
		{
			if (evt.target == this._btnClose)
			{
				if (evt.type != TouchState.MOUSE_CLICK)
				{
					return;
				}
				// A new WindowParam is created when none exists, so the "ok" result always has
				// somewhere to be stored.
				if (this.param == null)
				{
					this.param = new WindowParam();
				}
				this.param["ok"] = false;
				Debug.Log("OnMouseEvent ========================== " + this._btnClose);
				this.hide();
			}
			else if (evt.target == this._btnPayment && evt.type == TouchState.MOUSE_CLICK)
			{
				if (this.param == null)
				{
					this.param = new WindowParam();
				}
				this.param["ok"] = true;
				Debug.Log("OnMouseEvent ========================== " + this._btnPayment);
				this.hide();
			}
		}
	}
}
