/*
 * Runs the character shop window: it loads shop product data and character metadata from the
 * server, lists every character in a horizontal scroll view, shows the picked character and its
 * skill text, and handles gacha spins and level-ups. init wires up the UI children first. The
 * spin-data response and the character meta response then fill Player, ProductInspector and
 * CharacterInspector, and _readyToSpin builds the list and preselects the player's active
 * character, if one is set. Clicking a list item changes the displayed character, but
 * _eValidSelectedCharacter follows only owned characters; the close button sends it to the server
 * and hide passes it back in the window params. Gacha and level-up actions each open a confirm
 * dialog, call the server, then refresh the buttons, viewer and list through _updateAllData, and a
 * one-time tutorial path steers a new player to the premium gacha and closes the shop once its
 * result is dismissed.
 */
using Api;
using ICSharpCode.SharpZipLib.Zip;
using Evrera;
using Evrera.Net;
using System.Collections;
using UnityEngine;

namespace Game
{
    public class UICharacterShop : MonoWindow
    {
        /// <summary>
        /// Child component that looks up a character's skill description and shows or hides its own
        /// GameObject; the shop finds it under the "skillViewer" child and drives it through show
        /// and hide.
        /// </summary>
        class SkillViewer : MonoBehaviour
        {
            private bool _initialized = false;

            private Vector3 _originPosProduceGet;
            #region Method
            public void Awake()
            {
                // Awake can be called again on the same component, so the flag makes the
                // background music start only on the first call.
                if (_initialized) return;

                SoundManager.instance.play("bgm_15");
                _initialized = true;
            }

            public void reset()
            {
            }
            public void show(string strCharacterCode)
            {
                reset();

                // A non-null result means the player owns the character; that decides whether the
                // skill comes from the meta table or from the owned-character lookup below.
                STUserCharacter character = CharacterInspector.instance.findOwnCharacter(strCharacterCode);

                if (character == null)
                {
                    // Not-owned path: the skill is taken from the first entry of the meta's skills
                    // list, and an unknown code ends the call with nothing shown.
                    var characterMeta = CharacterInspector.instance.findCharacterMeta(strCharacterCode);
                    if (characterMeta == null)
                        return;
                    var skillData = CharacterInspector.instance.findSkillData(characterMeta.skills[0].skill);
                    var strSkillDesc = Languages.instance.findSkillDesc(skillData.code);
                }
                else
                {
                    EnumCharacter type = CharacterInspector.instance.convertToEnum(strCharacterCode);
                    var skillData = CharacterInspector.instance.findSkillData(type);
                    var strSkillDesc = Languages.instance.findSkillDesc(skillData.code);
                    var factor = CharacterInspector.instance.getSkillLevelFactor(strCharacterCode);
                    // The description is a format string filled with the character's level factor,
                    // for example a description "Heals {0}%" with factor 12 gives "Heals 12%".
                    var formedString = string.Format(strSkillDesc, factor);

                    // Only this owned branch activates the viewer; for a character the player does
                    // not own, the object keeps whatever active state it had.
                    gameObject.SetActive(true);
                }
            }

            public void hide()
            {
                gameObject.SetActive(false);
            }
            #endregion
        }

        /// <summary>
        /// Endless horizontal list of character thumbnails; each item's model carries a "code" and
        /// a "selected" flag that select rewrites.
        /// </summary>
        class CharacterShopScrollView : EndlessScrollView2
        {
            #region Override(EndlessScrollView2)
            protected override void _onAwake()
            {
                base._onAwake();

                // Set after base._onAwake so this value replaces whatever the base class assigned
                // during its own awake.
                _fResistance = 0.85f;
            }
            #endregion

            #region Method
            /// <summary>
            /// Marks every model whose code matches case-insensitively as selected and clears the
            /// flag on all others, including models with no code, so passing "character_3" selects
            /// the model coded "CHARACTER_3".
            /// </summary>
            public void select(string strCharacterCode)
            {
                for (int i = 0; i < _arrModels.Length; ++i)
                {
                    if (_arrModels[i]["code"] != null &&
                        _arrModels[i]["code"].ToString().ToLower() == strCharacterCode.ToLower())
                        _arrModels[i]["selected"] = true;
                    else
                        _arrModels[i]["selected"] = false;
                }

                // sync pushes the changed "selected" flags from the models to the visible items.
                sync();
            }
            #endregion
        }


        private CharacterShopScrollView _scrollview;
        private CharacterViewer _characterViewer;
        #region SkillText UI Render
        private SkillViewer _skillViewer;
        private ButtonForNGUI _btnSkillView;
        #endregion

