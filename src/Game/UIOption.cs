/*
 * Runs the options window. On awake it finds each button and label under its transform, sends most
 * clicks to one shared handler, shows the stored sound and push settings, and fills every text
 * through ResetLanguage. The shared handler compares the event target with each field to toggle
 * music, sound effects or push consent, open customer service, language selection, a coupon window
 * or a community page, start Facebook linking, or ask to log out or withdraw. Facebook linking
 * chains a login, a friend-list request and a server post before refreshing the window. Logout and
 * withdrawal clear local cache and player state, then quit the application.
 */
namespace Game {
using Api;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Evrera.Net;
using Facebook.Unity;
using SelleDor.Unity;
public class UIOption : MonoWindow {
	#region CheckBoxButton
	/// <summary>
	/// Button whose check mark is a child named check. The check property reads and writes that
	/// child's activeSelf, so _onAwake must have found the child before check is used.
	/// </summary>
	class CheckBoxButton : ButtonForNGUI
	{
		Transform _checked;

		protected override void _onAwake ()
		{
			base._onAwake ();
			if(GameConfig.phase == Phase.DEBUG) {
				GameConfig.showClouds = !GameConfig.showClouds;
			}
			_checked = Finder.findChild(transform, "check");
		}

		public bool check {
			get {
				return _checked.gameObject.activeSelf;
			}
			set {
				_checked.gameObject.SetActive (value);
			}
		}
	}
	#endregion


	private const string STR_BTN_RED		= "btn_red";
	private const string STR_BTN_GRAY		= "btn_gray";
	/// <summary>
	/// Text effect colours that SetBtnRed applies for the enabled red state and the disabled gray
	/// state.
	/// </summary>
	private Color CR_TE_RED				= new Color(0.533333337f,0.160784319f,0.0941176489f,255f);
	private Color CR_TE_GRAY			= new Color(0.309803933f,0.309803933f,0.309803933f,255f);

	CheckBoxButton 		_btnBgm;
	CheckBoxButton		_btnSoundEffect;
	CheckBoxButton		_btnLocalPush;
	ButtonForNGUI		_btnClose;
	ButtonForNGUI		_btnCS;
	ButtonForNGUI		_btnLogout;
	ButtonForNGUI		_btnWithdraw;
	ButtonForNGUI		_btnLanguage;
	ButtonForNGUI		_btnFb;
	ButtonForNGUI		_btnPage;
	UILabel				_txtLoginType;
	UILabel				_txtUserNo;
	ButtonForNGUI		_btnCoupon;
	ButtonForNGUI		_btnCopy;
	UILabel				_txtVersion;
	UILabel				_txtTitle;

	/// <summary>
	/// _strFBID holds the Facebook user id from login, and _strProfilePicUrl holds the picture URL
	/// from the friend-list reply. Both are sent to the server and copied to Player once it answers
	/// SUCCESS.
	/// </summary>
	string _strFBID = string.Empty;
	string _strProfilePicUrl = string.Empty;



