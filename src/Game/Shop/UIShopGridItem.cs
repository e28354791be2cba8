/*
 * Base shop grid cell for one STProduct: it shows the bonus rate, total amount, icon and price,
 * tints alternate rows, and asks for confirmation before a purchase. _onAwake resolves the widgets
 * once, _onSetModel stores the product and display draws it. Subclasses override _getTxtPrice,
 * _disPlayIcon and _onClickBtnBuy to change those parts. The confirmation text depends on the
 * product's "category" entry, and a confirmed dialog passes param, with an itemName added, to
 * callFromGridItem.
 */
using System;
using Api;
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game.Shop
{
	public class UIShopGridItem : GridItemBase2
	{
		protected STProduct _product;
		protected UILabel _txtBonusRate;
	    protected UILabel _txtAmount;
	    private UILabel _txtPrice;
	    protected UISprite _spIcon = null;
	    protected UISprite _sprPurchaseMathod;
		ButtonForNGUI _btnBuy;

		/// <summary>
		/// Guards _onAwake, so a repeated call neither reruns base setup nor clears _product.
		/// </summary>
		bool _init = false;
		private UISprite _spBG;
		private Color _originBgColor;

		protected override void _onAwake()
		{
			if (_init)
				return;
			
			base._onAwake();

			_spIcon = Finder.findChild<UISprite>(transform, "icon");
		    _txtAmount = Finder.findChild<UILabel>(transform, "txtAmount");
			_txtBonusRate = Finder.findChild<UILabel>(transform, "bonusRate/txt");
			_btnBuy = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
			_txtPrice = Finder.findChild<UILabel>(_btnBuy.transform, "txtPrice");
			_sprPurchaseMathod = Finder.findChild<UISprite>(_btnBuy.transform, "txtPrice/Sprite");
			_btnBuy.onMouseClick = _onClickBtnBuy;
			_spBG = Finder.findChild<UISprite>(transform, "spBG");
			// The prefab's background color is saved so odd rows can restore it after even rows
			// were tinted.
			_originBgColor = _spBG.color;
			
			_product = null;
		    _init = true;
		}

		protected override void _onSetModel()
		{
			_product = param as STProduct;
		}

		public override void display()
		{
            int nRate = 0;

            // With no product, including a model that was not an STProduct, display leaves the
            // cell as it is.
            if (null == _product)
				return;

            nRate = _product.bonusRate;

            if (Player.instance.profile != null)
            {
                // The luck bonus is added only when the player has a profile. Example: bonusRate
                // 10 plus luckBonusRate 5 shows "+15%".
                nRate += _product.luckBonusRate;
            }

            if (nRate > 0)
            {
                // The whole bonus badge, the label's parent, is shown or hidden, not only the
                // text.
                _txtBonusRate.transform.parent.gameObject.SetActive(true);
                _txtBonusRate.text = "+" + nRate.ToString() + "%";
            }
            else
            {
                _txtBonusRate.transform.parent.gameObject.SetActive(false);
            }

		    int nAmount = _product.totalGoodsAmount;
		    _txtAmount.text = "x " + nAmount.ToString("N0");

			_disPlayIcon();
            _txtPrice.text = _getTxtPrice();

			// Even modelIndex rows get a light cream tint; odd rows get the saved original color
			// back.
			if (modelIndex % 2 == 0)
			{
				_spBG.color = new Color(255f/255f, 235f/255f, 204f/255f);
			}
			else
			{
				_spBG.color = _originBgColor;
			}
		}

		protected virtual string _getTxtPrice()
		{
			return _product.price.ToString();
		}
		
		protected virtual void _disPlayIcon()
		{
			MCsvProduct mProduct = ProductInspector.instance.findProductInfo(_product.productId);
			_spIcon.spriteName = mProduct.imgCode;
		}

		protected virtual void _onClickBtnBuy(MouseEvent2D evt)
		{
			WindowParam winParam = new WindowParam();
			winParam["msg"] = _getBuyAskMsg();
			winParam["attachEmergency"] = "use";
			winParam.aniType = WindowAniType.POP;
			winParam.onClose = _onCloseAskBuy;
			WindowsManager.instance.ShowMsgAskDialog(winParam);
		}

		/// <summary>
		/// Builds the confirmation text from the product's category and also stores an itemName in
		/// param for the purchase handler. Heart, Coin and Diamond use SHOP_ASK with the item name
		/// and total amount; DailyDeals use SUIT_BUY, and for non-character goods an item exchange
		/// line comes first.
		/// </summary>
		string _getBuyAskMsg()
		{
			var c = _product["category"] as UIShop.Category?;
			// The nullable cast is null when the category entry is missing or holds another type,
			// which leads to the error below.
			if (c != null)
			{
				var category = (UIShop.Category) c;
				switch (category)
				{
					case UIShop.Category.Heart:
						param["itemName"] = "소세지 " + _product.totalGoodsAmount;
						return string.Format(Languages.instance.find("SHOP_ASK"), Languages.instance.findItemName(_product.goodsType), _product.totalGoodsAmount);
					case UIShop.Category.Coin:
						param["itemName"] = "코인 " + _product.totalGoodsAmount;
						return string.Format(Languages.instance.find("SHOP_ASK"), Languages.instance.findItemName(_product.goodsType), _product.totalGoodsAmount);
					case UIShop.Category.Diamond:
						param["itemName"] = "다이아몬드 " + _product.totalGoodsAmount;
						return string.Format(Languages.instance.find("SHOP_ASK"), Languages.instance.findItemName(_product.goodsType), _product.totalGoodsAmount);
					case UIShop.Category.DailyDeals:
						string strArg = string.Empty;
						// A character deal is named from the character enum; other goods take
						// their name and value from the item table.
						if (_product.goodsType == "CH1001" )
						{
							EnumCharacter enumCharacter = (EnumCharacter)(_product.character);
							param["itemName"] = Languages.instance.findCharacterName(enumCharacter.ToString());
						}
						else
						{
							MCsvItem mCsvItem = ProductInspector.instance.findItemRow(_product.goodsType);
							param["itemName"] = mCsvItem.name;
							strArg = Languages.instance.exchangeItem(_product.goodsType, mCsvItem.value) + "\n\n";
						}
						return strArg + string.Format(Languages.instance.find("SUIT_BUY"), param["itemName"]);
					default:
						break;
				}
			}

			// Reached for a missing category or one not handled above, in which case the dialog
			// receives a null message.
			MonoConsole.error("invaild type category");
			return null;
		}

		void _onCloseAskBuy(BaseModel m)
		{
			if (Convert.ToBoolean(m["ok"]))
			{
				// The callback is optional; without a listener a confirmed purchase does nothing
				// further.
				if (null != callFromGridItem)
					callFromGridItem(param);
			}
		}
	}
}
