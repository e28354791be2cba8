/*
 * Links the player's Facebook account. On awake it marks the Facebook tutorial as done in the
 * local cache and saves. The OK button starts a chain of callbacks: FBManager.Init, then LoginFB,
 * then GetMyFriendList, then a POST to "social/facebook/put", and finally _onCompleteConnectFB. On
 * success that handler stores the Facebook id and picture on Player, shows either a reward popup
 * or an already-linked message, and hides the window; a non-200 response clears both values.
 */
using UnityEngine;

using Evrera;
using Evrera.Net;


namespace Game
{
	public class UIFBConnect : MonoWindow {

		private ButtonForNGUI _btnOk;
		private ButtonForNGUI _btnCancel;

		string _strFBID = string.Empty;
		string _strProfilePicUrl = string.Empty;

		public UIFBConnect ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();


			// The tutorial is marked done as soon as the window wakes, whether or not the player
			// goes on to link.
			LocalCache.instance.m.doneLists [(int)SCRIPT_ID.TUTORIAL_FB] = true;
			LocalCache.instance.save ();

			_btnOk = Finder.findChild<ButtonForNGUI> (transform, "btnOk");
			_btnOk.SetText ("txt", Languages.instance.find ("OK"));
			_btnCancel = Finder.findChild<ButtonForNGUI> (transform, "btnCancel");

			if (_btnOk != null)
				_btnOk.onMouseClick = delegate(MouseEvent2D evt) {
					var fb = BaseSingleton<FBManager>.Instance;
					fb.Init (_onFBLogin);
				};

			if (_btnCancel != null)
				_btnCancel.onMouseClick = delegate(MouseEvent2D evt) {
					hide ();
				};

			_initialized = true;
		}
		private void _onFBLogin ()
		{
			var fb = BaseSingleton<FBManager>.Instance;
			fb.LoginFB (_onLoginResult);
		}
		private void _onLoginResult (Facebook.Unity.ILoginResult res)
		{
			// A login error is only logged, and the window stays open.
			if (!string.IsNullOrEmpty (res.Error)) {
				MonoConsole.log ("facebook login err : " + res.Error);
				return;
			}

			if (res != null) {
				_strFBID = res.AccessToken.UserId;
				// The Facebook id is stored on the player before the server confirms the link; a
				// non-200 response clears it again.
				Player.instance.m.facebookId = _strFBID;
				BaseSingleton<FBManager>.Instance.GetMyFriendList (_onGetFBFriends);
			} else {
				hide ();
			}
		}

		private void _onGetFBFriends (BaseModel m)
		{
			Http http = new Http ();

			// The picture URL is kept so it can be applied to Player only after the server reports
			// success.
			_strProfilePicUrl = m ["picUrl"] as string;

			http ["facebookId"] = _strFBID;
			http ["facebookPicUrl"] = m ["picUrl"];
			http ["facebookFriendIds"] = m ["friend"];

			http.send ("social/facebook/put", "post", _onCompleteConnectFB);
		}

		private void _onCompleteConnectFB (Api.Response res)
		{
			if (res.code == 200)
			{
				// A 200 response whose message is not "SUCCESS" changes nothing and leaves the
				// window open.
				if (res.msg == "SUCCESS")
				{
					Player.instance.m.facebookId = _strFBID;

					Player.instance.pictureUrl = _strProfilePicUrl;

					// Rewards present means this is a new link and the reward popup opens; no
					// rewards shows the "already linked" message.
					if (res.result.facebookLinkRewards != null)
					{
						WindowParam winParam = new WindowParam ();
						winParam ["msg"] = Languages.instance.find ("FB_LOGIN_REWARD");
						winParam ["item"] = res.result.facebookLinkRewards;
						WindowsManager.instance.dialogue<UIFBRewadPop> ("ui/ui_fbRewadPopup", winParam, true);
					}
					else
					{
						WindowsManager.instance.ShowMsgDialog (
							Languages.instance.find ("FACEBOOK_ALREADY")
							, null, WindowAniType.POP);
					}

					hide ();
				}
			}
			else
			{
				Player.instance.pictureUrl = string.Empty;
				Player.instance.m.facebookId = string.Empty;
			}
		}
	}
}