    /// <summary>
    /// Refreshes every localized text and each state-dependent button look. It is called on awake,
    /// after a language choice is confirmed and after Facebook linking succeeds. The flag sprite
    /// name removes any _t and _s from the language enum name, so a value named xx_t becomes im_xx.
    /// </summary>
    private void ResetLanguage()
    {
        UISprite sp = Finder.findChild<UISprite>(_btnLanguage.transform, "icon");
        string s = Languages.instance.language.ToString();
        s = s.Replace("_t", string.Empty);
        s = s.Replace("_s", string.Empty);
        sp.spriteName = "im_" + s;

		_btnLanguage.SetText("txt", Languages.instance.find("NATION_MINE"));
		_txtVersion.text = Languages.instance.find("WORLD_LABEL_OPTION_VERSION") + AppInfo.instance.version;
		_btnCS.SetText("Label", Languages.instance.find("WORLD_LABEL_OPTION_CS"));
		_btnSoundEffect.SetText("StaticLabel", Languages.instance.find("WORLD_LABEL_OPTION_SOUNDEFFECT"));
		_btnBgm.SetText("StaticLabel", Languages.instance.find("WORLD_LABEL_OPTION_BGM"));
        _btnLocalPush.SetText("StaticLabel", Languages.instance.find("PUSH_NOTI"));
		_btnWithdraw.SetText("txt", Languages.instance.find("WORLD_LABEL_OPTION_UNREGISTER"));
        _btnLogout.SetText("Label", Languages.instance.find("WORLD_LABEL_OPTION_LOGOUT"));
		_btnCoupon.SetText("Label", Languages.instance.find("WORLD_LABEL_OPTION_COUPON"));
        _btnPage.SetText("txt", Languages.instance.find("COMMUNITY"));

		_txtTitle.text = Languages.instance.find("OPTION");
		_txtUserNo.text = Languages.instance.find("USER_NOMBER");
		_btnCopy.SetText("txt", Languages.instance.find("COPY"));


		// Logout starts red and clickable, and withdrawal is red only for non-guest logins. The
		// login-type switch below grays logout again for any type other than Google or Game
		// Center.
		if(_btnLogout != null) {
			SetBtnRed(ref _btnLogout, "Label", true);
		}
		if(	_btnWithdraw != null){
            SetBtnRed(ref _btnWithdraw, "txt", Player.instance.loginType != LoginType.GUEST);
		}
		if(_txtLoginType != null) {
			switch(Player.instance.loginType) {
			case LoginType.GOOGLE:
				_txtLoginType.text = Languages.instance.find("OPTION_LOGIN_GO");
				break;
			case LoginType.GAMECENTER:
				_txtLoginType.text = Languages.instance.find("OPTION_LOGIN_IOS");
				break;
			default:
				_txtLoginType.text = Languages.instance.find("OPTION_LOGIN_GU");
				if(_btnLogout != null) {
					SetBtnRed(ref _btnLogout, "Label", false);
				}
				break;
			}
		}

		// SetBtnBlue's second argument means disabled. With no linked Facebook id, the button
		// stays blue and clickable. With an id, it is grayed and its collider is turned off.
		if(string.IsNullOrEmpty(Player.instance.m.facebookId)) {
			SetBtnBlue(ref _btnFb, false, "spIcon", "ic_facebook");
		} else {
			SetBtnBlue(ref _btnFb, true, "spIcon", "ic_facebook2");
		}
		// Whatever styling was chosen above, the logout button ends up hidden.
		_btnLogout.gameObject.SetActive(false);
    }
	


	/// <summary>
	/// Copies the member id to the system clipboard. _notifyCopyBtn is only called with true here,
	/// so the success message is the one shown.
	/// </summary>
	private void _onCopyBtn(MouseEvent2D evt)
	{
		UniClipboard.SetText (Player.instance.m.mid.ToString());
		_notifyCopyBtn (true);
	}
	private void _notifyCopyBtn(bool success)
	{
		if(success)
		{
			WindowsManager.instance.ShowMsgDialog(Languages.instance.find("CLIPBOARD_MSG_SUCCESS"),null,WindowAniType.POP);                
		}
		else
		{
			WindowsManager.instance.ShowMsgDialog(Languages.instance.find("CLIPBOARD_MSG_FAILED"),null,WindowAniType.POP);                                    
		}
	}
	
	/// <summary>
	/// When isDisable is true, the box collider is turned off (if present) and the gray background
	/// and text colour are used. Otherwise it gets the blue2 background and blue text. The icon
	/// child named strIconName receives strIconImg in both cases.
	/// </summary>
	private void SetBtnBlue(ref ButtonForNGUI btn, bool isDisable, string strIconName, string strIconImg)
	{
		UISprite spB = btn.GetComponent<UISprite>();
		UISprite spI = Finder.findChild<UISprite>(btn.transform, strIconName);
		BoxCollider cell = btn.GetComponent<BoxCollider>();
		if(cell != null) cell.enabled = !isDisable;
		
		if (isDisable) {
			if(spB != null) spB.spriteName = STR_BTN_GRAY;
			btn.SetTextStyleEffect ("txt", new Color (0.30980393f , 0.30980393f , 0.30980393f));
			spI.spriteName = strIconImg;
        } else {
			if(spB != null) spB.spriteName = "btn_blue2";
			btn.SetTextStyleEffect ("txt", new Color (0.16862746f , 0.30588236f , 0.62352943f));	
			spI.spriteName = strIconImg;
        }
    }

