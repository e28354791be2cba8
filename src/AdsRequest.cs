/*
 * Connects the game server's ad limits and rewards to AdsMgr's rewarded video. RequestAdView
 * fetches the reward, the daily maximum and today's view count. ShowVideo uses those counts to
 * decide whether a video may play. AdsMgr reports the result to RequestAdReward, which either
 * posts a reward claim or shows a failure dialog. The results go out through three optional
 * delegates.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;
using Game;
using Api;
using UnityEngine.Events;

public class AdsRequest
{

    public __onResponseAdView onResponseAdView = null;
    public __onResponseAdReward onResponseAdReward = null;
    public __onShowVideoResult onShowVideoResult = null;



    public delegate void __onResponseAdReward(Api.Response res);
    public delegate void __onResponseAdView(Api.Response res);
    public delegate void __onShowVideoResult(bool show);


    private int _nMaxView;
    /// <summary>
    /// Both counts are 0 until _onLoadReqAdView runs, and ShowVideo then blocks because 0 &lt;= 0,
    /// so RequestAdView must finish first.
    /// </summary>
    private int _nMyView;

    private int _coinAmount;

    private STPrize _reward;

    eAdRequestType _eAdType;




    public int MaxView { get { return _nMaxView; } }
    public int MyView { get { return _nMyView; } }

    public int CoinAmount { get { return _coinAmount; } set { _coinAmount = value; } }

    public STPrize Reward { get { return _reward; } }


    /// <summary>
    /// The ad type is kept, because RequestAdReward sends it again in the reward post.
    /// </summary>
    public void RequestAdView(eAdRequestType adType)
    {
        _eAdType = adType;
        Http http = new Http();
        http["adRequest"] = _eAdType;
        http.send("user/ad/view", "get", _onLoadReqAdView);
    }

    /// <summary>
    /// The loading indicator is hidden here as well, because on a timeout OnStartShowVideo never
    /// runs. onShowVideoResult hears the outcome before any server call is made.
    /// </summary>
    public void RequestAdReward(bool isShow)
    {
        PreLoader.instance.miniLoading(false);


        if (onShowVideoResult != null)
        {
            onShowVideoResult.Invoke(isShow);
        }

        if (isShow == true)
        {
            Http http = new Http();
            // Both fields carry the unit id that AdsMgr recorded for the video shown, which is the
            // default rewarded unit for the overload used here.
            http["unitId"] = AdsMgr.Inst.ShowingVideoUnitID;
            http["adId"] = AdsMgr.Inst.ShowingVideoUnitID;
            http["adRequest"] = _eAdType;
            http["coinAmount"] = _coinAmount;

            if (_eAdType == eAdRequestType.TIME_EXTEND)
            {
                BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.ad_time);
            }


            http.send("user/ad/reward", "post", _onLoadUserAdReward);
        }
        else
        {
            // A false result, from a load timeout or from leaving the app, shows a localized
            // failure dialog and posts nothing.
            WindowsManager.instance.ShowMsgDialog(Languages.instance.find("AD_FAIL"), null);
        }
    }





    /// <summary>
    /// The response is ignored. The method matches the Response callback shape so that it can be
    /// passed where one is expected.
    /// </summary>
    public void DirectShowVideo(Response res)
    {

        ShowVideo();

    }



    public void ShowVideo()
    {

        // For example, with a maximum of 5 and 5 views today, the AD_FULL dialog appears and no
        // video is requested.
        if (_nMaxView <= _nMyView)
        {
            WindowsManager.instance.ShowMsgDialog(Languages.instance.find("AD_FULL"), null);
            return;
        }

        PreLoader.instance.miniLoading(true);

        // RequestAdReward receives AdsMgr's true or false completion, and OnStartShowVideo clears
        // the loading indicator once playback begins.
        AdsMgr.Inst.ShowVideo(RequestAdReward,OnStartShowVideo);
    }



    /// <summary>
    /// The view counts are copied from this response and are not changed anywhere else in this
    /// class.
    /// </summary>
    public void _onLoadReqAdView(Response res)
    {
        _reward = res.result.adReward;
        _nMaxView = res.result.adMaxCount;
        _nMyView = res.result.adTodayCount;
        if (onResponseAdView != null)
        {
            onResponseAdView.Invoke(res);
        }
    }





    public void _onLoadUserAdReward(Response res)
    {
        if (onResponseAdReward != null)
        {
            onResponseAdReward.Invoke(res);
        }
    }

    void OnStartShowVideo()
    {
        PreLoader.instance.miniLoading(false);
    }
}