        #region Buttons
        private ButtonForNGUI _btnLevelUp;
        private ButtonForNGUI _btnDressRoom;
        private ButtonForNGUI _btnGachaDressRoom;
        private ButtonForNGUI _btnCharCollection;
        private ButtonForNGUI _btnCamera;
        private ButtonForNGUI _btnChance;
        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnNomalGacha;
        private ButtonForNGUI _btnPremiumGacha;
        private ButtonForNGUI _btnNext;
        private ButtonForNGUI _btnPrev;
        #endregion
        #region Data
        /// <summary>
        /// Last character adapted for the main display in _startViewerUpdate; _storageStageMchar
        /// holds the two-element array that the adapter returns.
        /// </summary>
        private MCharacter _mainChar;
        private MCharacter[] _storageStageMchar = new MCharacter[2];
        /// <summary>
        /// One model per entry of CharacterInspector.instance.allCharacters, in the same order,
        /// built by _setCharacterScrollView and shared with the scroll view.
        /// </summary>
        private BaseModel[] _characterModels;
        #endregion

        #region Price Coupon UI
        private Transform _normalPrice;
        private UILabel _normalPriceAmount;
        private UILabel _normalPriceAmount_Shadow;
        private UISprite _normalPriceSprite;

        private Transform _normalCoupon;
        private UILabel _normalCouponAmount;
        private UILabel _normalCouponAmount_Shadow;
        private UISprite _normalCouponSprite;

        private Transform _premiumPrice;
        private UILabel _premiumPriceAmount;
        private UILabel _premiumPriceAmount_Shadow;
        private UISprite _premiumPriceSprite;

        private Transform _premiumCoupon;
        private UILabel _premiumCouponAmount;
        private UILabel _premiumCouponAmount_Shadow;
        private UISprite _premiumCouponSprite;

        #endregion

        /// <summary>
        /// Values passed as the premium argument of _characterSpin, so calls read as a spin kind
        /// instead of a bare bool.
        /// </summary>
        private const bool SPIN_PREMIUM = true;
        private const bool SPIN_NOMAL = false;
        private bool _cashSpin;
        private string _hightGradeCharCode, _hightGradeCharGradeNew, _hightGradeCharGradeOld, _hightGradeCharName;

        /// <summary>
        /// Last selected character that the player owns; this is the value sent on close, used for
        /// level-up and written into param on hide.
        /// </summary>
        private EnumCharacter _eValidSelectedCharacter;
        /// <summary>
        /// Code of the item clicked most recently, owned or not.
        /// </summary>
        private string _strSelectedCharacterCode;