    /// <summary>
    /// isRead true enables the collider and uses the red sprite and text colour. false disables it
    /// and uses the gray ones. The button must carry both a UISprite and a BoxCollider.
    /// </summary>
    private void SetBtnRed(ref ButtonForNGUI btn, string strChild, bool isRead)
    {
        UISprite sprite = btn.GetComponent<UISprite>();
        btn.GetComponent<BoxCollider>().enabled = isRead;
		
        if (isRead == true)
        {
            sprite.spriteName = STR_BTN_RED;
            btn.SetTextStyleEffect(strChild, CR_TE_RED);
        }
        else
        {
            sprite.spriteName = STR_BTN_GRAY;
            btn.SetTextStyleEffect(strChild, CR_TE_GRAY);
        }
    }


	private void _onFacebookInit()
	{
	}


	/// <summary>
	/// Order matters: every field is looked up before handlers are attached. _btnCoupon is found
	/// before ResetLanguage runs, because ResetLanguage dereferences each button field.
	/// </summary>
	protected override void _onAwake()
    {
		base._onAwake ();
		
		FBManager.Instance.Init(_onFacebookInit);
		
        _txtTitle = Finder.findChild<UILabel>(base.transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
        _btnClose = Finder.findChild<ButtonForNGUI>(base.transform, "foundation/btnClose");
        _btnBgm = Finder.findChild<CheckBoxButton>(base.transform, "btnBGM");
		_btnSoundEffect = Finder.findChild<CheckBoxButton>(base.transform, "btnSoundEffect");
		_btnLocalPush = Finder.findChild<CheckBoxButton>(base.transform, "btnLocalPush");
		_btnLogout = Finder.findChild<ButtonForNGUI>(base.transform, "btnLogout");
		_btnWithdraw = Finder.findChild<ButtonForNGUI>(base.transform, "btnWithdraw");
		_btnCS = Finder.findChild<ButtonForNGUI>(base.transform, "btnCS");
		_btnFb = Finder.findChild<ButtonForNGUI>(base.transform, "btnFb");
		_btnPage = Finder.findChild<ButtonForNGUI>(base.transform, "btnPage");

		_btnCopy = Finder.findChild<ButtonForNGUI>(base.transform, "btnCopy");
		_btnCopy.onMouseClick = _onCopyBtn;

		_txtVersion = Finder.findChild<UILabel>(base.transform, "txtAppVersion");

		_btnLanguage = Finder.findChild<ButtonForNGUI>(base.transform, "btnLanguage");

		this._txtLoginType = Finder.findChild<UILabel>(base.transform, "userInfo/txtLoginType");
		this._txtUserNo = Finder.findChild<UILabel>(base.transform, "userInfo/txtTitle");

		// The music, sound-effect and push checkboxes turn off the press effect and share
		// _onMouseClick, which tells the buttons apart by evt.target.
		_btnBgm.onMouseClick = _onMouseClick;
		_btnBgm.effect = BUTTON_EFFECT.NONE;

        this._btnSoundEffect.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onMouseClick);
        this._btnSoundEffect.effect = BUTTON_EFFECT.NONE;
		
        this._btnLocalPush.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onMouseClick);
        this._btnLocalPush.effect = BUTTON_EFFECT.NONE;

        MonoConsole.log("Push : " + PMManager.Instance.IsPushAgree);
        // The push check mark mirrors PMManager's current consent, not a value from the local
        // cache.
        this._btnLocalPush.check = PMManager.Instance.IsPushAgree;
        
        this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onMouseClick);
		_btnLogout.onMouseClick = _onMouseClick;
		_btnWithdraw.onMouseClick = _onMouseClick;
		_btnCS.onMouseClick = _onMouseClick;
		_btnLanguage.onMouseClick = _onMouseClick;
		_btnFb.onMouseClick = _onMouseClick;
		_btnPage.onMouseClick = _onMouseClick;

