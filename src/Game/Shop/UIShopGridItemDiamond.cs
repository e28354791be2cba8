/*
 * Shop cell for diamond packs that, after the base display, replaces the plain amount with a bonus
 * panel when the pack has bonus diamonds, sets a currency sprite and formats the discounted price.
 * It points the inherited _txtBonusRate at a label inside its own bonus panel. Base display
 * therefore writes into that label first, and this override then hides its parent and sets the
 * panel's visibility itself. Currency placement rectangles follow the platform: dollar on iOS, won
 * elsewhere.
 */
using UnityEngine;

namespace Game.Shop
{

    public class UIShopGridItemDiamond : UIShopGridItem
    {
        /// <summary>
        /// Immutable set of four edge offsets; wonRect and dollarRect build a new instance on each
        /// access.
        /// </summary>
        class AnchorRect
        {

            public readonly int left;
            public readonly int right;
            public readonly int bottom;
            public readonly int top;

            public AnchorRect(int left, int right, int bottom, int top)
            {
                this.left = left;
                this.right = right;
                this.bottom = bottom;
                this.top = top;
            }
        }
        
        GameObject _objBonus;
        UILabel _txtBonus;
        UILabel _txtOriginAmount;
        UILabel _txtTotalAmount;
        enum CurrencyType
        {
            Won,
            Dollar,
        }

        AnchorRect wonRect
        {
            get { return new AnchorRect(-47, -5, 0, 1); }
        }

        AnchorRect dollarRect
        {
            get { return new AnchorRect(-37, -5, -4, 4); }
        }

        CurrencyType currencyType
        {
            get
            {
                // iOS maps to Dollar; every other OS maps to Won.
                return (GameConfig.os == OSType.IOS ? CurrencyType.Dollar : CurrencyType.Won);
            }
        }

        protected override void _onAwake()
        {
            base._onAwake();

            _objBonus = Finder.findChild(transform, "bonus").gameObject;
            _txtBonus = Finder.findChild<UILabel>(_objBonus.transform, "txtBonus");
            _txtBonusRate = Finder.findChild<UILabel>(_objBonus.transform, "txtBonusRate");
            _txtOriginAmount = Finder.findChild<UILabel>(_objBonus.transform, "txtOriginAmount");
            _txtTotalAmount = Finder.findChild<UILabel>(_objBonus.transform, "txtTotalAmount");
        }

        public override void display()
        {
            base.display();

            _txtBonusRate.transform.parent.gameObject.SetActive(false);

            // With no bonus the plain amount label is shown. Otherwise the panel shows the rate,
            // base amount and total, e.g. a rate of 10 appears as "+ 10 %".
            if (_product.bonusAmount == 0)
            {
                _txtAmount.gameObject.SetActive(true);
                _objBonus.SetActive(false);
            }
            else
            {
                _txtAmount.gameObject.SetActive(false);
                _objBonus.SetActive(true);

                _txtBonusRate.text = string.Format("+ {0} %", _product.bonusRate.ToString());
                _txtOriginAmount.text = GlobalUtils.numberWithCommas(_product.amount);
                _txtTotalAmount.text = GlobalUtils.numberWithCommas(_product.totalGoodsAmount);
            }

            _disSprPurchaseMathod();
        }

        void _disSprPurchaseMathod()
        {
            // Skipped when the prefab has no purchase-method sprite under the price label.
            if (_sprPurchaseMathod != null)
                _sprPurchaseMathod.spriteName = _getCurrencySpriteName();
        }

        AnchorRect _getCurrencyRect()
        {
            if (currencyType == CurrencyType.Won)
            {
                return wonRect;
            }

            return dollarRect;
        }

        string _getCurrencySpriteName()
        {
            // The sprite name is "crs_" plus the lowercased currency code, e.g. "USD" gives
            // "crs_usd".
            return "crs_" + _product.currency.ToLower();
        }

        /// <summary>
        /// Decimals are shown only when the discounted price has a fractional part. Example: 4.99
        /// is formatted with N, using the culture's default decimals, and 1200 with N0 shows as a
        /// whole number with group separators.
        /// </summary>
        protected override string _getTxtPrice()
        {
            var discountRate = _product.discountedPrice;
            var discountRateInt = (int) _product.discountedPrice;
            float discountRateFloat = discountRate - discountRateInt;

            if (discountRateFloat > 0)
                return _product.discountedPrice.ToString("N");
            else
                return _product.discountedPrice.ToString("N0");
        }
    }
}
