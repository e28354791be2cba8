/*
 * Connects the game to the native PPPlugController and the game server. Init subscribes to plug-in
 * events and initializes the plug-in with a JSON built from SelleDorSettings. Login turns the
 * plug-in's login JSON into an access token, a member id and a login type. A purchase runs from
 * the plug-in's Purchase, through onRequestPurchase, to a receipt post and _onRespPurchase, which
 * finishes the transaction. Unfinished purchases that the plug-in replays follow a parallel path
 * that uses _retryPurchase and _retryProduct. Each step of a purchase hands its state to the next
 * through fields, so a second purchase started before the first server reply overwrites that
 * state.
 */
using Evrera;
using Evrera.Net;
using System.Collections;
using UnityEngine;
using SelleDor.Unity;
using Facebook.Unity;
using DG.Tweening;
using System.Collections.Generic;
using Game;
using JsonFx.Json;

/// <summary>
/// Singleton that connects the SelleDor SDK to the game server for login, in-app purchase, policy
/// and push consent, and the more-games list.
/// </summary>
[System.Serializable]
public class PMManager : BaseSingleton<PMManager>
{
    /// <summary>
    /// Sent as pmangPhase with every receipt post, as the integer value of the target-server
    /// setting.
    /// </summary>
    public int TargetParse { get { return (int)SelleDorSettings.TargetServer; } }


    /// <summary>
    /// The product being replayed; onCompleteRetry reads its productId for the dialog, and
    /// FinishedRetryPurchase clears it.
    /// </summary>
    private Api.STProduct _retryProduct = null;
    /// <summary>
    /// Its field names match the keys of the more-games response that ReqMoreGames deserializes.
    /// </summary>
    public class PMMoregames : Evrera.Net.BaseModel
    {
        public PMResult result;
        public PMContent[] content_list;
    }

    public class PMResult : Evrera.Net.BaseModel
    {
        public string rt;
        public string detail;
    }

    public class PMContent : Evrera.Net.BaseModel
    {
        public int app_id;
        public int material_id;
        public string material_type;
        public string material_category;

        public string material_name;
        public string material_link;

        public string link_text;
        public string link_url_aos;
        public string link_url_ios;

        public string thumbnail_url;
        public string icon_url;
        public string update_date;
    }

    #region PMDefine
    /// <summary>
    /// Compared by name with the server's payStatus string; VERIFIED is the only value checked.
    /// </summary>
    private enum ePayState
    {
        VERIFIED,
        INVALID,
        RESTORED,
        DUPLICATED
    }

    /// <summary>
    /// Keys read from the login response's value object and its member object in _OnParseLoginInfo.
    /// </summary>
    private const string access_token = "access_token";
    private const string reg_path = "reg_path";
    private const string is_guest_login = "is_guest_login";
    private const string member = "member";
    private const string member_id = "member_id";
    private const string reg_nation = "reg_nation";


    #endregion

    #region PMMember

    /// <summary>
    /// The store product id of the current purchase; it is passed to Fail on server failure and
    /// then emptied.
    /// </summary>
    private string _strProductID;
    /// <summary>
    /// JSON of the value object from the last retry-purchase event; it is posted as the signature
    /// when the retry starts.
    /// </summary>
    private string _retryPurchase = System.String.Empty;

    /// <summary>
    /// The caller's handler for the purchase waiting on the server, saved so that _onRespPurchase
    /// can answer it.
    /// </summary>
    private PPEventHandler _PurchaseEvent;
    private Api.STProduct _product;


    private Game.LoginType _loginType = Game.LoginType.GUEST;
    private string _strAccessToken = string.Empty;
    private string _strPMMember = string.Empty;
    private string _strLocale = string.Empty;

    private string _strReceipt = string.Empty;

    #endregion

    #region PMManager Function

    public void Init()
    {
        PPPlugController.Instance.OnViewClose += OnViewClose;
        PPPlugController.Instance.OnViewError += OnViewError;
        PPPlugController.Instance.OnRetryPurchase += OnRetryPurchase;
        PPPlugController.Instance.OnRetryUnfinishedPurchaseStart += OnRetryUnfinishedPurchaseStart;
        PPPlugController.Instance.OnRetryUnfinishedPurchaseEnd += OnRetryUnfinishedPurchaseEnd;

        PPPlugController.Instance.OnReceiveNotification += OnReceiveNotification;

        // Handlers are attached before Initialize so that events raised during start-up reach
        // them; which OnRetryUnfinishedPurchaseStart overload is bound depends on the event's
        // delegate type.
        initPPInit();

    }

