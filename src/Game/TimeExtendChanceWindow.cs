/*
 * Offers the player more play time during a 9-second countdown. The player can watch a rewarded ad
 * or pay with diamonds or a premium coupon, and the window then hides itself with the choice
 * written into its param. init wires the buttons, starts an ad-count request and only then arms
 * the countdown that _onUpdate runs. A paid choice goes through a confirm dialog and then an HTTP
 * request whose reply decides the close type. The countdown is paused during that request and
 * resumed if it fails, and hide records closeType and useCoupon for the opener to read.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;

namespace Game
{
    public class TimeExtendChanceWindow : MonoWindow
    {
        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnAddAD20Sec;
        private UILabel labelADViewCount;
        private AdsRequest adsRequest;
        private ButtonForNGUI _btnAdd20Sec;
        private Transform transNormal_20;
        private UILabel labelNormalAmount_20;
        private UISprite sprNormal_20;
        private Transform tranCoupon_20;
        private UILabel labelCouponlAmount_20;
        private UISprite sprCoupon_20;

        private UISprite m_sprTime;
        private UILabel m_LabelTime;
        private UILabel m_LabelMyCash;
        private UILabel m_LabelMyCashTitle;
        private TweenRotation m_tweenRot;

        /// <summary>
        /// Countdown length in seconds; reaching it hides the window with close type Close.
        /// </summary>
        private const float m_fLimitTime = 9f;
        private float m_fAccumTime;
        /// <summary>
        /// Last whole second shown, starting at -1 so the first counted frame always updates the
        /// label.
        /// </summary>
        private int m_nRestoreTime;
        private int m_nStageNum = 0;
        private string m_closeType;
        /// <summary>
        /// Seconds to buy, sent to the server and mapped back to a close type; only the 20-second
        /// button sets it.
        /// </summary>
        private int m_nFlagSendTime = 0;
        private bool m_bUseCoupon = false;
        /// <summary>
        /// The countdown runs only while this is true. It is set at the end of init, and cleared on
        /// timeout or while a purchase request is pending.
        /// </summary>
        private bool m_bCheckLoad = false;
        /// <summary>
        /// Set when the ad is opened; nothing in this class clears it, so the countdown stays
        /// stopped from then on.
        /// </summary>
        private bool m_bCountStop = false;
        private int m_nExtendCount;
        protected override void _onAwake()
        {
            base._onAwake();
            m_nStageNum = 0;
            m_fAccumTime = 0;
            m_nRestoreTime = -1;
            m_bCheckLoad = false;
            m_bUseCoupon = false;
            m_bCountStop = false;
        }
        
        protected override void _onDestroy()
        {
            base._onDestroy();
        }
        protected override void _onUpdate()
        {
            if (!m_bCheckLoad)
                return;

            if (m_bCountStop)
                return;

            // The countdown pauses whenever another window is the current one.
            if (WindowsManager.instance.current() != null)
            {
                if (WindowsManager.instance.current().GetType() != typeof(TimeExtendChanceWindow))
                {
                    return;
                }
            }

            m_fAccumTime += Time.deltaTime;
            
			if (m_fAccumTime >= m_fLimitTime)
            {
                m_sprTime.fillAmount = 0;
                m_LabelTime.text = string.Format("{0}", 0);
                m_fAccumTime = 0f;

                m_closeType = "Close";
                m_bCheckLoad = false;
                hide();
                return;
            }

            // Drains the ring by the frame time and refills it to 1 at each new whole second
            // below, so it empties roughly once per second.
            m_sprTime.fillAmount = (m_sprTime.fillAmount - Time.deltaTime) / 1F;

            // For example, at 3.2 seconds elapsed the label shows 9 - 3 = 6 and a tick sound
            // plays.
            if ((int)m_fAccumTime != m_nRestoreTime)
            {
                m_sprTime.fillAmount = 1f;
                m_nRestoreTime = (int)m_fAccumTime;
                m_LabelTime.text = string.Format("{0}", m_fLimitTime - m_nRestoreTime);
                SoundManager.instance.play("se_36");

                // Speeds up the light rotation for the last five seconds.
                if (m_fLimitTime - m_nRestoreTime <= 5)
                   m_tweenRot.duration = 0.2f;
            }           
        }

        

        public override void init()
        {
            base.init();
            Debug.Log("Init");
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");

            adsRequest = new AdsRequest();
            adsRequest.onResponseAdView = _onResponseAdView;
            adsRequest.onResponseAdReward = _onResponseAdReward;
            // The reply fills the free-view counter through _onResponseAdView.
            adsRequest.RequestAdView(Api.eAdRequestType.TIME_EXTEND);

            _btnAddAD20Sec = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Btn10Sec");
            labelADViewCount = Finder.findChild<UILabel>(transform, "Container_0/Btn10Sec/ViewCount");

            _btnAdd20Sec = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Btn20Sec");
            transNormal_20 = Finder.findChild<Transform>(transform, "Container_0/Btn20Sec/Normal");
            labelNormalAmount_20 = Finder.findChild<UILabel>(transform, "Container_0/Btn20Sec/Normal/Amount");
            sprNormal_20 = Finder.findChild<UISprite>(transform, "Container_0/Btn20Sec/Normal/Icon");
            tranCoupon_20 = Finder.findChild<Transform>(transform, "Container_0/Btn20Sec/Coupon");
            labelCouponlAmount_20 = Finder.findChild<UILabel>(transform, "Container_0/Btn20Sec/Coupon/Amount");
            sprCoupon_20 = Finder.findChild<UISprite>(transform, "Container_0/Btn20Sec/Coupon/Icon");

            m_LabelTime = Finder.findChild<UILabel>(transform, "Container_0/Time/Label");
            m_sprTime = Finder.findChild<UISprite>(transform, "Container_0/Time/progressive");
            m_sprTime.fillAmount = 1f;

            m_LabelMyCashTitle = Finder.findChild<UILabel>(transform, "Container_0/Mycash/Label");
            m_LabelMyCash = Finder.findChild<UILabel>(transform, "Container_0/Mycash/iconCash/Label");

            m_LabelMyCashTitle.text = Languages.instance.find("EXTEND_TIME_LABEL");

            m_tweenRot = Finder.findChild<TweenRotation>(transform, "Container_0/Effect/light");

            _btnClose.onMouseClick = _onClickClose;
            _btnAddAD20Sec.onMouseClick = _onClickAdBtn;
            _btnAdd20Sec.onMouseClick = _onClickBtn;

            _compoInitialized();
			// The stage number and extension count come from the opener's param and are sent with
			// a purchase; the countdown starts only after they are read.
			m_nStageNum = System.Convert.ToInt32(this.param["stageNum"].ToString());
			m_nExtendCount = System.Convert.ToInt32(this.param["count"].ToString());
            m_bCheckLoad = true;

            _initialized = true;
        }

        

        public override void hide()
        {
            base.hide();
            // Only the three known close types are passed back through param; any other value is
            // logged instead.
            switch (m_closeType)
            {
                case "Close":
                case "10SecAdd":
                case "20SecAdd":
                    param["closeType"] = m_closeType;
                    param["useCoupon"] = m_bUseCoupon;
                    break;
                default:
                    MonoConsole.error("invaild close type");
                    break;
            }
        }

        void _compoInitialized()
        {
            // With no premium time-extend coupon, the button shows the diamond price of the
            // product whose goods type matches the code below. Otherwise it shows the coupon count
            // and icon.
            var coupon = Player.instance.GetOwnCoupon(CouponItemType.Coupon_PremiumTimeExtend);

            if (coupon == null)
            {
                transNormal_20.gameObject.SetActive(true);
                tranCoupon_20.gameObject.SetActive(false);

                Api.STProduct product = null;
                for (var i = 0; i < ProductInspector.instance.timeExtendProductList.Count; i++)
                {
                    if (ProductInspector.instance.timeExtendProductList[i].goodsType == "IT3004")
                    {
                        product = ProductInspector.instance.timeExtendProductList[i];
                        break;
                    }
                }
                labelNormalAmount_20.text = product.discountedPrice.ToString();
                sprNormal_20.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod);
            }
            else
            {
                transNormal_20.gameObject.SetActive(false);
                tranCoupon_20.gameObject.SetActive(true);
                labelCouponlAmount_20.text = coupon.amount.ToString();

                var row = ProductInspector.instance.findItemRow(coupon.goodsType);
                sprCoupon_20.spriteName = row.imgcode;
            }

            m_LabelMyCash.text = Player.instance.m.totalDiamond.ToString();
        }

        private void _onClickClose(MouseEvent2D evt)
        {
            m_closeType = "Close";
            hide();
        }

        private void _onResponseAdView(Api.Response res)
        {
            int restCount = adsRequest.MaxView - adsRequest.MyView;
            // For example, a limit of 3 with 1 view gives FREE 2/3.
            labelADViewCount.text = "FREE " + restCount + "/" + adsRequest.MaxView;
        }

        private void _onResponseAdReward(Api.Response res)
        {
            // A rewarded ad gives the same close type as the 20-second purchase.
            m_closeType = "20SecAdd";
            hide();
        }

        private void _onClickAdBtn(MouseEvent2D evt)
        {
            m_bCountStop = true;
            adsRequest.ShowVideo();
        }
        private void _onClickBtn(MouseEvent2D evt)
        {
            // Whether the coupon panel is visible decides if the dialog asks for a coupon or for
            // the price shown on the button.
            _openConfirmTimeExtendUI(evt, tranCoupon_20.gameObject.activeSelf, labelNormalAmount_20.text, 20);
        }

        private void _openConfirmTimeExtendUI(MouseEvent2D evt, bool hasCoupon, string diamondAmount, int extendTime)
        {
            string msg = string.Format(Languages.instance.find("MSG_CONFIRM_DIAMOND_TIME_EXTEND"), diamondAmount, extendTime);
            // The coupon text replaces the diamond text, so no price is shown when a coupon will
            // be used.
            if (hasCoupon)
                msg = string.Format(Languages.instance.find("MSG_COMFIRM_COUPON_TIME_EXTEND"), extendTime);

            WindowParam param = new WindowParam();
            // The clicked button and coupon flag go into the dialog's param, and _onCloseConfirmUI
            // reads them back from its model.
            param["evtTarget"] = evt.target;
            param["msg"] = msg;
            param["hasCoupon"] = hasCoupon;
            param.onClose = _onCloseConfirmUI;
            param.aniType = WindowAniType.POP;

            WindowsManager.instance.ShowMsgAskDialog(param);
        }

        private void _onCloseConfirmUI(BaseModel m)
        {
            // Nothing happens unless the dialog was confirmed and still carries the clicked
            // button.
            if (m["ok"] != null && System.Convert.ToBoolean(m["ok"]))
            {
               
                if (m["evtTarget"] == null)
                    return;

                ButtonForNGUI btn = m["evtTarget"] as ButtonForNGUI;
              
                if(btn == _btnAdd20Sec)
                {
                    m_nFlagSendTime = 20;
                }

                m_bUseCoupon = System.Convert.ToBoolean(m["hasCoupon"]);
                // The countdown is held while the request is in flight.
                m_bCheckLoad = false;
                // Sends the seconds, stage and extension count as the type, stageNum and index
                // fields.
                SendHttpBuyTimeExtensionData(m_nFlagSendTime, m_nStageNum, m_nExtendCount);
            }
        }

        //Http request
        private void SendHttpBuyTimeExtensionData(int nExtensionTime, int nStageNum, int nIndex)
        {
            Http http = new Http();
            http.addParam(new Api.STExtendSecond()
            {
                type = nExtensionTime.ToString(),
                stageNum = nStageNum,
                index = nIndex.ToString()
            });

            http.send("game/extend/second", "get", onResponseExtendSecond);
        }

        private void onResponseExtendSecond(Api.Response res)
        {
            // Success needs both code 200 and the message SUCCESS; the seconds bought then pick
            // the close type.
            if (res.code == 200 && res.msg == "SUCCESS")
            {
                if (m_nFlagSendTime == 10)
                { 
                    m_closeType = "10SecAdd";
                }
                else if (m_nFlagSendTime == 20)
                {
                    m_closeType = "20SecAdd";
                }

                hide();
                
            }
            else
            {
                // On any failure the countdown resumes from where it stopped, so the player can
                // try again or let time run out.
                m_bCheckLoad = true;
            }
        }

        
    }
}