		Finder.findChild<UILabel>(base.transform, "userInfo/txtID").text = Player.instance.m.mid.ToString ();

		
		this._soundStatus();

		_btnCoupon = Finder.findChild<ButtonForNGUI>(base.transform, "btnAndroidCoupon");
		_btnCoupon.onMouseClick = _onMouseClick;

		
		ResetLanguage ();
		
		this._initialized = true;
	}

	private void _initPlatformBtn()
	{
	}

    /// <summary>
    /// Any stored volume above zero shows as checked, and zero or less shows as unchecked. For
    /// example, a bgmVolume of 0.5 checks the music box.
    /// </summary>
    private void _soundStatus()
    {
        if (0.0 < LocalCache.instance.m.bgmVolume)
            this._btnBgm.check = true;
        else
            this._btnBgm.check = false;
        
        if (0.0 < LocalCache.instance.m.seVolume)
            this._btnSoundEffect.check = true;
        else
            this._btnSoundEffect.check = false;
    }
 
	/// <summary>
	/// Clears the click handlers of the close, music, sound-effect, customer-service and coupon
	/// buttons. The close branch of _onMouseClick calls it just before hide.
	/// </summary>
	protected override void _onDestroy() 
	{
		this._btnClose.onMouseClick = null;
		this._btnBgm.onMouseClick = null;
        _btnSoundEffect.onMouseClick = null;

		_btnCS.onMouseClick = null;
		_btnCoupon.onMouseClick = null;
    }

	/// <summary>
	/// Both token callbacks act only on success. The unregister path saves the local cache before
	/// going on.
	/// </summary>
	private void _onLoadRegisterToken(bool success)
	{
		if(success) {
			this._openConfirmWindowByPushService();
		}
	}

	private void _onLoadUnregisterToken(bool success)
	{
        if (success)
        {
            LocalCache.instance.save();
            this._openConfirmWindowByPushService();
        }
	}

	private void _openConfirmWindowByPushService()
	{
	}


    /// <summary>
    /// Dispatches by comparing the reference evt.target with each button field in turn. A target
    /// that matches none of them does nothing.
    /// </summary>
    private void _onMouseClick(MouseEvent2D evt)
    {
        if (evt.target == _btnClose)
        {
			this._onDestroy();
			this.hide();
        }
        else if (evt.target == _btnBgm)
        {
            // Flips the check mark, then derives the new setting from it. Volume is stored as 0 or
            // 1 and saved at once. Turning music off stops the track named bgm. Turning it on
            // saves first, then resumes the music.
            _btnBgm.check = _btnBgm.check == false ? true : false;
            if (_btnBgm.check == false)
            {
                SoundManager.instance.stop ("bgm");
                LocalCache.instance.m.bgmVolume = 0;
                LocalCache.instance.save();
            }
            else
            {
                LocalCache.instance.m.bgmVolume = 1;
                LocalCache.instance.save();
                SoundManager.instance.resumeBgm();
            }
        }
        else if (evt.target == _btnSoundEffect)
        {
            _btnSoundEffect.check = _btnSoundEffect.check == false ? true : false;
            if (_btnSoundEffect.check == false)
            {
                LocalCache.instance.m.seVolume = 0;
                LocalCache.instance.save();
            }
            else
            {
                LocalCache.instance.m.seVolume = 1;
                LocalCache.instance.save();
            }
        }
		else if (evt.target == this._btnLocalPush)
		{
			// The new push consent goes to PMManager; the local cache is left untouched.
			this._btnLocalPush.check = this._btnLocalPush.check == false ? true : false;
			if(this._btnLocalPush.check == false) {
                PMManager.Instance.SetPushAllow(false);
			} else {
                PMManager.Instance.SetPushAllow(true);
            }
		}
        else if (evt.target == this._btnCS)
        {
            PMManager.Instance.openCustomerCenter();
        }
        else if (evt.target == this._btnLogout)
        {
            // Logout and withdrawal each open a yes/no dialog, and its onClose callback decides
            // whether to go ahead.
            WindowParam param = new WindowParam();
            param["msg"] = Languages.instance.find("ASK_LOGOUT");
            param.onClose = _onCloseAskLogOut;
            WindowsManager.instance.ShowMsgAskDialog(param);
        }
        else if (evt.target == this._btnWithdraw)
        {
            WindowParam param2 = new WindowParam();
            param2["msg"] = Languages.instance.find("ASK_WITHDRAW");
            param2.onClose = _onCloseAskWithDraw;
            WindowsManager.instance.ShowMsgAskDialog(param2);
        }
        else if (evt.target == this._btnLanguage)
        {
            // The language dialog's close callback refreshes the texts only when its result
            // contains ok.
            WindowParam param = new WindowParam();
            param.onClose = _onCloseSelectLanguage;
            WindowsManager.instance.dialogue<UISelectLanguage>("language/ui_selectLanguage", param, false);
        }
        else if (evt.target == this._btnFb)
        {
            _onFBLogin();
        }
        else if (evt.target == this._btnPage)
        {
            Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
        }
		else if (evt.target == this._btnCoupon)
		{
			WindowParam w = new WindowParam();
			WindowsManager.instance.show<UICoupon>("ui/ui_coupon", w, true, true);
		}
    }

	private void _onFBLogin()
	{
		FBManager.Instance.LoginFB(_onLoginResult);
	}
	
	/// <summary>
	/// Stops quietly if there is an error string or no access token. Otherwise the Facebook id is
	/// written to Player before the server confirms it, and then the friend list is requested.
	/// </summary>
	private void _onLoginResult(ILoginResult res)
	{
		if(!string.IsNullOrEmpty(res.Error)) {
			MonoConsole.log("facebook login err : " + res.Error);
			return;
		}
		if(res.AccessToken == null) {
			return;
		}
		
		_strFBID = res.AccessToken.UserId;
		Player.instance.m.facebookId = _strFBID;
		
		FBManager.Instance.GetMyFriendList(_onGetFBFriends);
	}
	
	/// <summary>
	/// Posts the user id, the picture URL and the reply's friend field to social/facebook/put, and
	/// the answer arrives in _onCompleteConnectFB.
	/// </summary>
	private void _onGetFBFriends(BaseModel m)
	{
		_strProfilePicUrl = m["picUrl"] as string;
		
		Http http = new Http ();
		http ["facebookId"] = _strFBID;
		http ["facebookPicUrl"] = _strProfilePicUrl;
		http ["facebookFriendIds"] = m ["friend"];
		http.send("social/facebook/put", "post", _onCompleteConnectFB);
	}
	
	/// <summary>
	/// On code 200 with msg SUCCESS, it stores the id and picture and refreshes the window so the
	/// Facebook button grays out. It then shows the reward popup if rewards came back, or a message
	/// otherwise. A 200 with any other msg changes nothing. Any other code clears both the picture
	/// URL and the id set at login.
	/// </summary>
	private void _onCompleteConnectFB(Api.Response res)
	{
		if(res.code == 200) {
			if(res.msg == "SUCCESS") {
				Player.instance.m.facebookId = _strFBID;
				Player.instance.pictureUrl = _strProfilePicUrl;
				ResetLanguage ();
				if(res.result.facebookLinkRewards != null) {
            		WindowParam param = new WindowParam();
					param["msg"] = Languages.instance.find ("FB_LOGIN_REWARD");
					param ["item"] = res.result.facebookLinkRewards;
					WindowsManager.instance.dialogue<UIFBRewadPop>("ui/ui_fbRewadPopup", param, true);
				} else {
            		WindowsManager.instance.ShowMsgDialog(Languages.instance.find ("FACEBOOK_ALREADY"));
				}
			}
		} else {
			Player.instance.pictureUrl = string.Empty;
			Player.instance.m.facebookId = string.Empty;
		}
	}

    private void _onCloseSelectLanguage(Evrera.Net.BaseModel m)
    {
        if (m["ok"] != null)
        {
            ResetLanguage();
        }
    }

    private void _onOnceRegisterForRemoteFailed()
    {
        WindowParam param = new WindowParam();
        param["msg"] = Languages.instance.find("PUSH_REGISTER_FAILED_MSG");
        WindowsManager.instance.ShowMsgDialog(param);
    }

	
    // 로그아웃 해도 될까요?
    private void _onCloseAskLogOut(Evrera.Net.BaseModel m)	// 로그아웃 할 경우 close 에 대한 callback
    {
        // Guests never log out from here, even when they press OK. Convert.ToBoolean turns a null
        // ok entry into false, so a missing answer means no logout.
        if (Player.instance.loginType == LoginType.GUEST) return;
        if (System.Convert.ToBoolean(m["ok"])) this._logout();	// OK로 돌아 왔을 경우
    }

    // 계정삭제 해도 될까요?
    private void _onCloseAskWithDraw(BaseModel m)	// 회원 탈퇴할 경우 close 에 대한 callback
    {
        if (Convert.ToBoolean(m["ok"])) _reqWithDraw();	// OK로 돌아 왔을 경우
    }

    // 계정삭제 할까요?
	private void _reqWithDraw()
	{
		// Posts to withdraw. _onLoadWithDraw then wipes the data and shows the goodbye message
		// without inspecting the response.
		Http 									http 			= new Http();
        http.send("withdraw", "post", _onLoadWithDraw);
    }

	private void _onLoadWithDraw(Response res)
	{
		_resetAllData(true);
		_goodbye();
	}

	/// <summary>
	/// deleteBackup is true for withdrawal and false for logout, which backs up the cache just
	/// before calling this. Auto-login is turned off and saved before the player, character
	/// inspector and tutorial state are reset.
	/// </summary>
	private void _resetAllData(bool deleteBackup) 
	{
		LocalCache.instance.delete(deleteBackup);
		LocalCache.instance.m.autoLogin = false;
		LocalCache.instance.reset();
		LocalCache.instance.save();

		Player.instance.Reset();
		CharacterInspector.instance.reset();
		TutorialManager.instance.reset ();
	}

	/// <summary>
	/// The application quits only when this goodbye dialog is closed, through _withDraw.
	/// </summary>
	private void _goodbye()
	{
		WindowParam param = new WindowParam();
		param["msg"] = Languages.instance.find("GOODBYE");
		param.onClose = _withDraw;
		WindowsManager.instance.ShowMsgDialog(param);
	}
	
	private void _withDraw(BaseModel m)
	{
		onQuitApp ();
	}

	/// <summary>
	/// Backs up and clears local data, shows the loading indicator, then quits whether PMManager
	/// reports the logout as a success or a failure.
	/// </summary>
	private void _logout() 
	{
		LocalCache.instance.backup();
		_resetAllData(false);
		
		PreLoader.instance.miniLoading (true);

		PMManager.Instance.Logout( new PPEventHandler(
			(string msg)=>{
				UnityEngine.Debug.Log("call success");
				onQuitApp();
			},
			(string msg)=>{
				UnityEngine.Debug.Log("call fail");
				onQuitApp();
			}
		));
	}
	
	#region FINISH

    private void _nextStepLogoutOrWithDraw()
    {
        StopCoroutine("_doNextStepLogoutOrWithDraw");
        StartCoroutine("_doNextStepLogoutOrWithDraw");
    }

    /// <summary>
    /// Ends the application with Application.Quit.
    /// </summary>
    private void onQuitApp()
    {
		Process currentProcess = Process.GetCurrentProcess();
		currentProcess.Refresh();
        Application.Quit();
    }

    /// <summary>
    /// Shows the loading indicator, waits one frame, hides it again and then quits the application.
    /// </summary>
    private IEnumerator _doNextStepLogoutOrWithDraw()
    {
		PreLoader.instance.miniLoading (true);

        yield return null;
		
		PreLoader.instance.miniLoading (false);
		Application.Quit ();
    }
    #endregion

}
}