    void OnDestroy()
    {

    }

    void initPPInit()
    {
        PPUtils.Log("PP::Init");

        PropertyBuilder builder = new PropertyBuilder(
            SelleDorSettings.PmangAppId, SelleDorSettings.PmangAppKey, SelleDorSettings.PmangAppSecret)
            .TargetServer(SelleDorSettings.TargetServer)
            .LogLevel(SelleDorSettings.LogLevel)
            .AndroidGcmSenderId(SelleDorSettings.GcmSenderId)
            .ShareUdid(true)
            .AndroidUseImei(true)
            .UseAnalytics(true)
            .UseRetryUnfinishedPurchaseOnLogin(true);

        builder.AndroidMarket(SelleDorSettings.AndroidMarket)
            .AndroidScreenOrientation(SelleDorSettings.AndroidScreenOrientation)
            .AndroidCsboardOrientation(SelleDorSettings.AndroidCSBoardOrientation);

        // The builder's settings, serialized to JSON, are the whole input to the plug-in's
        // Initialize.
        string dataJson = builder.ToJSON();
        MonoConsole.log("init Success!! \n" + dataJson.ToString());
        PPPlugController.Instance.Initialize(dataJson);

    }

    void OnViewClose(string msg)
    {
        PPUtils.Log("OnViewClose", msg);
    }
    void OnViewError(string msg)
    {
        PPUtils.Log("OnViewError", msg);
    }
    void OnProfileChange(string msg)
    {
        PPUtils.Log("OnProfileChange", msg);
    }
    void OnRetryPurchase(string msg)
    {
        PPUtils.Log("OnRetryPurchase", msg);
        // The message must be a JSON object with a value key, or the indexer throws.
        Dictionary<string, object> dic_retry = JSON.FromJson<Dictionary<string, object>>(msg);
        _retryPurchase = JSON.ToJson(dic_retry["value"]);
    }

    public bool IsRetryPurchase {
        // True when no retry payload is held, false once OnRetryPurchase has stored one.
        get { return string.IsNullOrEmpty(_retryPurchase); }
    }

