/*
 * A shop grid cell for daily deals that marks a character offer as capped when the player already
 * has enough copies to reach the maximum. display takes the STSpecialSale kept by _onSetModel,
 * copies its product and category into the inherited _product, and sets oneFirstLimit by comparing
 * the player's owned count with the amount the character needs. That flag shows the check mark and
 * turns off the buy button's collider. It then draws either a character portrait with grade stars
 * or an item icon, followed by the amount and price.
 */
using Api;
using Evrera;
using UnityEngine;

namespace Game.Shop
{
    public class UIShopGridDailyDeals : UIShopGridItem
    {
        UILabel _txtName;
        UISprite _spItemIcon;
        UITexture _charIcon;
        UILabel _txtAmount;

        STSpecialSale _prodSpecial;

        UISprite _spStar;
        UIGrid _gridStar;

        ButtonForNGUI _btnBuy;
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
            _spItemIcon = Finder.findChild<UISprite>(transform, "icon");
            _charIcon = Finder.findChild<UITexture>(transform, "icon_char");
            _txtAmount = Finder.findChild<UILabel>(transform, "txtItemCnt");
            _spStar = Finder.findChild<UISprite>(transform, "stars/star");
            _gridStar = Finder.findChild<UIGrid>(transform, "stars");

            _btnBuy = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
            _spBuyIcon = Finder.findChild<UISprite>(transform, "btnBuy/Sprite");
            _txtBuyCnt = Finder.findChild<UILabel>(transform, "btnBuy/txtPrice");

            // The untyped findChild returns a transform; its GameObject is the check mark that
            // display toggles.
            _check = Finder.findChild(transform, "check").gameObject;
        }

        public override void display()
        {
            // The base class reads _product in its buy dialog, so it is refreshed from the sale
            // record on every display.
            _product = _prodSpecial.product;

            // The sale's category is copied onto the product because the base _getBuyAskMsg picks
            // its message from _product["category"].
            _product["category"] = _prodSpecial["category"];

            STProduct product = _product;

            // Reset before each evaluation so a cell showing another offer does not keep an
            // earlier cap.
            _prodSpecial.oneFirstLimit = false;

            // Goods types containing CH1001 are character offers, and only these can be capped.
            if( product.goodsType.Contains("CH1001") == true )
            {
                int characterOwnCount = 0;

                EnumCharacter enumCharacter = (EnumCharacter) product.character;
                STUserCharacter stCharacter = Player.instance.GetFindCharacter(enumCharacter.ToString());

                MCharacter mCharacter = CharacterInspector.instance.findCharacter(enumCharacter);

                // For a character the player does not own, the count is the template's addamount;
                // for an owned one it is the owned amount plus its addamount.
                if( stCharacter == null )
                {
                    characterOwnCount = mCharacter.addamount;
                }
                else
                {
                    characterOwnCount = stCharacter.amount + stCharacter.addamount;
                }

                STCharacterMeta csvChar =  CharacterInspector.instance.findCharacterMeta(enumCharacter.ToString());
                if( csvChar != null )
                {
                    // Unowned characters are compared with the amount needed from level 1. Owned
                    // characters at max level are always capped; the rest are compared from their
                    // current level. Example: an owned count of 30 against a required 25 caps the
                    // offer.
                    if( stCharacter == null )
                    {
                        int requiredAmount = CharacterInspector.instance.getRequiredAllAmountMaxCount(csvChar.grade, 1);
                        if (characterOwnCount >= requiredAmount)
                        {
                            _prodSpecial.oneFirstLimit = true;
                        }
                    }
                    else
                    {
                        if( CharacterInspector.instance.isMaxLevelCharacter( (int) enumCharacter ) == true)
                        {
                            _prodSpecial.oneFirstLimit = true;
                        }
                        else
                        {
                            int requiredAmount = CharacterInspector.instance.getRequiredAllAmountMaxCount(csvChar.grade, stCharacter.level);
                            if (characterOwnCount >= requiredAmount)
                            {
                                _prodSpecial.oneFirstLimit = true;
                            }
                        }
                    }
                }
            }

            // The check mark and the disabled collider go together, so a capped offer shows the
            // mark and ignores clicks.
            _check.SetActive(_prodSpecial.oneFirstLimit);
            BoxCollider collider = _btnBuy.GetComponent<BoxCollider>();

            // If the button has no BoxCollider, only the check mark reflects the cap.
            if(collider != null)
                collider.enabled = !_prodSpecial.oneFirstLimit;


            if (product.goodsType.Contains("CH1001") == true)
            {
                _spItemIcon.enabled = false;
                _charIcon.enabled = true;

                EnumCharacter e = (EnumCharacter)(product.character);

                STCharacterMeta charMeta = CharacterInspector.instance.findCharacterMeta(e.ToString());
                // A character without metadata has no grade or display data, so the whole cell is
                // hidden instead.
                if (charMeta == null)
                {
                    gameObject.SetActive(false);
                    return;
                }

                _txtName.text = Languages.instance.findCharacterName(e.ToString());
                _charIcon.mainTexture = CharacterInspector.instance.getTexture(e);

                _gridStar.gameObject.SetActive(true);
                // One copy of the star template is cloned per grade point and placed under the
                // grid with an identity local transform; the template is then hidden and the grid
                // repositioned.
                for (int i = 0; i < charMeta.grade; i++)
                {
                    GameObject go = GameObject.Instantiate(_spStar.gameObject) as GameObject;
                    go.transform.SetParent(_gridStar.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.transform.localRotation = Quaternion.identity;
                }
                _spStar.gameObject.SetActive(false);
                _gridStar.Reposition();
                _gridStar.gameObject.SetActive(false);
            }
            else
            {
                _spItemIcon.enabled = true;
                _charIcon.enabled = false;

                _txtName.text = Languages.instance.findItemName(product.goodsType);
                _spItemIcon.spriteName = ProductInspector.instance.ItemIcon(product.goodsType);

                _gridStar.gameObject.SetActive(false);

                MCsvItem mCsvItem = ProductInspector.instance.findItemRow(product.goodsType.ToString());
            }

            // Positive amounts show as a count, e.g. 3 gives "x3"; zero or less leaves the label
            // blank.
            if (0 < product.amount)
            {
                _txtAmount.text = "x" + product.amount.ToString("D0");
            }
            else
            {
                _txtAmount.text = string.Empty;
            }

            // The price icon is picked from the purchase method alone, with an empty currency.
            _spBuyIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod, string.Empty);
            _txtBuyCnt.text = product.price.ToString();
        }

        protected override void _onSetModel()
        {
            _prodSpecial = param as STSpecialSale;
        }

    }
}
