/*
 * Wraps AdMob interstitial, banner and rewarded-video handling behind the AdsBaseMgr base class,
 * with one region for each ad kind. Each Init method first calls base.Init() and then does its own
 * setup. Two flags hold the state: banner readiness is set by the banner load handler, and the
 * reward-showing flag is set by the start and rewarded handlers. Reward results reach the caller
 * through the _AdmobRewards delegate stored by ShowReward.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using UnityEngine.Events;

public class AdsAdmobMgr : AdsBaseMgr
{
    /// <summary>
    /// Becomes false when InitBanner runs and true only in HandleOnLoadedBanner, so IsBannerReady
    /// reports whether a banner has loaded since the last init.
    /// </summary>
    private bool m_isBannerReady;
    private bool IsRewardShowing;


    #region Popup Admob

    /// <summary>
    /// The callback goes to the base class only when it is non-null, but the interstitial is shown
    /// either way.
    /// </summary>
    public override void ShowAds(UnityAction<bool> complete)
    {
        if (complete != null)
            base.ShowAds(complete);
        ShowInterstitaial();

    }



    public void Initialize(string appID)
    {
    }

    /// <summary>
    /// base.Init() runs before the first interstitial request so that the base setup is in place
    /// before any load starts.
    /// </summary>
    public void InitInterstitaial()
    {
        base.Init();
        Requestinterstitial();

    }

    public void ShowInterstitaial()
    {
    }

    public bool IsReadyAdsInterstitaial()
    {
        return false;
    }

    void Requestinterstitial()
    {
        string _unitId = AdsMgr.Inst.APPID_ADMOB_INTERSTITIAL;
    }

    private void HandleOnAdLoaded(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Requests a new interstitial as soon as one closes, so the next show has an ad loading.
    /// </summary>
    private void HandleOnAdClose(object sender, EventArgs args)
    {
        Requestinterstitial();
    }


    #endregion


    #region  Banner
    /// <summary>
    /// The pos argument is accepted but not used here. Readiness is cleared before the request, so
    /// IsBannerReady stays false until the load handler fires.
    /// </summary>
    public void InitBanner(eAdPos pos)
    {
        base.Init();
        m_isBannerReady = false;

        RequestBanner();
    }

    public bool IsBannerReady()
    {
        return m_isBannerReady;
    }

    public void ShowBanner()
    {
    }


    public void HideBanner()
    {
    }


    private void RequestBanner()
    {
    }


    void HandleOnLoadedBanner(object sender, EventArgs args)
    {
        m_isBannerReady = true;

    }

    void HandleOnCloseBanner(object sender, EventArgs args)
    {
    }

    void HandleOnLeaveAppBanner(object sender, EventArgs args)
    {

    }


    #endregion


    #region reward

    public void InitRewardADS()
    {
        base.Init();
    }

    public bool IsLoadedReward
    {
        get
        {
            return false;
        }
    }


    public void RequestRewardBasedVideo()
    {
    }

    /// <summary>
    /// Stores the callback for later use by the rewarded and leaving-application handlers, so each
    /// call replaces whatever callback was stored before.
    /// </summary>
    public bool ShowReward(onRewardAds evt)
    {
        _AdmobRewards = evt;

        return false;

    }

    public delegate void onRewardAds(bool isComplete);
    public onRewardAds _AdmobRewards;

    private void HandleOnRewardLoaded(object sender, EventArgs args)
    {
    }


    /// <summary>
    /// Clears the showing flag before it reports true, so the flag is already false while the
    /// callback runs.
    /// </summary>
    private void HadleOnAdRewarded(object sender, EventArgs args)
    {
        IsRewardShowing = false;
        _AdmobRewards(true);
    }

    private void HandleOnAdStarted(object sender, EventArgs args)
    {
        IsRewardShowing = true;
    }

    private void HandleOnOpening(object sender, EventArgs args)
    {
    }


    /// <summary>
    /// Leaving the app through an ad click reports false to the stored reward callback.
    /// </summary>
    private void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        _AdmobRewards(false);
    }


    #endregion

}
