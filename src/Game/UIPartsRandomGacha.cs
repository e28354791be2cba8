/*
 * Sets up the parts random-gacha dialog, whose OK button shows either a coupon or a price.
 * _onAwake caches the button's price and coupon children. init then calls _initGachaButton, which
 * checks for owned parts-gacha coupons. With no coupons it shows the parts product's price and
 * currency icon, and with coupons it shows the coupon icon and count instead.
 */
using Api;
using Game;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// UI parts random gacha.
	/// </summary>
	public class UIPartsRandomGacha : Dialogue2ButtonWindow
	{
		private UILabel 		_txtGachaPrice;
		private UISprite        _spGachaIcon;

		private GameObject		_objCoupon;
		private UILabel			_txtCouponAmount;
		private UISprite		_spCouponIcon;

		/// <summary>
		/// Initializes the instances.
		/// </summary>
		protected override void _onAwake ()
		{
			base._onAwake ();
			
			_txtGachaPrice					= Finder.findChild<UILabel>(transform, "btnOK/txtPrice");
			_spGachaIcon					= Finder.findChild<UISprite>(transform, "btnOK/spIconPrice");

			_objCoupon						= Finder.findChild(transform, "btnOK/Coupon").gameObject;
			_txtCouponAmount				= Finder.findChild<UILabel>(_objCoupon.transform, "txtAmount");
			_spCouponIcon					= Finder.findChild<UISprite>(_objCoupon.transform, "spIcon");
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public override void init ()
		{
			base.init ();
			
			_initGachaButton();

			_initialized = true;
		}

		/// <summary>
		/// Initializes the gacha button.
		/// </summary>
		private void _initGachaButton()
		{
			STGoodsList listOfCoupon = Player.instance.GetOwnCoupon(CouponItemType.Coupon_PartsGacha);
			
			// A null list means no coupon, so the button charges the product price.
			if(listOfCoupon == null)
			{
				_objCoupon.SetActive(false);
				_txtGachaPrice.gameObject.SetActive(true);
				_spGachaIcon.gameObject.SetActive(true);
				
				STProduct PriveInfo		= ProductInspector.instance.GetCharacterShopProductInfo (CharacterShopProductType.CharacterShop_Parts);
				_txtGachaPrice.text 	= PriveInfo.price.ToString();
				_spGachaIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod (PriveInfo.purchaseMethod);
			}
			else
			{
				_objCoupon.SetActive(true);
				_txtGachaPrice.gameObject.SetActive(false);
				_spGachaIcon.gameObject.SetActive(false);
				
				MCsvItem csvData		= ProductInspector.instance.findItemRow(listOfCoupon.goodsType);
				// When no item row exists, the coupon group stays visible but its icon and amount
				// keep their previous values.
				if(csvData == null)
				{
					return;
				}
				_spCouponIcon.spriteName= csvData.imgcode;
				_txtCouponAmount.text	= listOfCoupon.amount.ToString();
			}
		}
	}
}
