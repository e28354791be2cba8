/*
 * Runs the AdMob SDK for the whole game as one scene-persistent singleton that holds a banner, an
 * interstitial and the shared rewarded-video instance. Awake initializes the SDK, subscribes to
 * the rewarded-video events once and preloads a video. Callers use ShowVideo, which swaps in their
 * completion and start listeners. It then shows at once or waits up to five seconds for a load,
 * and a reward event or the timeout reports the result. Closed handlers for every ad kind request
 * the next ad, and every load uses the mediation request built by CreateAdRequest.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using GoogleMobileAds.Api.Mediation.Vungle;
using UnityEngine.Events;

/// <summary>
/// Concrete UnityEvent type so that a start-of-playback event with no arguments can be created and
/// given listeners.
/// </summary>
public class onStartShowVideo : UnityEvent { }

public class AdsMgr : MonoBehaviour
{
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    private AdPosition adPosition;

    /// <summary>
    /// Both events are created once in InitVideoAds and reused, and each ShowVideo call replaces
    /// their listeners, so only the latest caller is notified.
    /// </summary>
    onCompleteViewAds m_CompleteVedio;
    onStartShowVideo m_StartShowVideo;
    bool m_isVideoInit = false;
    /// <summary>
    /// True while WaitLoadVideo is polling. Any ShowVideo call made during that time returns
    /// without doing anything.
    /// </summary>
    bool m_IsWaitVideo = false;
    string _showingVideoUnitID;


    #region ID
    public string ADMOB_COIN_DOUBLE
    {
        get { return "YOUR_ADMOB_COIN_DOUBLE_UNIT_ID"; }
    }

    public string ADMOB_SAUSAGE
    {
        get { return "YOUR_ADMOB_SAUSAGE_UNIT_ID"; }
    }

    public string ADMOB_SEQUENCE
    {
        get { return "YOUR_ADMOB_SEQUENCE_UNIT_ID"; }
    }

    public string ADMOB_TIME
    {
        get { return "YOUR_ADMOB_TIME_UNIT_ID"; }
    }

    public string APPID_ADMOB
    {
        get { return "YOUR_ADMOB_APP_ID"; }
    }
    public string APPID_ADMOB_BANNER
    {
        get { return ""; }
    }

    public string APPID_ADMOB_INTERSTITIAL
    {
        get { return "YOUR_ADMOB_INTERSTITIAL_UNIT_ID"; }
    }
    /// <summary>
    /// The rewarded unit is the same as ADMOB_SEQUENCE, so the video preloaded in Init and the
    /// two-argument ShowVideo both use that unit.
    /// </summary>
    public string APPID_ADMOB_REWARD
    {
        get { return ADMOB_SEQUENCE; }
    }
    
    #endregion


    /// <summary>
    /// Looks for an existing AdsMgr in the scene and takes the first one found. If there is none,
    /// it creates a GameObject with the component, and AddComponent runs Awake and therefore Init
    /// right away.
    /// </summary>
    public static AdsMgr Inst
    {
        get
        {

            if (!_inst)
            {
                AdsMgr[] objs = FindObjectsOfType<AdsMgr>();
                if (objs.Length > 0)
                {
                    _inst = objs[0].GetComponent<AdsMgr>();
                }
                else
                {
                    var go = new GameObject("AdsAppIDMgr");
                    _inst = go.AddComponent<AdsMgr>();
                }
            }
            return _inst;
        }
    }
    private static AdsMgr _inst = null;


    /// <summary>
    /// Init runs before DontDestroyOnLoad, so the SDK is set up and the first video is requested
    /// even if the object is later kept across scenes.
    /// </summary>
    void Awake()
    {

        Init();
        DontDestroyOnLoad(this);



    }


    /// <summary>
    /// The rewarded-video handlers are attached here only, and RewardBasedVideoAd.Instance is a
    /// single shared object, so reassigning the field later does not need new subscriptions.
    /// </summary>
    private void Init()
    {
        MonoConsole.log("AdsMgr Init");
        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(APPID_ADMOB);
        MonoConsole.log("MobileAds Initialize Success");

        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

        // Starts loading a video at startup so that the first ShowVideo call is more likely to
        // find one ready.
        RequestRewardBasedVideo();


    }


    /// <summary>
    /// Every banner, interstitial and rewarded load goes through this request, which carries Vungle
    /// extras with four placement IDs and Mobvista extras for mediation.
    /// </summary>
    private AdRequest CreateAdRequest()
    {

        VungleRewardedVideoMediationExtras extrasAd = new VungleRewardedVideoMediationExtras();
        extrasAd.SetAllPlacements(new string[] { "YOUR_VUNGLE_ITEM3_PLACEMENT_ID", "YOUR_VUNGLE_SAUSAGE_PLACEMENT_ID", "YOUR_VUNGLE_COINX2_PLACEMENT_ID", "YOUR_VUNGLE_TIME_PLACEMENT_ID" });


        var extrasMoovista = new GoogleMobileAds.Api.Mediation.MobvistaMediationExtras();

        AdRequest request = new AdRequest.Builder()
            .AddMediationExtras(extrasAd).AddMediationExtras(extrasMoovista).Build();

        return request;

    }


    /// <summary>
    /// Any old banner is destroyed before a new one is created, so only one BannerView exists at a
    /// time. adPosition is never assigned here, so the banner uses the enum's default position.
    /// </summary>
    private void RequestBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(APPID_ADMOB_BANNER, AdSize.SmartBanner, adPosition);
        // Register for ad events.
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
        // Load a banner ad.
        bannerView.LoadAd(CreateAdRequest());
    }


    /// <summary>
    /// Replaces any existing interstitial the same way the banner is replaced, because each
    /// InterstitialAd object is loaded only once here.
    /// </summary>
    private void RequestInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(APPID_ADMOB_INTERSTITIAL);
        // Register for ad events.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        // Load an interstitial ad.
        interstitial.LoadAd(CreateAdRequest());
    }

    /// <summary>
    /// Loads into the shared rewarded instance with the default reward unit.
    /// </summary>
    private void RequestRewardBasedVideo()
    {

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.LoadAd(CreateAdRequest(), APPID_ADMOB_REWARD);

    }

    public void HandleAdLoaded(object sender, EventArgs args)
    {
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoConsole.error("Banner FailedToLoad");
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// A banner that closes is destroyed and rebuilt by RequestBanner.
    /// </summary>
    public void HandleAdClosed(object sender, EventArgs args)
    {
        RequestBanner();
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
    }


    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {

        MonoConsole.error("Interstitial FailedToLoad");
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {

    }

    /// <summary>
    /// Loads the next interstitial right after one closes, so ShowPopAds can find one ready later.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        RequestInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
    }


    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {

        MonoConsole.log("HandleRewardBasedVideoLoaded");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoConsole.error("RewardBasedVideo FailedToLoad");
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        MonoConsole.log("HandleRewardBasedVideoOpened ");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        MonoConsole.log("HandleRewardBasedVideoStarted ");
    }

    /// <summary>
    /// Preloads the next video when one closes. Closing by itself does not call the completion
    /// listeners.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
        MonoConsole.log("HandleRewardBasedVideoClosed ");
    }

    /// <summary>
    /// The completion listeners are reached from this handler with true, and from the WaitLoadVideo
    /// timeout with false.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {

        MonoConsole.log("HandleRewardBasedVideoRewarded ");
        OnCompleteShowVedio(true);


    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoConsole.log("HandleRewardBasedVideoLeftApplication ");

    }

    public bool IsVideoInit { get { return m_isVideoInit; } }

    /// <summary>
    /// Idempotent: the two events are created only on the first call, and both ShowVideo overloads
    /// call this first so that the events exist before any listeners are removed.
    /// </summary>
    public void InitVideoAds()
    {
        if (IsVideoInit == true) return;


        if (m_CompleteVedio == null) m_CompleteVedio = new onCompleteViewAds();
        if (m_StartShowVideo == null) m_StartShowVideo = new onStartShowVideo();
        m_isVideoInit = true;
    }

    /// <summary>
    /// True only when the shared rewarded instance holds a loaded ad.
    /// </summary>
    public bool IsReadyVedioAds()
    {
        return rewardBasedVideo.IsLoaded();

    }

    public string ShowingVideoUnitID { get { return _showingVideoUnitID; } }

    /// <summary>
    /// Shows a video for a given unit id. A call made while a wait is in progress is dropped before
    /// any state changes, so the first caller's listeners stay in place.
    /// </summary>
    public void ShowVideo(UnityAction<bool> complete, UnityAction onStartShow, string admobId)
    {
        if (IsVideoInit == false)
            InitVideoAds();
        if (m_IsWaitVideo == true)
            return;


        // The stored id is read later by AdsRequest and sent to the server as the unit that was
        // shown.
        _showingVideoUnitID = admobId;

        m_CompleteVedio.RemoveAllListeners();
        m_CompleteVedio.AddListener(complete);

        m_StartShowVideo.RemoveAllListeners();
        m_StartShowVideo.AddListener(onStartShow);



        MonoConsole.log("Reqeust ShowVIdeo" + admobId);
        // On a ready ad, the start listeners run before Show, so the caller can hide its loading
        // indicator first.
        if (rewardBasedVideo.IsLoaded() == true)
        {
            m_StartShowVideo.Invoke();
            rewardBasedVideo.Show();

        }
        else
        {
            // When no ad is loaded, a load is requested for the given unit and the coroutine waits
            // for it.
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.LoadAd(CreateAdRequest(), admobId);

            MonoConsole.log("Load Reqeust" + admobId);
            m_IsWaitVideo = true;
            StartCoroutine(WaitLoadVideo());
        }
    }


    /// <summary>
    /// Checks every 0.1 s whether a video has loaded, for at most 5 s. For example, if the ad loads
    /// 1.3 s after the start, about 14 checks run before the ad is shown and the flag is cleared.
    /// If no ad loads, the loop ends and false is reported once.
    /// </summary>
    IEnumerator WaitLoadVideo()
    {
        float maxDuration = 5f;
        float currentTime = 0;
        float startTime = Time.time;;
        // Time.time and WaitForSeconds both follow Time.timeScale, so the 5 second limit is
        // counted in game time.
        while (currentTime < maxDuration)
        {
            if (rewardBasedVideo.IsLoaded() == true)
            {
                m_StartShowVideo.Invoke();
                rewardBasedVideo.Show();
                m_IsWaitVideo = false;
                yield break;
            }
            // Elapsed time is updated after the load check, so once it passes 5 s the loop ends
            // without another check.
            currentTime = Time.time - startTime;

            yield return new WaitForSeconds(0.1f);
        }

        // Always true once the loop ends normally, because the loop condition is its opposite.
        if (currentTime >= maxDuration)
        {
            OnCompleteShowVedio(false);
        }


        m_IsWaitVideo = false;
    }

    /// <summary>
    /// The default-unit overload takes a null onStartShow, in which case no listener is added.
    /// Unlike the three-argument version, it does not request a load when none is ready. It only
    /// waits on any load that is already under way, which comes from Init or the closed handler.
    /// </summary>
    public void ShowVideo(UnityAction<bool> complete, UnityAction onStartShow)
    {

        if (IsVideoInit == false)
            InitVideoAds();
        if (m_IsWaitVideo == true)
            return;


        Debug.Log("ShowVideo: ");
        _showingVideoUnitID = APPID_ADMOB_REWARD;
        m_CompleteVedio.RemoveAllListeners();
        m_CompleteVedio.AddListener(complete);

        m_StartShowVideo.RemoveAllListeners();
        if (onStartShow != null)
            m_StartShowVideo.AddListener(onStartShow);

        if (rewardBasedVideo.IsLoaded() == true)
        {

            m_StartShowVideo.Invoke();
            rewardBasedVideo.Show();
        }
        else
        {
            m_IsWaitVideo = true;
            StartCoroutine(WaitLoadVideo());
        }
    }

    /// <summary>
    /// The listeners are removed after they run, so one ShowVideo call gets at most one report,
    /// whether from the reward or the timeout.
    /// </summary>
    void OnCompleteShowVedio(bool isCompelete)
    {
        Debug.Log("OnCompelteShowVedio: " + isCompelete.ToString());
        m_CompleteVedio.Invoke(isCompelete);
        m_CompleteVedio.RemoveAllListeners();
    }


    public void InitBanners(eAdPos pos = eAdPos.Bottom)
    {


    }

    public void ShowBannerAds()
    {

        bannerView.Show();
    }




    public void HideBannerAds()
    {
        bannerView.Hide();
    }



    public void InitInterstitaial()
    {
        RequestInterstitial();

    }

    /// <summary>
    /// When no interstitial is loaded, this call shows nothing and only starts a load, so a later
    /// call may succeed.
    /// </summary>
    public void ShowPopAds()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            RequestInterstitial();
        }
    }


    public bool IsReadyPopupAds()
    {
        return interstitial.IsLoaded();
    }


}
