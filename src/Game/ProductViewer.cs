/*
 * Shows one shop or equip item: its name, count, icon, and a button whose label, sprite and check
 * mark reflect whether the item is owned and equipped. Data comes either from ProductInspector's
 * item table through stItem, or from the inherited product row after base.showItem. _count and
 * _bEquip decide which of three button states setEquipBtn draws.
 */
using UnityEngine;
using Evrera;
using Api;

using Color = UnityEngine.Color;
using  Transform = UnityEngine.Transform;

namespace Game {
	public class ProductViewer : ItemViewerBase {
        protected UILabel _textitemName;
        protected UILabel _textCount;
        UISprite _spItemIcon;
        UILabel _textBtn;
        UISprite _btnImg;
        GameObject _checkImg;

        // On: True / Off: False
        bool _bEquip;
        string _itemCode;
        int _count;

        Color _colorYellow;
        Color _colorGreen;

        STGoodsList _stItem;

        /// <summary>
        /// Assigning refreshes the count and icon from the item table at once.
        /// </summary>
        public STGoodsList stItem {
            get { return _stItem; }
            set {
                _stItem = value;
                _update();
            }
        }

        public override void Awake() {
            base.Awake();

            _textitemName = Finder.findChild<UILabel>(transform, "Name");
            _textCount = Finder.findChild<UILabel>(transform, "Count");
            _spItemIcon = Finder.findChild<UISprite>(transform, "ItemImg");

            _btnImg = Finder.findChild<UISprite>(transform, "Btn");
            _textBtn = Finder.findChild<UILabel>(transform, "Btn/Label");

            // The check-mark child is optional, so every later use tests _checkImg for null.
            Transform tfCheck = transform.Find("Check");
            if (null != tfCheck) {
                _checkImg = tfCheck.gameObject;
                _checkImg.SetActive(false);
            }
            _bEquip = false;

            // Color32 values convert implicitly to UnityEngine.Color when stored.
            _colorYellow = new Color32(190, 76, 3, 255);
            _colorGreen = new Color32(12, 95, 60, 255);
        }

        /// <summary>
        /// Resets state for reuse; only the button text is refreshed, so setEquipBtn is needed to
        /// redraw the rest.
        /// </summary>
        public void init() {
            _textBtn.text = Languages.instance.find("STAGE_LABEL_READY_ITEMBUY");
            _bEquip = false;
            _itemCode = string.Empty;
            _count = 0;
        }

        /// <summary>
        /// Looks up the row by goodsType; an unknown code leaves the count label and icon as they
        /// were.
        /// </summary>
        public void _update() {
            MCsvItem item = ProductInspector.instance.findItemRow(_stItem.goodsType);
            if (item != null) {
                _textCount.text = stItem.amount.ToString();
                _spItemIcon.spriteName = item.imgcode;
            }
        }

        /// <summary>
        /// Reads _csvProduct, inherited from ItemViewerBase, after base.showItem; a name equal to
        /// the string "null" blanks the label and leaves the item code and count unchanged.
        /// </summary>
        public void showItem( string PID, int itemCount ) {
            base.showItem( PID );

            if( _textitemName != null ) {
                if ("null" != _csvProduct.name) {
                    _textitemName.text = _csvProduct.name;
                    _itemCode = _csvProduct.itemcode;

                    itemCountUpdate( itemCount );
                }
                else {
                    _textitemName.text = string.Empty;
                }
            }
        }

        public void itemCountUpdate( int itemCount ) {
            _textCount.text = itemCount.ToString();
            _count = itemCount;
        }

        /// <summary>
        /// Draws one of three states: owned and equipped (release label, blue, check shown), owned
        /// and not equipped (equip label, green), or not owned (buy label, yellow).
        /// </summary>
        public void setEquipBtn() {
            if (_count > 0) {
                if (_bEquip) {
                    // On
                    _textBtn.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMRELEASE");
                    _btnImg.spriteName = CommonBtn.COMMON_BTN_BLUE_SMALL;
                    if (null != _checkImg) {
                        _checkImg.SetActive(true);
                    }
                }
                else {
                    // Off
                    _textBtn.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMEQUIP");
                    _textBtn.effectColor = _colorGreen;
                    _btnImg.spriteName = CommonBtn.COMMON_BTN_GREEN_SMALL;
                    if (null != _checkImg) {
                        _checkImg.SetActive(false);
                    }
                }
            }
            else {
                _textBtn.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMBUY");
                _textBtn.effectColor = _colorYellow;
                _btnImg.spriteName = CommonBtn.COMMON_BTN_YELLOW_SMALL;
                if (null != _checkImg) {
                    _checkImg.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Unlike setEquipBtn, this ignores the count and hides the label object while equipped,
        /// showing it again when unequipped.
        /// </summary>
        public void setEquip(bool _isEquip) {
            _bEquip = _isEquip;

            if (_isEquip) {
                _textBtn.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMRELEASE");
                _textBtn.gameObject.SetActive(false);
                _btnImg.spriteName = CommonBtn.COMMON_BTN_BLUE_SMALL;
                if (null != _checkImg) {
                    _checkImg.SetActive(true);
                }
            }
            else {
                _textBtn.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMEQUIP");
                _textBtn.gameObject.SetActive(true);
                _btnImg.spriteName = CommonBtn.COMMON_BTN_GREEN_SMALL;
                if (null != _checkImg) {
                    _checkImg.SetActive(false);
                }
            }            
        }

        public bool getEquip() {
            return _bEquip;
        }

        /// <summary>
        /// True when at least one is held, e.g. count 1; a count of 0 or below gives false.
        /// </summary>
        public bool getOwnItem() {
            bool isOwn = false;
            if (_count > 0) {
                isOwn = true;
            }

            return isOwn;
        }

        public int getCount() {
            return _count;
        }

        public string getItemCode() {
            return _itemCode;
        }

	}
}
