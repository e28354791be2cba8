/*
 * Shows a window offering a rewarded video ad. The window reads the reward, the daily cap, today's
 * view count and the request type from its window params, and fills in the title, tip, reward icon
 * and amount. Tapping watch checks the cap and plays a video through AdsMgr. A completed view
 * posts to user/ad/reward, and the response opens an item result window. For IN_STORY requests,
 * closing that result window raises the local count, refreshes the tip and hides this window; for
 * HEART requests this window hides as soon as the result window opens.
 */
using Api;
using Evrera;
using UnityEngine;
using Evrera.Net;
using UnityEngine.Events;

namespace Game
{
    public class UIAd : MonoWindow
    {
        private ButtonForNGUI _btnWatch;

        /// <summary>
        /// Daily cap and today's count, both from params. ShowAds compares them, and only
        /// onCloseResultWindow raises _nMyView locally.
        /// </summary>
        private int _nMaxView;
        private int _nMyView;

        private UISprite _spRewardIcon;
        private UILabel _txtRewardCnt;

        /// <summary>
        /// Request type that decides whether this window hides right away, after the result window
        /// closes, or not at all.
        /// </summary>
        private eAdRequestType _eAdType;

        #region virtual function.
        protected override void _onAwake()
        {
            base._onAwake();
        }
        #endregion

        #region public function.
        public override void init()
        {
            base.init();
            // initInstances reads param, so the window params must already hold adReward,
            // adMaxCount, adTodayCount and adRequest when init runs.
            initInstances();
        }

        #endregion

        #region inner function

        public void initInstances()
        {
            // text
            UILabel txtTitle = Finder.findChild<UILabel>(transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
            txtTitle.text = Languages.instance.find("WATCH_AD_TITLE");

            _btnWatch = Finder.findChild<ButtonForNGUI>(transform, "btnWatch");
            _btnWatch.onMouseClick = delegate (MouseEvent2D evt)
            {
                // 광고 보여주기
                ShowAds();
            };

            ButtonForNGUI btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            btnClose.onMouseClick = delegate (MouseEvent2D evt)
            {
                hide();
            };

            STPrize reward = param["adReward"] as STPrize;
            _nMaxView = (int)param["adMaxCount"];
            _nMyView = (int)param["adTodayCount"];
            _eAdType = (eAdRequestType)param["adRequest"];

            UILabel txtTip = Finder.findChild<UILabel>(transform, "spMsgBox/txt");
            // The format string takes today's count and the cap as its two arguments; with 2 views
            // of 5 both numbers 2 and 5 are passed in that order.
            string strTip = string.Format(Languages.instance.find("WATCH_AD_TIP"), _nMyView, _nMaxView);
            txtTip.text = strTip;

            _spRewardIcon = Finder.findChild<UISprite>(transform, "itemNew/sprite");
            if(_spRewardIcon != null)
            {
                _spRewardIcon.spriteName = ProductInspector.instance.ItemIcon(reward.goodsType);
            }
            _txtRewardCnt = Finder.findChild<UILabel>(transform, "itemNew/txt");
            if(_txtRewardCnt != null)
            {
                // N0 adds group separators, so an amount of 1500 shows as x1,500 in a culture that
                // uses commas.
                _txtRewardCnt.text = "x" + reward.amount.ToString("N0");
            }

            // Video ads are prepared during setup, before the first tap on watch.
            AdsMgr.Inst.InitVideoAds();


            _initialized = true;
        }


        private void onEndShow(BaseModel m)
        {
            Http h = new Http();

            // Both ids come from the model built in EndVideoAds. coinAmount is always sent as 0
            // from here.
            h["unitId"] = m["unitId"];
            h["adId"] = m["adId"] as string;
            h["adRequest"] = _eAdType;
            h["coinAmount"] =  0;

            h.send("user/ad/reward", "post", _onLoadUserAdReward);
        }

        private void _onLoadUserAdReward(Response res)
        {
            WindowParam prm = new WindowParam();

            prm["title"] = Languages.instance.find("AD_RESULT_TITLE");
            prm["goodsType"] = res.result.adReward.goodsType;
            prm["amount"] = res.result.adReward.amount;
            prm.aniType = WindowAniType.THREAD_DROP;

            // Only IN_STORY waits for the result window to close before counting the view and
            // hiding this window.
            if(_eAdType == eAdRequestType.IN_STORY)
            {
                prm.onClose = onCloseResultWindow;
            }

            WindowsManager.instance.show<UIItemPurchaseResultWindow>("storyworld/ui_itemPurchaseResult", prm, true, true);

            // HEART closes this window right after the result window opens. Any other type leaves
            // it open with the count unchanged.
            if (_eAdType == eAdRequestType.HEART)
            {
                hide();
            }
        }

        private void onCloseResultWindow(BaseModel m)
        {
            // The count is raised locally instead of being fetched again. A tip showing 2/5
            // becomes 3/5 just before the window hides.
            _nMyView++;
            UILabel txtTip = Finder.findChild<UILabel>(transform, "spMsgBox/txt");
            string strTip = string.Format(Languages.instance.find("WATCH_AD_TIP"), _nMyView, _nMaxView);

            if(txtTip != null)
            {
                txtTip.text = strTip;
            }

            hide();
        }

        private void ShowAds()
        {
            // Reaching the cap counts as full: with a cap of 5 and 5 views, AD_FULL is shown and
            // no video plays.
            if (_nMaxView <= _nMyView)
            {
                WindowsManager.instance.ShowMsgDialog(Languages.instance.find("AD_FULL"), null);
                return;
            }



            // EndVideoAds receives whether the video was actually shown; the second argument is
            // passed as null.
            AdsMgr.Inst.ShowVideo(EndVideoAds, null);
        }

        // 영상 광고가 끝나면
        private void EndVideoAds(bool isShow)
        {
            // A shown video is reported to the server; a failed one only shows the AD_FAIL dialog.
            if (isShow)
            {
                BaseModel m = new BaseModel();
                // unitId and adId are both filled from the unit id of the video that was showing.
                m["unitId"] = AdsMgr.Inst.ShowingVideoUnitID;
                m["adId"] = AdsMgr.Inst.ShowingVideoUnitID;
                onEndShow(m);

            }
            else
            {
                WindowsManager.instance.ShowMsgDialog(Languages.instance.find("AD_FAIL"), null);
            }

        }

        #endregion
    }
}
