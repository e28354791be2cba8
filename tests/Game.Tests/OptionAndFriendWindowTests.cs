/*
 * Drives game windows through WindowsManager for a signed-in player and checks both client state
 * (Player, LocalCache) and the test server's state, which is always read under server.stateLock.
 * Each test opens a window by asset path with a WindowParam holding the keys that window reads,
 * then acts on it by tapping named children or typing into inputs. Open shows a window and waits
 * for it, Send makes a direct request to the server for data a window needs, and Said waits for a
 * message dialog with a given text key and then dismisses it.
 */
using System.Linq;
using Evrera;
using Evrera.Net;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Windows that nothing in src/ opens (a scene or a prefab would), shown through WindowsManager
	/// with the params their own code reads.
	/// </summary>
	public class OptionAndFriendWindowTests : SignedInTest
	{
		/// <summary>
		/// Shows the window, then polls Find&lt;T&gt; through Run with a limit of 60 and fails with
		/// the type's name if it never appears; two further frames pass before the window is
		/// returned and the test touches it.
		/// </summary>
		static T Open<T>(string asset, WindowParam param = null) where T : MonoWindow
		{
			// A null param becomes an empty WindowParam, so the window is always handed an object
			// to read from.
			WindowsManager.instance.show<T>(asset, param ?? new WindowParam());
			T w = null;
			// w is assigned inside the polled lambda, so it holds the found window once Run
			// succeeds.
			Assert.True(Run(() => (w = Find<T>()) != null, 60), typeof(T).Name);
			Engine.RunFrames(2);
			return w;
		}

		/// <summary>
		/// Sends route as a "get" and blocks in Run until the callback stores the reply, so the
		/// returned response is never null.
		/// </summary>
		static Api.Response Send(string route, string key = null, object value = null)
		{
			Api.Response reply = null;
			Http http = new Http();
			// With no key the request carries no fields, which is how every call in this file uses
			// it.
			if (key != null)
				http[key] = value;
			http.send(route, "get", res => reply = res);
			Assert.True(Run(() => reply != null));
			return reply;
		}

		/// <summary>
		/// Types the text and taps the button as a player does: typing takes longer than a button's
		/// click interval.
		/// </summary>
		static void TypeAndTap(Component window, string input, string text, string button)
		{
			At(window, input).GetComponent<UIInput>().value = text;
			// Twenty frames pass between setting the value and the tap.
			Engine.RunFrames(20);
			Tap(window, button);
		}

		/// <summary>
		/// Closes the message dialog on top once it says the text.
		/// </summary>
		static void Said(string text)
		{
			// The failure message shows the dialog text that was actually seen, or "no dialog".
			Assert.True(Run(() => DialogText() == text, 400), DialogText() ?? "no dialog");
			// This taps btnOK on whatever window is current, so the dialog must be on top.
			Tap(WindowsManager.instance.current(), "btnOK");
			// Waiting for the dialog to go keeps a later Said from matching this same dialog.
			Assert.True(Run(() => DialogText() == null, 60));
		}

		[Fact]
		public void OptionTogglesPushOpensTheCouponLeavesFacebookUnlinkedAndWithdrawsTheAccount()
		{
			UIOption option = Open<UIOption>("ui/ui_option");
			// The logout button is hidden for this signed-in player.
			Assert.False(At(option, "btnLogout").gameObject.activeSelf);
			Tap(option, "btnLocalPush");
			// One tap sets push consent and shows its check mark.
			Assert.True(PMManager.Instance.IsPushAgree);
			Assert.True(At(option, "btnLocalPush/check").gameObject.activeSelf);

			// No one is signed in to Facebook: nothing is linked.
			Tap(option, "btnFb");
			// Five frames give the Facebook attempt time to link something if it were going to.
			Engine.RunFrames(5);
			Assert.True(string.IsNullOrEmpty(Player.instance.m.facebookId));
			lock (server.stateLock)
				Assert.Null(server.state.facebookId);

			Tap(option, "btnAndroidCoupon");
			UICoupon coupon = null;
			Assert.True(Run(() => (coupon = Find<UICoupon>()) != null, 60));
			TypeAndTap(coupon, "CouponInput/InputCoupon", "WELCOME001", "btnSubmit");
			Said("COUPON_SUCCESS");
			lock (server.stateLock)
				Assert.Contains("WELCOME001", server.state.usedCoupons);

			// Withdrawal asks for confirmation, then says goodbye, quits the application and wipes
			// the account on both sides.
			Tap(option, "btnWithdraw");
			Confirm();
			Said("GOODBYE");
			Assert.True(Application.isQuitting);
			// The coupon recorded a few steps earlier is gone, so the server's state for the
			// account was reset.
			lock (server.stateLock)
				Assert.Empty(server.state.usedCoupons);
			Assert.Null(Player.instance.m.mid);
			// Auto login is turned off, so the next start does not sign back into the withdrawn
			// account.
			Assert.False(LocalCache.instance.m.autoLogin);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FindFriendRefusesTheOwnCodeThenFindsAUserAndInvitesThem()
		{
			Send("service/heart");
			UIFindFriend find = Open<UIFindFriend>("ui/ui_findFriend");
			// The signed-in player's own code is refused and the result panel stays hidden.
			TypeAndTap(find, "inputBox", "PLAYER0001", "btnOk");
			Said("FRIEND_CODE_IS_MY_CODE");
			Assert.False(At(find, "findFriend").gameObject.activeSelf);

			// Another code finds a user whose name shows, and the "empty" panel hides.
			TypeAndTap(find, "inputBox", "CODE000006", "btnOk");
			Assert.True(Run(() => At(find, "findFriend").gameObject.activeSelf));
			Assert.Equal("Tae", Text(find, "findFriend/txtName"));
			Assert.False(At(find, "empty").gameObject.activeSelf);

			Tap(find, "findFriend/btnRequest");
			Assert.True(Run(() => Find<UINotification>() != null));
			lock (server.stateLock)
				Assert.Contains("U0000006", server.state.invited);
			// The request both reaches the server and leaves the invited user's mid in the
			// window's param.
			Assert.Equal("U0000006", find.param["requestMid"]);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RecommenderCodeIsTakenOnceAndClosesItsWindow()
		{
			UIRecommenderCode code = Open<UIRecommenderCode>("ui/ui_recommenderCode");
			TypeAndTap(code, "inputBox", "CODE000006", "btnOk");
			// An accepted code closes the window, and the coins come to 3500.
			Assert.True(Run(() => Find<UIRecommenderCode>() == null));
			Assert.Equal(3500, Goods(GameServer.State.COIN));

			// A second code is refused by the server: its error shows and the window stays.
			code = Open<UIRecommenderCode>("ui/ui_recommenderCode");
			TypeAndTap(code, "inputBox", "CODE000007", "btnOk");
			Said("ALREADY_REGISTERED_USER");
			Assert.NotNull(Find<UIRecommenderCode>());
			// The refused code leaves the coin count where it was.
			Assert.Equal(3500, Goods(GameServer.State.COIN));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RecommendedFriendSpinsToTheNextSuggestionForItsPrice()
		{
			// The recommended users come with the prices of the two spins.
			WindowParam param = new WindowParam();
			// The first popular recommendation from the server becomes the window's gameFriend.
			param["gameFriend"] = Send("social/friends/recommend").result.recommendPopular[0];
			UIRecommenderFriends window = Open<UIRecommenderFriends>("ui/ui_recommenderFriends", param);
			Assert.True(window.initialized);
			Assert.Equal("Tae", Text(window, "txtName"));
			Assert.Equal("500", Text(window, "buttons/Normal/btn/txtPrice"));

			Tap(window, "buttons/Normal/btn");
			Confirm();
			// Unity's == treats a destroyed object as null, so this waits until the old window is
			// destroyed and a new one is open.
			Assert.True(Run(() => window == null && Find<UIRecommenderFriends>() != null));
			// Paying the shown price of 500 leaves 2500 coins.
			Assert.Equal(2500, Goods(GameServer.State.COIN));
			Assert.Contains(Text(Find<UIRecommenderFriends>(), "txtName"), new[] { "Tae", "Yuri", "Min", "Hana" });
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FriendDetailShowsAndTheBackKeyClosesIt()
		{
			FriendDetailWindow detail = Open<FriendDetailWindow>("ui/ui_friendDetail");
			Assert.Same(detail, WindowsManager.instance.current());
			// A simulated Escape release stands for the back key and closes the current window.
			Input.keysUp.Add(KeyCode.Escape);
			Assert.True(Run(() => WindowsManager.instance.current() == null, 60));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The window that previews a skin (a mini profile) gets SetSkin.
		/// </summary>
		class SkinPreview : MonoBehaviour
		{
			public string skin;

			/// <summary>
			/// Records the goods type it is given in skin, which the test reads to see what the
			/// shop sent.
			/// </summary>
			void SetSkin(string goodsType)
			{
				skin = goodsType;
			}
		}

		[Fact]
		public void SkinShopBuysTheSkinItShowsAndHandsItBack()
		{
			// This object is passed as baseWin, the window that receives the previewed skin.
			SkinPreview preview = new GameObject("miniProfile").AddComponent<SkinPreview>();
			string chosen = null;
			WindowParam param = new WindowParam();
			param["list"] = Send("shop/part").result.products;
			param["baseWin"] = preview.gameObject;
			// The close callback captures the skinCode the shop hands back.
			param.onClose = m => chosen = (string)m["skinCode"];
			UIMiniProfile_SkinShop shop = Open<UIMiniProfile_SkinShop>("ui/ui_miniProfile_skinShop", param);
			// On opening, the shop previews its first skin, PART_1, on the base window.
			Assert.Equal("PART_1", preview.skin);
			Assert.True(At(shop, "btnSkinBuy").gameObject.activeSelf);

			Tap(shop, "btnSkinBuy");
			Assert.True(Run(() => Find<UIBuyWindow>() != null, 60));
			Tap(Find<UIBuyWindow>(), "btnOK");
			Said("BUY_SUCCESS");
			// The purchase leaves 1000 coins and one PART_1, and the buy button hides because the
			// skin is owned.
			Assert.Equal(1000, Goods(GameServer.State.COIN));
			Assert.Equal(1, Goods("PART_1"));
			Assert.False(At(shop, "btnSkinBuy").gameObject.activeSelf);

			Tap(shop, "btnClose");
			Assert.True(Run(() => chosen != null, 60));
			Assert.Equal("PART_1", chosen);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void AdIsRefusedAtTheDayLimitAndFailsWhenNoVideoIsShown()
		{
			Api.Result view = Send("user/ad/view").result;
			WindowParam param = new WindowParam();
			param["adReward"] = view.adReward;
			param["adMaxCount"] = view.adMaxCount;
			// With today's count equal to the maximum, watching is refused with AD_FULL.
			param["adTodayCount"] = view.adMaxCount;
			param["adRequest"] = Api.eAdRequestType.IN_STORY;
			UIAd ad = Open<UIAd>("ui/ui_ad", param);
			Tap(ad, "btnWatch");
			Said("AD_FULL");
			Tap(ad, "foundation/btnClose");
			Assert.True(Run(() => Find<UIAd>() == null, 60));

			param["adTodayCount"] = view.adTodayCount;
			ad = Open<UIAd>("ui/ui_ad", param);
			// The reward amount is shown as "x" and the amount in N0 format; for example, 1000
			// reads "x1,000".
			Assert.Equal("x" + view.adReward.amount.ToString("N0"), Text(ad, "itemNew/txt"));
			Tap(ad, "btnWatch");
			Said("AD_FAIL");
			lock (server.stateLock)
				Assert.Equal(0, server.state.count("ad"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FacebookConnectStaysUnlinkedWhenNoOneSignsInAndCancelCloses()
		{
			UIFBConnect connect = Open<UIFBConnect>("ui/ui_fbConnect");
			// Opening the window marks the Facebook tutorial as done in the local cache.
			Assert.True(LocalCache.instance.m.doneLists[(int)SCRIPT_ID.TUTORIAL_FB]);
			Tap(connect, "btnOk");
			Engine.RunFrames(10);
			// With no one signed in, OK leaves the window open and links no account on either
			// side.
			Assert.NotNull(Find<UIFBConnect>());
			Assert.True(string.IsNullOrEmpty(Player.instance.m.facebookId));
			lock (server.stateLock)
				Assert.Null(server.state.facebookId);

			Tap(connect, "btnCancel");
			Assert.True(Run(() => Find<UIFBConnect>() == null, 60));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FacebookRewardPopupClosesWithItsCloseButton()
		{
			// As a first Facebook link's reply opens it (UIOption, UIMiniRanking, UISocial).
			WindowParam param = new WindowParam();
			param["msg"] = Languages.instance.find("FB_LOGIN_REWARD");
			param["item"] = new[] { new Api.STGoodsList { goodsType = "IT9003", amount = 10 } };
			WindowsManager.instance.dialogue<UIFBRewadPop>("ui/ui_fbRewadPopup", param, true);
			UIFBRewadPop pop = null;
			// The wait requires initialized as well as existence, so the close button is only
			// tapped once the popup has set itself up.
			Assert.True(Run(() => (pop = Find<UIFBRewadPop>()) != null && pop.initialized, 60));
			Engine.RunFrames(2);
			Tap(pop, "foundation/btnClose");
			Assert.True(Run(() => Find<UIFBRewadPop>() == null, 60));
			Assert.Empty(Engine.errors);
		}
	}
}
