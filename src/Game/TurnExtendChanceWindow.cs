/*
 * Shows a timed offer to extend the turn by one or two, paid either with a coupon the player owns
 * or with a diamond price. init finds the widgets, reads "stageNum" and "count" from the window
 * parameters, fills both offers, and starts a countdown that _onUpdate runs while this window is
 * current. Picking an offer opens a confirmation dialog. Accepting it pauses the countdown and
 * sends an HTTP request; success closes the window as "1TurnAdd" or "2TurnAdd", and failure
 * resumes the countdown. hide and threadClose write the close type and the coupon flag back into
 * param for the caller.
 */
using System;
using Api;
using DG.Tweening;
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
    public class TurnExtendChanceWindow : MonoWindow
    {
        #region inspector
        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnAdd10Sec;
        private ButtonForNGUI _btnAdd20Sec;

        //btn 10
        private Transform transNormal_10;
        private UILabel labelNormalAmount_10;
        private UISprite sprNormal_10;
        private Transform tranCoupon_10;
        private UILabel labelCouponlAmount_10;
        private UISprite sprCoupon_10;

        //btn 20
        private Transform transNormal_20;
        private UILabel labelNormalAmount_20;
        private UISprite sprNormal_20;
        private Transform tranCoupon_20;
        private UILabel labelCouponlAmount_20;
        private UISprite sprCoupon_20;

        private UISprite m_sprTime;
        private UILabel m_LabelTime;
        private UILabel m_LabelMyCash;

        private TweenRotation m_tweenRot;

        #endregion

        /// <summary>
        /// Countdown length in seconds. The label shows this minus the whole seconds elapsed, so it
        /// reads 9 down to 1, then 0 on timeout.
        /// </summary>
        private const float m_fLimitTime = 9.0f;
        private float m_fAccumTime = 0f;
        /// <summary>
        /// Last whole second shown. It starts at -1 so that on the first counted frame (elapsed
        /// truncates to 0) the label, sound and fill refresh at once.
        /// </summary>
        private int m_nRestoreTime = -1;
        private int m_nStageNum = 0;
        /// <summary>
        /// Result reported to the caller: "Close", "1TurnAdd" or "2TurnAdd". hide accepts no other
        /// value.
        /// </summary>
        private string m_closeType;
        /// <summary>
        /// Set to 1 or 2 when a confirmation is accepted. It is sent as the request type and later
        /// mapped to the close type.
        /// </summary>
        private int m_nFlagSendTurn = 0;
        private bool m_bUseCoupon = false;

        /// <summary>
        /// Gates _onUpdate. It is true after init, false while a purchase request is pending, and
        /// false after the timeout.
        /// </summary>
        private bool m_bCheckLoad = false;
        /// <summary>
        /// Taken from param "count" and sent as the request index.
        /// </summary>
        private int m_nExtendCount = 0;

        #region event
        /// <summary>
        /// Resets the timer and flags. The stage number and extend count are only filled in by
        /// init.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();

            m_nStageNum = 0;
            m_fAccumTime = 0f;
            m_nRestoreTime = -1;
            m_bCheckLoad = false;
            m_bUseCoupon = false;

            m_closeType = "Close";
        }
        protected override void _onDestroy()
        {
            base._onDestroy();
        }
        protected override void _onUpdate()
        {
            if (false == m_bCheckLoad)
                return;

            // Time does not advance while another window is current, so the countdown pauses and
            // picks up from the same elapsed time later.
            if (WindowsManager.instance.current().GetType() != typeof(TurnExtendChanceWindow))
                return;

            m_fAccumTime += Time.deltaTime;
            // Timeout closes the window as a plain "Close". Clearing m_bCheckLoad stops later
            // frames from calling hide again.
            if (m_fAccumTime >= m_fLimitTime)
            {
                m_sprTime.fillAmount = 0f;
                m_LabelTime.text = string.Format("{0}", 0);
                m_fAccumTime = 0f;
                m_closeType = "Close";
                m_bCheckLoad = false;
                hide();

                return;
            }

            // Drains the fill by the frame time. The fill is reset to 1 at each whole-second
            // boundary below, so the bar empties roughly once per second.
            m_sprTime.fillAmount = (m_sprTime.fillAmount - Time.deltaTime) / 1f;

            // Runs once per whole second. For example, at 2.3 s elapsed, (int) gives 2, which
            // differs from 1, so the label shows 9 - 2 = 7 and the tick sound plays.
            if((int)m_fAccumTime != m_nRestoreTime)
            {
                m_sprTime.fillAmount = 1f;
                m_nRestoreTime = (int)m_fAccumTime;
                m_LabelTime.text = string.Format("{0}", m_fLimitTime - m_nRestoreTime);
                SoundManager.instance.play("se_36", 0, 1, 1f, -1f);
                // From 5 seconds remaining (4 s elapsed) the light rotation tween switches to a
                // 0.2 s duration.
                if (m_fLimitTime - m_nRestoreTime <= 5.0)
                {
                    m_tweenRot.duration = 0.2f;
                }
            }
        }
        #endregion

        /// <summary>
        /// Widgets must be found before _compoInitialized and the click handlers use them. param
        /// must already hold "stageNum" and "count", whose values are parsed as integers via their
        /// string form.
        /// </summary>
        public override void init()
        {
            base.init();

            _btnClose = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/foundation/btnClose");
            _btnAdd10Sec = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/Btn10Sec");
            _btnAdd20Sec = Finder.findChild<ButtonForNGUI>(base.transform, "Container_0/Btn20Sec");

            transNormal_10      = Finder.findChild<Transform>(base.transform    , "Container_0/Btn10Sec/Normal");
            labelNormalAmount_10 = Finder.findChild<UILabel>(base.transform, "Container_0/Btn10Sec/Normal/Amount");
            sprNormal_10 = Finder.findChild<UISprite>(base.transform, "Container_0/Btn10Sec/Normal/Icon");

            tranCoupon_10 = Finder.findChild<Transform>(base.transform    , "Container_0/Btn10Sec/Coupon");
            labelCouponlAmount_10 = Finder.findChild<UILabel>(base.transform, "Container_0/Btn10Sec/Coupon/Amount");
            sprCoupon_10 = Finder.findChild<UISprite>(base.transform, "Container_0/Btn10Sec/Coupon/Icon");

            transNormal_20      = Finder.findChild<Transform>(base.transform    , "Container_0/Btn20Sec/Normal");
            labelNormalAmount_20 = Finder.findChild<UILabel>(base.transform, "Container_0/Btn20Sec/Normal/Amount");
            sprNormal_20 = Finder.findChild<UISprite>(base.transform, "Container_0/Btn20Sec/Normal/Icon");

            tranCoupon_20 = Finder.findChild<Transform>(base.transform    , "Container_0/Btn20Sec/Coupon");
            labelCouponlAmount_20 = Finder.findChild<UILabel>(base.transform, "Container_0/Btn20Sec/Coupon/Amount");
            sprCoupon_20 = Finder.findChild<UISprite>(base.transform, "Container_0/Btn20Sec/Coupon/Icon");

            m_LabelTime = Finder.findChild<UILabel>(base.transform , "Container_0/Time/Label");
            m_sprTime = Finder.findChild<UISprite>(base.transform, "Container_0/Time/progressive");
            m_sprTime.fillAmount = 1f;
            m_LabelMyCash = Finder.findChild<UILabel>(base.transform, "Container_0/Mycash/iconCash/Label");
            m_tweenRot = Finder.findChild<TweenRotation>(base.transform, "Container_0/Effect/light");

            

            _btnClose.onMouseClick = _onClickClose;
            _btnAdd10Sec.onMouseClick = _onClickBtn;
            _btnAdd20Sec.onMouseClick = _onClickBtn;

            _compoInitialized();

            // The countdown starts only after the stage and count are known, because a timeout or
            // purchase uses them.
            m_nStageNum = Convert.ToInt32(param["stageNum"].ToString());
            m_nExtendCount = Convert.ToInt32(param["count"].ToString());
            m_bCheckLoad = true;
            _initialized = true;           
        }

        /// <summary>
        /// Writes the same values that hide writes, so the caller receives the close type and
        /// coupon flag whichever close path runs.
        /// </summary>
        public override System.Collections.IEnumerator threadClose()
        {
            param["closeType"] = m_closeType;
            param["useCoupon"] = m_bUseCoupon;

            return base.threadClose();
        }

        /// <summary>
        /// An unknown close type is logged and not written to param, but the window still hides.
        /// </summary>
        public override void hide()
        {
            switch (m_closeType)
            {
                case "Close":
                case "1TurnAdd":
                case "2TurnAdd":
                    param["closeType"] = m_closeType;
                    param["useCoupon"] = m_bUseCoupon;
                    break;

                default:
                    MonoConsole.error("invaild close type");
                    break;
            }

            base.hide();
        }


        /// <summary>
        /// For each offer, an owned coupon shows the coupon panel with its amount and item image.
        /// Otherwise the normal panel shows the discounted price and purchase-method icon of the
        /// matching turn-extend product. Which panel is active later tells _onClickBtn whether a
        /// coupon is used.
        /// </summary>
        private void _compoInitialized()
        {
            STGoodsList normal10   = Player.instance.GetOwnCoupon(CouponItemType.Coupon_NormalTurnExtend);
            STGoodsList premium20 = Player.instance.GetOwnCoupon(CouponItemType.Coupon_PremiumTurnExtend);


            if(normal10 == null)
            {
                transNormal_10.gameObject.SetActive(true);
                tranCoupon_10.gameObject.SetActive(false);

                STProduct tempProduct = null;
                // Linear search that takes the first product whose goodsType matches.
                for (int i = 0; i < ProductInspector.instance.turnExtendProductList.Count; ++i)
                {
                    if (ProductInspector.instance.turnExtendProductList[i].goodsType == "IT3006")
                    {
                        tempProduct = ProductInspector.instance.turnExtendProductList[i];
                        break;
                    }
                }
                labelNormalAmount_10.text = tempProduct.discountedPrice .ToString();
                sprNormal_10.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(tempProduct.purchaseMethod, string.Empty);
            }
            else
            {
                transNormal_10.gameObject.SetActive(false);
                tranCoupon_10.gameObject.SetActive(true);

                labelCouponlAmount_10.text = normal10.amount.ToString();
                MCsvItem row = null;
                row = ProductInspector.instance.findItemRow(normal10.goodsType);
                sprCoupon_10.spriteName = row.imgcode;
            }
            if (premium20 == null)
            {
                transNormal_20.gameObject.SetActive(true);
                tranCoupon_20.gameObject.SetActive(false);

                STProduct tempProduct = null;
                for (int i = 0; i < ProductInspector.instance.turnExtendProductList.Count; ++i)
                {
                    if (ProductInspector.instance.turnExtendProductList[i].goodsType == "IT3008")
                    {
                        tempProduct = ProductInspector.instance.turnExtendProductList[i];
                        break;
                    }
                }
                labelNormalAmount_20.text = tempProduct.discountedPrice.ToString();
                sprNormal_20.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(tempProduct.purchaseMethod, string.Empty);
            }
            else
            {
                transNormal_20.gameObject.SetActive(false);
                tranCoupon_20.gameObject.SetActive(true);

                labelCouponlAmount_20.text = premium20.amount.ToString();
                MCsvItem row = null;
                row = ProductInspector.instance.findItemRow(premium20.goodsType);
                sprCoupon_20.spriteName = row.imgcode;
            }

            // Shows the player's current diamond total next to the offers.
            m_LabelMyCash.text = Player.instance.m.totalDiamond.ToString();
        }

        private void _onClickClose(MouseEvent2D evt)
        {
            m_closeType = "Close";
            hide();
        }

        /// <summary>
        /// Both offer buttons share this handler and are told apart by the event target. The coupon
        /// panel's active state becomes hasCoupon, and the normal price text is passed even when
        /// the coupon panel is shown.
        /// </summary>
        private void _onClickBtn(MouseEvent2D evt)
        {
            if(evt.target == _btnAdd10Sec)
            {
                _openConfrimTurnExtendUI(evt, tranCoupon_10.gameObject.activeSelf, labelNormalAmount_10.text, 1);
            }
            else if(evt.target == _btnAdd20Sec)
            {
                _openConfrimTurnExtendUI(evt, tranCoupon_20.gameObject.activeSelf, labelNormalAmount_20.text, 2);
            }
        }

        private void _openConfrimTurnExtendUI(MouseEvent2D evt, bool hasCoupon, string diamondAmount, int extendTurn)
        {
            // The diamond message is formatted with the price and turn count. With a coupon it is
            // replaced by a message that takes only the turn count.
            string msg = string.Format(Languages.instance.find("MSG_CONFIRM_DIAMOND_TURN_EXTEND"), diamondAmount, extendTurn);
            if (hasCoupon)
                msg = string.Format(Languages.instance.find("MSG_COMFIRM_COUPON_TURN_EXTEND"), extendTurn);                

            WindowParam param = new WindowParam();
            // The clicked button travels through the dialog so _onCloseConfirmUI can tell which
            // offer was confirmed.
            param["evtTarget"] = evt.target;
            param["msg"] = msg;
            param["hasCoupon"] = hasCoupon;
            param.onClose = _onCloseConfirmUI;
            param.aniType = WindowAniType.POP;


            WindowsManager.instance.ShowMsgAskDialog(param);
        }

        /// <summary>
        /// Acts only when the dialog returns "ok" as true. Cancelling leaves the countdown state
        /// unchanged.
        /// </summary>
        private void _onCloseConfirmUI(Evrera.Net.BaseModel m)
        {
            if (m["ok"] != null && Convert.ToBoolean(m["ok"]))
            {
                if (m["evtTarget"] == null)
                    return;

                ButtonForNGUI btn = m["evtTarget"] as ButtonForNGUI;
                if(btn == _btnAdd10Sec)
                {
                    m_nFlagSendTurn = 1;
                }
                else if(btn == _btnAdd20Sec)
                {
                    m_nFlagSendTurn = 2;
                }                

                // The coupon choice is the one captured when the dialog was opened, not re-read
                // from the panels.
                m_bUseCoupon = Convert.ToBoolean(m["hasCoupon"]);

                // The countdown is held while the request is in flight.
                m_bCheckLoad = false;
                SendHttpBuyTurnExtensionData(m_nFlagSendTurn, m_nStageNum, m_nExtendCount);
            }

        }

        /// <summary>
        /// Sends the turn count and index as strings and the stage number as an int. The reply goes
        /// to onResponseExtendTurn.
        /// </summary>
        private void SendHttpBuyTurnExtensionData(int nExtensionTurn, int nStageNum, int nIndex)
        {
            Http http = new Http();
            http.addParam(new STExtendSecond()
            {
                type = nExtensionTurn.ToString(),
                stageNum = nStageNum,
                index = nIndex.ToString()
            });
            http.send("game/extend/turn", "get", onResponseExtendTurn);
        }

        private void onResponseExtendTurn(Response res)
        {
            // Success needs both HTTP code 200 and the message "SUCCESS". The close type then
            // follows the confirmed offer: 1 gives "1TurnAdd" and 2 gives "2TurnAdd".
            if (res.code == 200 && res.msg == "SUCCESS")
            {
                if(m_nFlagSendTurn == 1)
                {
                    m_closeType = "1TurnAdd";
                }
                else if(m_nFlagSendTurn == 2)
                {
                    m_closeType = "2TurnAdd";
                }

                hide();
            }
            else
            {
                // On failure the countdown resumes from the time already elapsed, because
                // m_fAccumTime is not reset, and the window stays open for another try.
                m_bCheckLoad = true;
            }
        }
    }
}