    public string GetRetryInappProduct
    {
        get
        {
            // The payload is read only when one is stored; it must contain store_product_id.
            if(!IsRetryPurchase)
            {
                Dictionary<string, object> dic_retry = JSON.FromJson<Dictionary<string, object>>(_retryPurchase);
                return dic_retry["store_product_id"] as string;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Replays an unfinished purchase by posting the stored retry payload with the product id to
    /// the same receipt endpoint used by normal purchases.
    /// </summary>
    public void OnRetryUnfinishedPurchaseStart(Api.STProduct product) {
        _retryProduct = product;
        Http _send = new Http();
        _send["productId"] = product.productId;
        _send["signature"] = _retryPurchase;
        _send["pmangPhase"] = TargetParse;
        _send.send("shop/iap/receipt", "post", _onRespRetryPurchase);
    }

    void _onRespRetryPurchase(Api.Response res)
    {
        // The success branches finish the transaction and leave _retryProduct set, because
        // onCompleteRetry still reads it; FinishedRetryPurchase is the call that clears it.
        if (res.msg.Contains("SUCCESS"))
        {
            if (res.result.payStatus.Equals(ePayState.VERIFIED.ToString()))
            {
                PPPlugController.Instance.FinishPurchase(res.result.transactionId, res.result.payId, new PPEventHandler(msg =>
                {
                    onCompleteRetry();
                }, msg => { }));
                _strProductID = string.Empty;
            }
            else {
                // A non-verified status is shown as localized text, and the transaction is still
                // finished so it is not replayed again.
                string msg = Languages.instance.find(res.result.payStatus);
                WindowsManager.instance.ShowMsgDialog(msg, null, WindowAniType.POP);
                PPPlugController.Instance.FinishPurchase(res.result.transactionId, res.result.payId, new PPEventHandler(msg2 => { MonoConsole.log("finish purchase : " + msg); }, msg2 => { }));
                _strProductID = string.Empty;
            }
        }
        else
        {
            // Clears the retry state and then reports failure through the handler saved by the
            // last normal purchase.
            FinishedRetryPurchase();
            _PurchaseEvent.Fail(_strProductID);
            _strProductID = string.Empty;
        }
    }

    public void FinishedRetryPurchase() {
        // Acts only while a retry product is held; both fields are cleared together.
        if(_retryProduct != null) {
            _retryProduct = null;
            _retryPurchase = string.Empty;
        }
    }

    void onCompleteRetry() {
        WindowParam winParam = new WindowParam();
        winParam["msg"] = Languages.instance.findItemName(_retryProduct.productId);
        WindowsManager.instance.ShowMsgDialog(winParam);
    }

    void OnRetryUnfinishedPurchaseStart(string msg)
    {
        PPUtils.Log("OnRetryUnfinishedPurchaseStart", msg);
    }
    void OnRetryUnfinishedPurchaseEnd(string msg)
    {
        PPUtils.Log("OnRetryUnfinishedPurchaseEnd", msg);
    }
    void OnReceiveNotification(string msg)
    {
        PPUtils.Log("OnReceiveNotification", msg);

        WindowParam winParam = new WindowParam();
        winParam["msg"] = msg;
        WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", winParam);
    }

    void OnIncompletePurchase(string msg)
    {
        PPUtils.Log("OnIncompletePurchase", msg);
    }
    
    public void openCustomerCenter()
    {
        // Korean system language selects "KR"; every other language falls to "EN".
        string cs_locale = "EN";
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
            {
                cs_locale = "KR";
                break;
            }
            default:
            {
                cs_locale = "EN";
                break;
            }
        }
        PPPlugController.Instance.OpenCustomerCenter(cs_locale);
    }

    public void openTermsAndPolicy() {
        PPPlugController.Instance.OpenTermsAndPolicy();
    }

    public void CheckPublisherPolicy(PPEventHandler pmEvent) {

        // This local shadows the _strLocale field, so the field, which GetLocale and ReqMoreGames
        // read, is not changed here.
        string _strLocale = "EN";
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
            {
                _strLocale = "KR";
                break;
            }
            default:
            {
                _strLocale = "EN";
                break;
            }
        }        PPPlugController.Instance.CheckPublisherPolicy(_strLocale, new PPEventHandler(msg => {
                PPUtils.Log("CheckPublisherPolicy suc: ", msg); pmEvent.Success(msg);
            }, (msg) => {
                PPUtils.Log("CheckPublisherPolicy fail: ", msg); pmEvent.Fail(msg);
            }));

    }

    public void SetAdvertisePolicy(bool isAdAgree, bool isNightAd)
    {
        PPPlugController.Instance.SetAdvertisePolicy(isAdAgree, isNightAd);
    }

    public bool IsPushAgree
    {
        get { return PPPlugController.Instance.IsPushAllow(); }
    }

    public void SetPushAllow(bool agree) {
        PPPlugController.Instance.SetPushAllow(agree);
    }

    public void SetLocalPushAllow(bool agree) {
        PPPlugController.Instance.SetLocalPushAllow(agree);
    }

    public void SetPublisherPolicy(bool agree) {
        PPPlugController.Instance.SetPublisherPolicy(agree);
    }

    void CheckPolicy(PPEventHandler pmEvent) {
        // Unlike CheckPublisherPolicy, this passes no locale to the plug-in.
        PPPlugController.Instance.CheckPublisherPolicy(new PPEventHandler((msg) => { pmEvent.Success(msg); PPUtils.Log("CheckPublisherPolicy succ: ", msg); },
                (msg) => { pmEvent.Fail(msg); PPUtils.Log("CheckPublisherPolicy fail: ", msg); }));
    }

    public void Logout(PPEventHandler pmEvent)
    {
        PPPlugController.Instance.LogoutWithGooglePlay(pmEvent);
    }
    public void Login(PPEventHandler pmEvent, Game.LoginType loginType)
    {
        // Only GOOGLE and GAMECENTER call the plug-in; any other type reports success at once with
        // its own name and sets no token.
        switch (loginType)
        {
            case Game.LoginType.GOOGLE:
            case Game.LoginType.GAMECENTER:
                {
                    Login(pmEvent);
                }
                break;
            case Game.LoginType.FACEBOOK:
                {
                    pmEvent.Success(loginType.ToString());
                }
                break;
            default:
                {
                    pmEvent.Success(loginType.ToString());
                }
                break;
        }
    }

    public void Login(PPEventHandler pmEvent)
    {
        // Both login types go through the plug-in's guest login with a game-play id.
        PPPlugController.Instance.LoginByGamePlayIdGuest(new PPEventHandler(msg =>
        {
            Debug.Log("PM Login success : " + msg); _OnParseLoginInfo(msg, pmEvent);
        },
                (msg) => { Debug.Log("PM Login : " + msg); pmEvent.Fail(msg); }));
    }

    public void AutoLogin()
    {

    }

    void _OnParseLoginInfo(string strMsg, PPEventHandler pmEvent)
    {
        // The login JSON nests a value object, which in turn holds a member object; each is turned
        // back into JSON and parsed again to get a dictionary.
        Dictionary<string, object> _result = JSON.FromJson<Dictionary<string, object>>(strMsg);
        string jsonResult = JSON.ToJson(_result["value"]);

        Dictionary<string, object> _result_value = JSON.FromJson<Dictionary<string, object>>(jsonResult);
        Dictionary<string, object> _member = JSON.FromJson<Dictionary<string, object>>(JSON.ToJson(_result_value[PMManager.member]));

        string local_path = findLocalCache(PMManager.reg_path, _result_value);
        // findLocalCache returns an empty string when the key is missing, and bool.Parse throws on
        // that, so is_guest_login must be present.
        bool isGuest = bool.Parse(findLocalCache(PMManager.is_guest_login, _member));
        string lo_nation = findLocalCache(PMManager.reg_nation, _member);

        LoginType loginType = LoginType.GUEST;

        // Any non-guest login is recorded as GOOGLE, whichever platform was used.
        if (!isGuest)
        {
            loginType = LoginType.GOOGLE;
        }
       
        _loginType = loginType;
        _strAccessToken = findLocalCache(PMManager.access_token, _result_value);
        _strPMMember = findLocalCache(PMManager.member_id, _member);
        // The handler receives the login type's name, for example "GUEST".
        pmEvent.Success(loginType.ToString());
    }

    public string GetAccessToken{
        get { return _strAccessToken; }
    }

    public string GetPMMember {
        get { return _strPMMember; }
    }

    public Game.LoginType GetLoginType {
        get { return _loginType; }
    }

    public string GetLocale {
        get { return _strLocale; }
    }

    /// <summary>
    /// Returns the value's ToString for the key, or an empty string when the key is absent.
    /// </summary>
    public string findLocalCache(string strKey, Dictionary<string, object> list)
    {
        string ret = string.Empty;
        if (list.ContainsKey(strKey))
        {
            ret = list[strKey].ToString();
        }
        return ret;
    }

    void _onFindLoginType(ref LoginType loginType, string strType)
    {
        // Checks enum values 0 to 5 in order and takes the first one whose name contains strType,
        // so "GOOGLE" picks GOOGLE.
        for (int i = 0; i < 6; i++)
        {
            LoginType enumType = (LoginType)i;
            if (enumType.ToString().Contains(strType))
            {
                loginType = enumType;
                break;
            }
        }
    }

    public void OnPurchase(Api.STProduct product, PPEventHandler pmEvent)
    {
        // The store's product id goes to the plug-in; the server later gets the game's productId
        // instead.
        _strProductID = product.iapProductId;
        MonoConsole.log(System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + _strProductID);


        // On success the plug-in's receipt JSON is sent on to onRequestPurchase; on failure the
        // message goes straight to the caller.
        PPPlugController.Instance.Purchase(_strProductID, new PPEventHandler(msg =>
        {
            MonoConsole.log(System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + _strProductID + "-" + msg);
            onRequestPurchase(product, msg, pmEvent);
            PPUtils.Log("Purchase succ: ", msg);
        },
                msg =>
                {
                    MonoConsole.log(System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + _strProductID + "-" + msg);
                    PPUtils.Log("Purchase fail: ", msg);
                    pmEvent.Fail(msg);
                }));
    }

    void onRequestPurchase(Api.STProduct product, string strReceipt, PPEventHandler pmEvent)
    {
        MonoConsole.log(System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + product.productId + "- strReceipt : " + strReceipt);
        
        // The purchase is reported to CompletePurchase before the receipt's response code is
        // checked.
        ADBrixManager.Instance.CompletePurchase(System.Reflection.MethodBase.GetCurrentMethod().Name, product);
        _strReceipt = strReceipt;
        Dictionary<string, object> _result = JSON.FromJson<Dictionary<string, object>>(_strReceipt);
        // response_code must be present and numeric, or int.Parse throws.
        string strCode = _result["response_code"].ToString();
        int nCode = -1;
        nCode = int.Parse(strCode);

        // Code 0 sends the receipt's value object to the server as the signature; any other code
        // fails with "fail" and nothing is posted.
        if (nCode == 0)
        {
            string jsonResult = JSON.ToJson(_result["value"]);
            // Saved here because _onRespPurchase has no other way to reach the caller's handler or
            // product.
            _PurchaseEvent = pmEvent;
            _product = product;

            Http _send = new Http();
            _send["productId"] = product.productId;
            _send["signature"] = _result["value"];
            _send["pmangPhase"] = TargetParse;
            _send.send("shop/iap/receipt", "post", _onRespPurchase);
        }
        else
        {
            
            pmEvent.Fail("fail");
        }
    }

    void _onRespPurchase(Api.Response res)
    {
        // The server's total purchase amount is stored first and picks the cohort for slot 1; for
        // example, 4500 lands in the 3001 to 6000 band, under_6000_won.
        Player.instance.TotalBuyAmount = res.result.iapBuyAmount;

        if (Player.instance.TotalBuyAmount <= 1500)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_1500_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 1501 && Player.instance.TotalBuyAmount <= 3000)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_3000_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 3001 && Player.instance.TotalBuyAmount <= 6000)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_6000_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 6001 && Player.instance.TotalBuyAmount <= 12000)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_12000_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 12001 && Player.instance.TotalBuyAmount <= 30000)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_30000_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 30001 && Player.instance.TotalBuyAmount <= 60000)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_60000_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 60001 && Player.instance.TotalBuyAmount <= 90000)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.under_90000_won.ToString());
        }
        else if (Player.instance.TotalBuyAmount >= 90001)
        {
            ADBrixManager.Instance.SetCustomCohort(1, ADBrixManager.eCohort.over_90000_won.ToString());
        }

        MonoConsole.log(System.Reflection.MethodBase.GetCurrentMethod().Name + " - res : "  + res);
        // Cohorts are set before this check, so they are updated even when the server reports
        // failure.
        if (res.msg.Contains("SUCCESS"))
        {
            if (res.result.payStatus.Equals(ePayState.VERIFIED.ToString()))
            {
                // The saved handler goes to FinishPurchase, and Success is also called on it
                // directly right afterwards.
                PPPlugController.Instance.FinishPurchase(res.result.transactionId, res.result.payId, _PurchaseEvent);
                _PurchaseEvent.Success("success");
                // complete
            }
            else{
                // A status other than VERIFIED shows only a localized message; the transaction is
                // not finished and the caller's handler is not called.
                string msg = Languages.instance.find(res.result.payStatus);
                WindowsManager.instance.ShowMsgDialog(msg, null, WindowAniType.POP);
            }
        }
        else {
            _PurchaseEvent.Fail(_strProductID);
            _strProductID = string.Empty;
        }
        

        
    }

    #endregion

    /// <summary>
    /// Callback type that receives the parsed more-games list.
    /// </summary>
    public delegate void _onPmMorecall(PMMoregames content);
    _onPmMorecall _onContents = null;
    public void GetMoreGames(_onPmMorecall res)
    {
        // Only one callback is held, so a second call before the response replaces the first.
        _onContents = res;
        StartCoroutine(ReqMoreGames());
    }


    IEnumerator ReqMoreGames()
    {
        string strUri = string.Empty;
        strUri = GameConfig.moreGamesUrl;


        // The query is added straight after GameConfig.moreGamesUrl, so that URL must already end
        // with its query separator; locale and member id come from the fields.
        string strFull = strUri + "app_id=" + "YOUR_PMANG_APP_ID" + "&locale=" + _strLocale+ "&adset_type=MC&member_id=" + _strPMMember;

        // Sent as a POST with an empty form, so all parameters travel in the URL.
        var download = UnityEngine.Networking.UnityWebRequest.Post(strFull, new UnityEngine.WWWForm());

        yield return download.Send();

        if (download.isDone)
        {
            MonoConsole.log(download.downloadHandler.text);
            // The body is deserialized and passed to the stored callback, if any.
            PMMoregames _result = JsonReader.Deserialize<PMMoregames>(download.downloadHandler.text);
            if (_onContents != null)
            {
                _onContents(_result);
            }
        }
    }

}