        #region fixpoint2
        /// <summary>
        /// Server last-update time taken from the most recent shop or meta response;
        /// currentPastTime counts seconds since that response and is reset to 0 whenever this is
        /// set.
        /// </summary>
        private long _lLastUpdateTime;
        private float _currentPastTime;
        private float m_accumTime;
        public long lastUpdateTime
        {
            get { return _lLastUpdateTime; }
            set { _lLastUpdateTime = value; }
        }
        public float currentPastTime
        {
            get { return _currentPastTime; }
            set { _currentPastTime = value; }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// The order matters: _initInstances must fill the widget fields before _hideSkillText uses
        /// _skillViewer and before the spin-data callback writes into the price and coupon labels.
        /// </summary>
        public override void init()
        {
            base.init();

            _initInstances();
            _hideSkillText();
            _labelInitialized();
            _reqDataForSpin();
        }

        protected override void _onUpdate()
        {
            base._onUpdate();
            // Adds frame time every update, so at 60 frames per second the value grows by about
            // 1.0 each second after a response resets it.
            currentPastTime += Time.deltaTime;

        }

        /// <summary>
        /// Sets the two sort buttons' captions from the language table.
        /// </summary>
        private void _labelInitialized()
        {
            var headText = Languages.instance.find("WORLD_LABEL_CSHOP_GRADESORTING");
            var bodyText = Languages.instance.find("WORLD_LABEL_CSHOP_LVSORTING");

            UILabel l1, l2;
            l1 = Finder.findChild<UILabel>(transform, "thumbnailList/panelSort/btnSort_0/sprite_Active/staticLabel");
            l2 = Finder.findChild<UILabel>(transform, "thumbnailList/panelSort/btnSort_1/sprite_Active/staticLabel");
            l1.text = headText;
            l2.text = bodyText;

            // The deactive sprite variants get the same text as the active ones, so a caption
            // stays the same when a sort button toggles state.
            l1 = Finder.findChild<UILabel>(transform, "thumbnailList/panelSort/btnSort_0/sprite_DeActive/staticLabel");
            l2 = Finder.findChild<UILabel>(transform, "thumbnailList/panelSort/btnSort_1/sprite_DeActive/staticLabel");
            l1.text = headText;
            l2.text = bodyText;
        }

        /// <summary>
        /// Asks the server for character shop product info; _onLoadDataForSpin continues the setup
        /// when the response arrives.
        /// </summary>
        private void _reqDataForSpin()
        {
            Http http = new Http();
            http.send("shop/character/spin", "get", _onLoadDataForSpin);
        }
        private void _onLoadDataForSpin(Response res)
        {
            // Products and per-character level data are stored before _setGachaButton runs,
            // because that method reads the product info back from ProductInspector.
            ProductInspector.instance.SetCharacterShopProductInfo(res.result.products);
            Player.instance.SetCharacterSkillFactor(res.result.characterSkillFactor);
            Player.instance.SetCharNextLevelRequires(res.result.characterNextLevelRequires);
            Player.instance.SetCharNextLevelCoinRequires(res.result.nextLevelCoinRequires);

            _setGachaButton();


            // Without skill meta, the list is built only after the meta response, in
            // _onloadCharacterMeta; otherwise the timing fields are reset and the list is built
            // right away.
            if (CharacterInspector.instance.skillMetaEnable == false)
            {
                Http http = new Http();
                http.send("character/meta", "get", _onloadCharacterMeta);
            }
            else
            {
                lastUpdateTime = res.lastUpdateDtm;
                currentPastTime = 0;
                _readyToSpin();
            }
        }

        /// <summary>
        /// For each gacha button, shows the coupon cost when the player holds the matching coupon
        /// and the product price otherwise, keeping each label and its shadow label on the same
        /// text.
        /// </summary>
        private void _setGachaButton()
        {
            Api.STGoodsList normalCoupon = Player.instance.GetOwnCoupon(CouponItemType.Coupon_NormalGacha);
            Api.STGoodsList premiumCoupon = Player.instance.GetOwnCoupon(CouponItemType.Coupon_PremiumGacha);

            //Normal Button
            if (normalCoupon == null)
            {
                // No normal coupon held: the price block replaces the coupon block.
                _normalPrice.gameObject.SetActive(true);
                _normalCoupon.gameObject.SetActive(false);
                
                Api.STProduct product = ProductInspector.instance.GetCharacterShopProductInfo(CharacterShopProductType.CharacterShop_NormalGacha);
                // A missing product returns from the whole method, which also leaves the premium
                // button unset and skips _showTutorial for this call.
                if (product == null)
                {
                    MonoConsole.warnning("Not Found Normal Gacha Product Info!");
                    return;
                }

                _normalPriceSprite.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod);
                _normalPriceAmount.text = product.discountedPrice.ToString();
                _normalPriceAmount_Shadow.text = product.discountedPrice.ToString();
            }
            else
            {
                _normalPrice.gameObject.SetActive(false);
                _normalCoupon.gameObject.SetActive(true);

                // With a coupon held, the icon comes from the item row for the coupon's goods type
                // and the amount shown is the coupon count.
                MCsvItem goods = ProductInspector.instance.findItemRow(normalCoupon.goodsType);


                _normalCouponSprite.spriteName = goods.imgcode;
                _normalCouponAmount.text = normalCoupon.amount.ToString();
                _normalCouponAmount_Shadow.text = normalCoupon.amount.ToString();
            }

            //Premium Button
            if (premiumCoupon == null)
            {
                // Same price-or-coupon choice for the premium button.
                _premiumPrice.gameObject.SetActive(true);
                _premiumCoupon.gameObject.SetActive(false);

                Api.STProduct product = ProductInspector.instance.GetCharacterShopProductInfo(CharacterShopProductType.CharacterShop_PremiumGacha);
                if (product == null)
                {
                    MonoConsole.warnning("Not Found Premium Gacha Product Info!");
                    return;
                }

                _premiumPriceSprite.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod);
                _premiumPriceAmount.text = product.discountedPrice.ToString();
                _premiumPriceAmount_Shadow.text = product.discountedPrice.ToString();
            }
            else
            {
                _premiumPrice.gameObject.SetActive(false);
                _premiumCoupon.gameObject.SetActive(true);

                MCsvItem goods = ProductInspector.instance.findItemRow(premiumCoupon.goodsType);

                _premiumCouponSprite.spriteName = goods.imgcode;
                _premiumCouponAmount.text = premiumCoupon.amount.ToString();
                _premiumCouponAmount_Shadow.text = premiumCoupon.amount.ToString();
            }


            // Runs after every refresh of the gacha buttons, so the tutorial check is repeated
            // after each spin or level-up; its own guards keep it to one start.
            _showTutorial();
        }

        /// <summary>
        /// Callback for the meta request sent at the end of _initInstances and for the one sent
        /// from _onLoadDataForSpin when skill meta is not enabled; each response stores metas and
        /// level data and then builds the list through _readyToSpin.
        /// </summary>
        private void _onloadCharacterMeta(Api.Response res)
        {
            CharacterInspector.instance.setCharacterMetas(res.result.characterMetas);
            Player.instance.SetCharacterSkillFactor(res.result.characterSkillFactor);
            // Clears a result callback held by ProductInspector before the list is built.
            ProductInspector.instance.onProductNomalResult = null;
            Player.instance.SetCharNextLevelRequires(res.result.characterNextLevelRequires);
            Player.instance.SetCharNextLevelCoinRequires(res.result.nextLevelCoinRequires);
            lastUpdateTime = res.lastUpdateDtm;
            currentPastTime = 0;
            _readyToSpin();
        }
      
