/*
 * Shop cell that keeps the base buy button, dialog and confirmation flow but draws its own item
 * view. That view shows the item name with its amount, the item icon, and a price icon picked from
 * purchase method and currency. After base awake it resolves the icon and amount labels again by
 * its own paths, replacing the base lookups, and it hides the check mark and star grid.
 */
using Api;
using UnityEngine;

namespace Game.Shop
{
    public class UIShopGridItem2018 : UIShopGridItem
    {
        UILabel _txtName;
        UITexture _charIcon;

        UISprite _spStar;
        UIGrid _gridStar;

        UISprite _spBuyIcon;
        UILabel _txtBuyCnt;

        GameObject _check;

        protected override void _onAwake()
        {
            base._onAwake();

            initInstances();
        }

        void initInstances()
        {
            _txtName = Finder.findChild<UILabel>(transform, "txtName");
            _spIcon = Finder.findChild<UISprite>(transform, "icon");
            _charIcon = Finder.findChild<UITexture>(transform, "icon_char");
            _txtAmount = Finder.findChild<UILabel>(transform, "txtItemCnt");
            _spStar = Finder.findChild<UISprite>(transform, "stars/star");
            _gridStar = Finder.findChild<UIGrid>(transform, "stars");

            _spBuyIcon = Finder.findChild<UISprite>(transform, "btnBuy/Sprite");
            _txtBuyCnt = Finder.findChild<UILabel>(transform, "btnBuy/txtPrice");

            _check = Finder.findChild(transform, "check").gameObject;
            // The check mark starts hidden and nothing in this cell shows it.
            _check.gameObject.SetActive(false);
        }

        public override void display()
        {
            // This display replaces the base version entirely, so the bonus badge and row tint are
            // not updated here.
            STProduct product = _product;

            _spIcon.enabled = true;
            _charIcon.enabled = false;

            string strAmount = string.Empty;
            // Example: amount 5 gives "x5", appended to the item name and shown in the count
            // label; zero leaves both without a count.
            if (0 < product.amount)
            {
                strAmount = "x" + product.amount.ToString("D0");
            }
            else
            {
                strAmount = string.Empty;
            }

            _txtName.text = Languages.instance.findItemName(product.goodsType) + strAmount;
            _txtAmount.text = strAmount;
            _spIcon.spriteName = ProductInspector.instance.ItemIcon(product.goodsType);

            _gridStar.gameObject.SetActive(false);

            MCsvItem mCsvItem = ProductInspector.instance.findItemRow(product.goodsType.ToString());
            
            // The currency is lowercased for the sprite lookup when present; otherwise an empty
            // currency is passed.
            if (_product.currency != null)
                _spBuyIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod, _product.currency.ToLower());
            else
                _spBuyIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod, string.Empty);

            _txtBuyCnt.text = product.price.ToString();
        }

        protected override void _onSetModel()
        {
            _product = param as STProduct;
        }
    }
}
