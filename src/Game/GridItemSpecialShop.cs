/*
 * A grid cell in a special-sale list that shows one sale product and asks for confirmation before
 * buying it. The grid hands in the model through _onSetModel, which keeps the STSpecialSale.
 * display then reads the product's catalog row, fills name, description and icon, and lays out the
 * buy button as sold out, discounted or regular. Clicking buy opens a yes/no dialog, and only a
 * confirmed answer passes the sale item back to the grid through callFromGridItem in the shared
 * param.
 */
using Api;
using Evrera;
using Evrera.Net;
using System;
using UnityEngine;

namespace Game
{
    public class GridItemSpecialShop : GridItemBase2
    {
        UILabel _txtName;
        UILabel _txtDesc;
        UILabel _txtSoldOut;

        UITexture _texIcon;
        ButtonForNGUI _btnBuy;

        /// <summary>
        /// Set by _onSetModel; display and the buy click both read its product, so they expect the
        /// model to be an STSpecialSale.
        /// </summary>
        STSpecialSale SpecialSaleItem;

        #region Lifecycle
        protected override void _onAwake()
        {
            base._onAwake();

            _txtName = Finder.findChild<UILabel>(transform, "spBG/txtName");
            _txtDesc = Finder.findChild<UILabel>(transform, "spBG/txtDesc");
            _txtSoldOut = Finder.findChild<UILabel>(transform, "spBG/txtSoldOut");

            _texIcon = Finder.findChild<UITexture>(transform, "spBG/texIcon");
            _btnBuy = Finder.findChild<ButtonForNGUI>(transform, "BtnBuy");

            // The gray sprite is registered so that when SetBuyButton disables the button for an
            // unavailable item, it is drawn in the disabled look.
            _btnBuy.spriteNameDisable = "btn_gray";
            _btnBuy.onMouseClick = _onClickBtnBuy;
        }

        protected virtual void _onClickBtnBuy(MouseEvent2D evt)
        {
            var winParam = new WindowParam();
            // The product name is looked up by the sale's productId and inserted into the SUIT_BUY
            // text; the dialog's answer comes back through _onCloseAskBuy.
            var productName = Languages.instance.findProductName(SpecialSaleItem.product.productId);
            winParam["msg"] = Languages.instance.find("SUIT_BUY", productName);
            winParam["attachEmergency"] = "use";
            winParam.onClose = _onCloseAskBuy;
            winParam.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgAskDialog(winParam);
        }

        private void _onCloseAskBuy(BaseModel m)
        {
            // Any answer whose ok entry is not true ends here without a purchase.
            if (!Convert.ToBoolean(m["ok"]))
                return;

            // The sale record is stored in the cell's param under SpecialSaleItem before the
            // callback, so the grid's handler can read which sale was confirmed.
            param["SpecialSaleItem"] = SpecialSaleItem;
            callFromGridItem(param);
        }


        /// <summary>
        /// Lays out the buy button in one of three states. Unavailable disables the button and
        /// shows only the sold-out label; a nonzero saleRate shows the sale sticker with both
        /// prices; a zero saleRate shows one price label. Example: saleRate 20, original 5 and sale
        /// 4 give the sticker "20%", the original label "5" and the sale label "4".
        /// </summary>
        void SetBuyButton(int nPurchaseMethod, bool bUnavailable, int saleRate, float fOriPrice, float fSalePrice, string strCurrency)
        {
            // The child widgets are looked up again on every call by fixed paths, some under the
            // button and some under the cell itself.
            UISprite _sprCurrency = Finder.findChild<UISprite>(_btnBuy.transform, "spr_Item");
            UILabel _lbLabelBefore = Finder.findChild<UILabel>(_btnBuy.transform, "Lebel_ItemNum");
            UILabel _lbLabelSoldout = Finder.findChild<UILabel>(_btnBuy.transform, "Lebel_SoldOut");
            UILabel _lbLabelOri = Finder.findChild<UILabel>(transform, "BtnBuy/Lebel_ItemNum_ori");
            UILabel _lbLabelSale = Finder.findChild<UILabel>(transform, "BtnBuy/Lebel_ItemNum_sale");
            Transform _trSale = Finder.findChild<Transform>(transform, "saleSticker");
            UILabel _lbLabelSaleRate = Finder.findChild<UILabel>(transform, "saleSticker/Label");

            if (bUnavailable)
            {
                _btnBuy.enable = false;
                _lbLabelSoldout.gameObject.SetActive(true);
                _sprCurrency.gameObject.SetActive(false);
                _lbLabelBefore.gameObject.SetActive(false);
                return;
            }

            _btnBuy.enable = true;
            _sprCurrency.gameObject.SetActive(true);
            _lbLabelSoldout.gameObject.SetActive(false);

            _sprCurrency.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(nPurchaseMethod, strCurrency);

            bool bIsSale = (0 != saleRate);
            _lbLabelBefore.gameObject.SetActive(!bIsSale);
            _trSale.gameObject.SetActive(bIsSale);
            _lbLabelOri.gameObject.SetActive(bIsSale);
            _lbLabelSale.gameObject.SetActive(bIsSale);

            if (bIsSale)
            {
                _lbLabelSaleRate.text = string.Format("{0}%", saleRate);
                _lbLabelOri.text = string.Format("{0}", fOriPrice);
                _lbLabelSale.text = string.Format("{0}", fSalePrice);
            }
            else
            {
                // Without a sale, the value shown is still the discounted price, placed in the
                // single plain price label.
                _lbLabelBefore.text = string.Format("{0}", fSalePrice);
            }
        }

        public override void display()
        {
            MCsvProduct mCsvData = ProductInspector.instance.findProductInfo(SpecialSaleItem.product.productId);
            // Without a catalog row there is no image code for the icon, so an error is logged and
            // the cell is left unfilled.
            if(mCsvData == null)
            {
                MonoConsole.error("cannot be null product.csv input data field", SpecialSaleItem.product.productId);
                return;
            }

            STProduct mProduct = SpecialSaleItem.product;

            SetBuyButton(mProduct.purchaseMethod, SpecialSaleItem.unavailable, mProduct.discountRate, mProduct.price, mProduct.discountedPrice, mProduct.currency);

            _txtDesc.text = Languages.instance.findProductDesc(mProduct.productId);
            _txtName.text = Languages.instance.findProductName(mProduct.productId.ToString());

            _texIcon.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("items/" + mCsvData.imgCode);
            _texIcon.MakePixelPerfect();

            // The sold-out caption is written only for unavailable items; the button itself was
            // already switched off by SetBuyButton above.
            if (SpecialSaleItem.unavailable)
                _txtSoldOut.text = "Sold Out";
        }


        protected override void _onSetModel()
        {
            // The as-cast yields null for any model that is not an STSpecialSale.
            SpecialSaleItem = param as STSpecialSale;
        }
        #endregion
    }
}