        /// <summary>
        /// Builds the scroll models and, when the player has an active character, shows it in the
        /// viewer and skill text and marks it selected in the list.
        /// </summary>
        private void _readyToSpin()
        {
            _setCharacterScrollView();

            if (Player.instance.m.activeCharacter != EnumCharacter.NONE)
            {
                // The active character becomes the valid selection, so closing the shop without
                // picking another owned character sends no change request.
                _eValidSelectedCharacter = Player.instance.m.activeCharacter;
                _strSelectedCharacterCode = _eValidSelectedCharacter.ToString();
                _changeMainCharacter(_strSelectedCharacterCode);
                _showSkillText(_strSelectedCharacterCode);
                _scrollview.select(_strSelectedCharacterCode);
            }

            _startViewerUpdate();

            // Set last, once the list and selection exist.
            _initialized = true;
        }
        /// <summary>
        /// Shows the code in the main viewer, then shows the level-up button only if the viewer
        /// reports the character upgradable, with its price.
        /// </summary>
        private void _changeMainCharacter(string strCharacterCode)
        {
            _characterViewer.display(strCharacterCode);
            _btnLevelUp.gameObject.SetActive(_characterViewer.IsUpgrade);
            _btnLevelUp.SetText("txtprice", _characterViewer.LevelupPrice.ToString("N0"));  // N0은 천 단위 ','표시
        }
        private void _showSkillText(string sCharacterCode)
        {
            _skillViewer.show(sCharacterCode);
        }
        private void _hideSkillText()
        {
            _skillViewer.hide();
        }

        /// <summary>
        /// Looks up each child widget by path under this window and routes button clicks to
        /// _onClickBtn; a path that does not match the prefab leaves the field unset.
        /// </summary>
        private void _initInstances()
        {
            // Marks the player as in stage character state; _startViewerUpdate checks this state
            // later.
            Player.instance.charState = Player.CharacterState.STAGE;

            #region Buttons
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");

            //Gacha Dialog 설정
            _btnNomalGacha = Finder.findChild<ButtonForNGUI>(transform, "btnNormalGacha");
            _btnNomalGacha.SetText("label", Languages.instance.find("CHAR_ASK_TITLE_NORMAL"));
            _btnPremiumGacha = Finder.findChild<ButtonForNGUI>(transform, "btnPreminumGacha");
            _btnPremiumGacha.SetText("label", Languages.instance.find("CHAR_ASK_TITLE_PREMIUM"));

            // Each gacha button has a Price block and a Coupon block, each with an amount label, a
            // shadow label and an icon; _setGachaButton shows exactly one block per button.
            _normalPrice = Finder.findChild<Transform>(transform, "btnNormalGacha/Price");
            _normalPriceAmount = Finder.findChild<UILabel>(transform, "btnNormalGacha/Price/txtPrice");
            _normalPriceAmount_Shadow = Finder.findChild<UILabel>(transform, "btnNormalGacha/Price/txtPriceShadow");
            _normalPriceSprite = Finder.findChild<UISprite>(transform, "btnNormalGacha/Price/spIconPrice");

            _normalCoupon = Finder.findChild<Transform>(transform, "btnNormalGacha/Coupon");
            _normalCouponAmount = Finder.findChild<UILabel>(transform, "btnNormalGacha/Coupon/txtPriceCoupon");
            _normalCouponAmount_Shadow = Finder.findChild<UILabel>(transform, "btnNormalGacha/Coupon/txtPriceCouponShadow");
            _normalCouponSprite = Finder.findChild<UISprite>(transform, "btnNormalGacha/Coupon/spIconCoupon");


            _premiumPrice = Finder.findChild<Transform>(transform, "btnPreminumGacha/Price");
            _premiumPriceAmount = Finder.findChild<UILabel>(transform, "btnPreminumGacha/Price/txtPrice");
            _premiumPriceAmount_Shadow = Finder.findChild<UILabel>(transform, "btnPreminumGacha/Price/txtPriceShadow");
            _premiumPriceSprite = Finder.findChild<UISprite>(transform, "btnPreminumGacha/Price/spIconPrice");

            _premiumCoupon = Finder.findChild<Transform>(transform, "btnPreminumGacha/Coupon");
            _premiumCouponAmount = Finder.findChild<UILabel>(transform, "btnPreminumGacha/Coupon/txtPriceCoupon");
            _premiumCouponAmount_Shadow = Finder.findChild<UILabel>(transform, "btnPreminumGacha/Coupon/txtPriceCouponShadow");
            _premiumCouponSprite = Finder.findChild<UISprite>(transform, "btnPreminumGacha/Coupon/spIconCoupon");

            _btnClose.onMouseClick = _onClickBtn;
            _btnNomalGacha.onMouseClick = _onClickBtn;
            _btnPremiumGacha.onMouseClick = _onClickBtn;
            #endregion

            #region skillviewer instance
            // The skill viewer, the scroll view and the main viewer are found as components on
            // named children, not created here.
            _skillViewer = Finder.findChild<SkillViewer>(transform, "skillViewer");

            #region 스킬보기
            _btnSkillView = Finder.findChild<ButtonForNGUI>(transform, "btnSkillView");
            _btnSkillView.onMouseClick = _onClickBtn;
            #endregion
            #endregion

            #region scrollview
            _scrollview = Finder.findChild<CharacterShopScrollView>(transform, "scrollview");

            // The hidden template item sets the cell size: a template widget of 200 by 240 gives
            // cells 200 wide and 240 tall.
            Transform originItem = Finder.findChild(_scrollview.transform, "grid/itemOrigin");
            UIWidget widget = originItem.GetComponent<UIWidget>();
            _scrollview.padding = 43;
            // Two items per line in a horizontal list, with each item created as a
            // GridItemCharacter from the template.
            _scrollview.itemNumsPerLine = 2;
            _scrollview.cellSpaceX = widget.width;
            _scrollview.cellSpaceY = widget.height;
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.HORIZONTAL;
            _scrollview.itemType = typeof(GridItemCharacter);
            _scrollview.itemOrigin = originItem;
            // The template is hidden so only items cloned from it appear in the list.
            _scrollview.itemOrigin.gameObject.SetActive(false);
            // Item clicks arrive in _onItemMouseEvent.
            _scrollview.onMouseEventItem = _onItemMouseEvent;
            #endregion

            #region character viewer instance
            _characterViewer = Finder.findChild<CharacterViewer>(transform, "mainCharacter");

            #region 캐릭터 레벨업
            _btnLevelUp = Finder.findChild<ButtonForNGUI>(transform, "btnLevelUp");
            _btnLevelUp.SetText("txtlevel", Languages.instance.find("CHARACTER_UPGRADE_TITLE"));
            _btnLevelUp.onMouseClick = _onClickBtn;
            #endregion
            #region 드레스룸 - 구버전
            _btnDressRoom = Finder.findChild<ButtonForNGUI>(transform, "btnDressRoom");
            _btnDressRoom.onMouseClick = _onClickBtn;
            #endregion
            #region 드레스룸 - 뽑기에서 코스튬 뽑은 유저들이 코스튬 변경할 수 있게 진입하는 버튼
            _btnGachaDressRoom = Finder.findChild<ButtonForNGUI>(transform, "btnGachaDressRoom");
            _btnGachaDressRoom.onMouseClick = _onClickBtn;
            #endregion
            #region 캐릭터 컬렉션
            _btnCharCollection = Finder.findChild<ButtonForNGUI>(transform, "btnCollection");
            _btnCharCollection.onMouseClick = _onClickBtn;
            #endregion
            #region 카메라 보기
            _btnCamera = Finder.findChild<ButtonForNGUI>(transform, "btnCamera");
            _btnCamera.onMouseClick = _onClickBtn;
            #endregion
            #region 획률표 보기
            _btnChance = Finder.findChild<ButtonForNGUI>(transform, "btnChance");
            _btnChance.onMouseClick = _onClickBtn;
            #endregion
            #endregion

            // Page buttons are routed to _onMouseClickPageMove, separate from the other buttons.
            _btnPrev = Finder.findChild<ButtonForNGUI>(transform, "btnPrev");
            _btnNext = Finder.findChild<ButtonForNGUI>(transform, "btnNext");
            _btnPrev.onMouseClick = _onMouseClickPageMove;
            _btnNext.onMouseClick = _onMouseClickPageMove;

            Http http = new Http();
            http.send("character/meta", "get", _onloadCharacterMeta);
        }

        /// <summary>
        /// Starts the character shop tutorial once: it needs the tutorial flag off, stage 2 as the
        /// active stage, local flag doneLists[1] still false, the step not yet complete, and at
        /// least one of goods IT8006.
        /// </summary>
        private void _showTutorial()
        {
            if (_isTutorial) return;

            if (Player.instance.m.activeStage == 2 && LocalCache.instance.m.doneLists[1] == false)
            {
                if (TutorialManager.instance.isComplete(TutorialStep.CHARACTERSHOP) == false)
                {
                    if (Player.instance.getOwnGoodsAmount("IT8006") > 0)
                    {
                        // The local flag is saved before the step starts, so the tutorial is not
                        // started again on later calls or later visits.
                        LocalCache.instance.m.doneLists[1] = true;
                        LocalCache.instance.save();

                        TutorialManager.instance.StartTutorialStep(TutorialStep.CHARACTERSHOP);

                        #region 무료소환권 코치마크보여주기
                        // Opens the tutorial button overlay pointed at the premium gacha button;
                        // closing it starts a premium spin in tutorial mode.
                        WindowParam wParam = new WindowParam();
                        wParam.onClose = (m) =>
                        {
                            onCloseTutorialGatcha();
                        };
                        WindowsManager.instance.show<UITutorialBtn>("tutorial/ui_tutorialBtn", wParam, true, true);

                        MonoWindow tmw = WindowsManager.instance.FindWindow<UITutorialBtn>();
                        if (tmw != null)
                        {
                            UITutorialBtn tm = tmw.GetComponent<UITutorialBtn>();
                            // The button field is passed by ref to the overlay.
                            tm.SetInit(ref _btnPremiumGacha);
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Tutorial path into the premium gacha: blocks repeated gacha taps and opens the ask
        /// dialog with the tutorial flag set.
        /// </summary>
        private void onCloseTutorialGatcha()
        {
            MonoConsole.log("onCloseTutorialGatcha");
            _btnGachaClickOff();
            _characterSpin(SPIN_PREMIUM, true);
            _cashSpin = true;
        }
        #endregion

        #region Callbacks
        void _onMouseClickPageMove(MouseEvent2D evt)
        {
        }

        /// <summary>
        /// Writes the owned selection into param before the base hide, so the selected code is
        /// available in the window params after the window closes.
        /// </summary>
        public override void hide()
        {
            param["characterCode"] = _eValidSelectedCharacter.ToString();
            base.hide();
        }

        /// <summary>
        /// Dispatches clicks by comparing the event target with each stored button; a button with
        /// no matching branch does nothing here.
        /// </summary>
        private void _onClickBtn(MouseEvent2D evt)
        {
            if (evt.target == _btnClose)
            {
                // Closing first syncs the chosen character with the server, and the window hides
                // only in the callback.
                _reqCharacterChange(_onCharacterChange);
            }
            else if (evt.target == _btnNomalGacha)
            {
                if (true)
                {
                    // Both gacha buttons block clicks for half a second and then open the ask
                    // dialog for their spin kind.
                    _btnGachaClickOff();
                    _characterSpin(SPIN_NOMAL);
                    _cashSpin = false;
                }
                else
                {
                    _gachaImpossibleMsg();
                }
            }
            else if (evt.target == _btnPremiumGacha)
            {
                if (true)
                {
                    _btnGachaClickOff();
                    _characterSpin(SPIN_PREMIUM);
                    _cashSpin = true;
                }
                else
                {
                    _gachaImpossibleMsg();
                }
            }
            else if (evt.target == _btnLevelUp)
            {
                // Level-up is offered only when the selected character is owned; otherwise the
                // click is ignored.
                STUserCharacter character = CharacterInspector.instance.findOwnCharacter(_eValidSelectedCharacter.ToString());

                if (character != null)
                {
                    _askLevelUp();
                }
            }
            else if (evt.target == _btnCharCollection)
            {
                // Collection and chance-table windows open with a pop animation; the chance window
                // starts on the normal summon tab.
                var wParam = new WindowParam();
                wParam.aniType = WindowAniType.POP;
                WindowsManager.instance.show<Character.CharacterShopCollection>("charactershop/ui_characterCollection", wParam, true, true);
            }
            else if (evt.target == _btnChance)
            {
                var wParam = new WindowParam();
                wParam.aniType = WindowAniType.POP;
                wParam["tab"] = CharacterSummonType.NORMAL;
                WindowsManager.instance.dialogue<UIDrawChance2018>("ui/ui_drawchance2018", wParam);
            }
        }
        /// <summary>
        /// Checks the max level before asking, then sends the level-up request only if the player
        /// confirms.
        /// </summary>
        private void _askLevelUp()
        {
            if (CharacterInspector.instance.isMaxLevelCharacter((int)_eValidSelectedCharacter))
            {
                var wParam = new WindowParam();
                wParam["msg"] = Languages.instance.find("ALREADY_MAX_LEVEL");
                WindowsManager.instance.ShowMsgDialog(wParam);
                return;
            }

            WindowParam p = new WindowParam();
            p["msg"] = Languages.instance.find("DO_YOU_WANNA_LEVELUP");
            p.onClose = (m) =>
            {
                // Convert.ToBoolean turns a missing "ok" value (null) into false, so a dialog
                // closed without an answer counts as a refusal.
                bool isok = System.Convert.ToBoolean(m["ok"]);

                if (isok)
                {
                    // Records a retention event for the level-up before the request is sent.
                    ADBrixManager.Instance.Retention(ADBrixManager.eRetentions.character_levelup);
                    _reqLevelUp();
                }
            };
            WindowsManager.instance.ShowMsgAskDialog(p);
        }
        private void _reqLevelUp()
        {
            Http http = new Http();
            // The enum's numeric value is the character parameter.
            http["character"] = (int)_eValidSelectedCharacter;
            http.send("character/level/up", "get", _onResponseLevelUp);
        }
        /// <summary>
        /// Shows old and new character data in the grade-up dialog, stores the new level data for
        /// this one character, then refreshes the screen.
        /// </summary>
        void _onResponseLevelUp(Response res)
        {
            // The old entry is looked up before updateOwnCharacter runs further down, so it comes
            // from the stored owned list, not from the response.
            STUserCharacter oldCharacter = CharacterInspector.instance.findOwnCharacter(res.result.levelUpCharacter.character.ToString());
            STUserCharacter newChracter = res.result.levelUpCharacter;

            WindowParam wParam = new WindowParam();
            wParam["msg"] = Languages.instance.find("LEVELUP_SUCCESS");
            wParam["oldChar"] = oldCharacter;
            wParam["newChar"] = newChracter;
            wParam.aniType = WindowAniType.NONE;
            wParam.onClose = (m) =>
            {
                _updateAllData();
            };
            
            // The per-character tables are keyed by the numeric code as a string, for example enum
            // value 5 gives key "5"; a key missing from the response makes the indexer throw.
            int characterCode = (int)res.result.levelUpCharacter.character;
            Player.instance.SetCharacterSkillFactor(characterCode.ToString(), res.result.characterSkillFactor[characterCode.ToString()]);
            Player.instance.SetCharNextLevelRequires(characterCode.ToString(), res.result.characterNextLevelRequires[characterCode.ToString()]);
            Player.instance.SetCharNextLevelCoinRequires(characterCode.ToString(), res.result.nextLevelCoinRequires[characterCode.ToString()]);

            WindowsManager.instance.dialogue<UIGradeUp>("charactershop/ui_gradeUp", wParam, true);
            CharacterInspector.instance.updateOwnCharacter(res.result.levelUpCharacter);
            // The screen is refreshed now and again when the grade-up dialog closes.
            _updateAllData();
        }

        /// <summary>
        /// Redraws the gacha buttons, the main viewer and the level-up button, turns device input
        /// back on and resyncs the list.
        /// </summary>
        private void _updateAllData()
        {
            _setGachaButton();
            _characterViewer.display(null);
            _btnLevelUp.gameObject.SetActive(_characterViewer.IsUpgrade);
            _btnLevelUp.SetText("txtprice", _characterViewer.LevelupPrice.ToString("N0"));  // N0은 천 단위 ','표시
            // Turns input back on after _onLoadSpin turned it off while the spin result shows.
            DeviceInputManager.instance.enable = true;

            _scrollview.sync();
        }

        /// <summary>
        /// Handles only clicks on real items: the clicked item's "code" becomes the displayed
        /// character.
        /// </summary>
        private void _onItemMouseEvent(MouseEvent2D evt)
        {
            if (null == evt.target || evt.type != TouchState.MOUSE_CLICK) return;

            _strSelectedCharacterCode = ((GridItemBase2)evt.target).param["code"].ToString();
            // CHARACTER_11 and CHARACTER_17 are skipped completely: the viewer, selection and list
            // highlight stay as they were.
            if (_strSelectedCharacterCode == EnumCharacter.CHARACTER_11.ToString() || _strSelectedCharacterCode == EnumCharacter.CHARACTER_17.ToString()) return;
            _changeMainCharacter(_strSelectedCharacterCode);
            // The valid selection moves only for owned characters, so viewing a character that is
            // not owned and then closing keeps the last owned pick.
            if (CharacterInspector.instance.hasCharacter(_strSelectedCharacterCode) == true)
                _eValidSelectedCharacter = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), _strSelectedCharacterCode);
            // The list highlight follows the displayed code even when that character is not owned.
            _scrollview.select(_strSelectedCharacterCode);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates one model per character in allCharacters, with its enum name as "code", and
        /// shows the list from index 0; twenty characters give twenty models.
        /// </summary>
        private void _setCharacterScrollView()
        {
            _characterModels = new BaseModel[CharacterInspector.instance.allCharacters.Length];

            for (int i = 0; i < _characterModels.Length; ++i)
            {
                _characterModels[i] = new BaseModel();
                _characterModels[i]["code"] = CharacterInspector.instance.allCharacters[i].ToString();
            }

            _scrollview.setModels(_characterModels);
            _scrollview.display(0);
        }
        private void _startViewerUpdate()
        {
            
                _storageStageMchar = CharacterDataUtil.adapterSingleCharacter();
                if (Player.instance.charState == Player.CharacterState.STAGE)
                        _mainChar = _storageStageMchar[0];

            

            _mainChar = CharacterDataUtil.adaptSingleCharacter();

            
        }
        /// <summary>
        /// Sends a change request only when the owned selection differs from the player's active
        /// character; when they match, the callback runs at once with null.
        /// </summary>
        private void _reqCharacterChange(Http.__CallBack onResponse)
        {
            // The names are compared lowercased, so a case-only difference counts as the same
            // character.
            bool skipToStage = Player.instance.m.activeCharacter.ToString().ToLower() == _eValidSelectedCharacter.ToString().ToLower();

            if (skipToStage)
            {
                onResponse(null);
            }
            else
            {
                // With no valid selection, nothing is sent and the callback never runs, so the
                // window stays open.
                if (_eValidSelectedCharacter == EnumCharacter.NONE)
                    return;
                var http = new Http();
                http["character"] = (int)_eValidSelectedCharacter;

                http.send("character/change2", "get", onResponse);
            }
        }
        /// <summary>
        /// Closes the shop after the change; the response itself is not read, and it is null when
        /// no request was sent.
        /// </summary>
        private void _onCharacterChange(Response res)
        {
            this.hide();
        }

        /// <summary>
        /// Kind and tutorial mode of the most recent spin dialog; _onCloseDialogue and _onLoadSpin
        /// read them after the dialog closes.
        /// </summary>
        private bool _isPremiumGacha = false;
        private bool _isTutorial = false;
        /// <summary>
        /// Records the spin kind and tutorial mode, then opens the ask-gacha dialog with both
        /// flags; the server call happens only after the dialog closes with ok.
        /// </summary>
        private void _characterSpin(bool premium, bool isTutorial = false)
        {
            _isPremiumGacha = premium;
            _isTutorial = isTutorial;

            WindowParam wParam = new WindowParam();
            wParam["premium"] = premium;
            wParam["tutorial"] = isTutorial;
            wParam.aniType = WindowAniType.THREAD_DROP;
            wParam.onClose = _onCloseDialogue;

            WindowsManager.instance.show<UIAskGacha>("charactershop/ui_askGacha", wParam, true, true);
        }

        private void _onCloseDialogue(BaseModel m)
        {
            // The request is sent only when the dialog returns a non-null "ok" that converts to
            // true.
            if (m["ok"] != null)
            {
                if (System.Convert.ToBoolean(m["ok"]))
                {
                    var http = new Http();

                    // The spin kind comes from the stored field, not from the dialog's model.
                    STCharacterSpin spin = new STCharacterSpin();
                    spin.premiumSpin = _isPremiumGacha;
                    http.addParam(spin);

                    http.send("character/spin", "get", _onLoadSpin);
                }
            }
        }

        /// <summary>
        /// Shows the localized message that a gacha spin cannot be done.
        /// </summary>
        private void _gachaImpossibleMsg()
        {
            WindowParam wParam = new WindowParam();
            wParam["msg"] = Languages.instance.find("GACHA_IMPOSSIBLE");
            wParam.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(wParam);
        }

        /// <summary>
        /// Turns off both gacha colliders and starts a coroutine that turns them back on after half
        /// a second, so a second tap in that window is not registered.
        /// </summary>
        private void _btnGachaClickOff()
        {
            _btnNomalGacha.GetComponent<BoxCollider>().enabled = false;
            _btnPremiumGacha.GetComponent<BoxCollider>().enabled = false;

            StopCoroutine(_btnGachaClickOn());
            StartCoroutine(_btnGachaClickOn());
        }
        private IEnumerator _btnGachaClickOn()
        {
            // Waits 0.5 seconds of scaled game time before the colliders accept clicks again.
            yield return new WaitForSeconds(0.5f);
            _btnNomalGacha.GetComponent<BoxCollider>().enabled = true;
            _btnPremiumGacha.GetComponent<BoxCollider>().enabled = true;
        }

        /// <summary>
        /// Returns the position of the first model whose code matches case-insensitively, for
        /// example "character_2" finds "CHARACTER_2", or -1 when no model matches.
        /// </summary>
        private int _findCharacterIndexOfScrollView(string sCharacterCode)
        {
            for (int i = 0; i < _characterModels.Length; ++i)
            {
                if (_characterModels[i]["code"] != null &&
                    _characterModels[i]["code"].ToString().ToLower() ==
                        sCharacterCode.ToLower())
                    return i;
            }

            return -1;
        }
        /// <summary>
        /// Handles the spin result: finishes the tutorial step if the spin was part of it, stores
        /// the new goods and level data, and opens the result window with input turned off.
        /// </summary>
        private void _onLoadSpin(Response res)
        {
            if (_isTutorial)
            {
                TutorialManager.instance.complete(TutorialStep.CHARACTERSHOP);
            }

            // Owned goods are replaced before _setGachaButton, so the coupon counts shown on the
            // buttons already include the coupons used by this spin.
            Player.instance.ownGoods = res.result.ownGoods;

            _setGachaButton();
            // Input stays off until _updateAllData turns it back on, which the non-tutorial close
            // path below calls.
            DeviceInputManager.instance.enable = false;
            
            Player.instance.SetCharacterSkillFactor(res.result.characterSkillFactor);
            Player.instance.SetCharNextLevelRequires(res.result.characterNextLevelRequires);
            Player.instance.SetCharNextLevelCoinRequires(res.result.nextLevelCoinRequires);

            var wParam = new WindowParam();
            wParam.aniType = WindowAniType.NONE;
            wParam["characters"] = res.result.spinCharacters;
            wParam["isPremiumGacha"] = _isPremiumGacha;
            wParam["tutorial"] = _isTutorial;
            // In tutorial mode, closing the result shows the tutorial message and then clears the
            // flag, cleans up windows and closes the shop; otherwise the shop is refreshed.
            wParam.onClose = (m) =>
            {
                if (_isTutorial)
                {
                    string tutorialText = TutorialManager.instance.findLanguage(0, TutorialStep.CHARACTERSHOP);
                    WindowsManager.instance.ShowMsgDialog(tutorialText, (modal) =>
                    {
                        _isTutorial = false;
                        WindowsManager.instance.cleanInvalidWindows();
                        hide();
                    });
                }
                else
                {
                    _updateAllData();
                }
            };

            // Records a different retention event for premium and normal spins.
            if (_isPremiumGacha) ADBrixManager.Instance.Retention(ADBrixManager.eRetentions.character_ticketdia);
            else ADBrixManager.Instance.Retention(ADBrixManager.eRetentions.character_ticketcoin);

            WindowsManager.instance.show<UICharacterSpinResult>("charactershop/ui_characterSpinResult_2018", wParam, true, true);
        }
        #endregion

    }
}
