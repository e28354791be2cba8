/*
 * Drives the friend, post, coupon, ranking and invitation windows against the test server and
 * checks both their rows and the server's state after each action. Tests change server.state under
 * server.stateLock, and SignIn then sends a request so that Player takes the changed record. Tests
 * that need a linked social account call SignIn(true) before opening a window. Windows are opened
 * as their menus open them, and lists are read through Rows and their labels. Run waits for a row
 * count, a dialog or a notice before each next step, and every test asserts Engine.errors is empty
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrera;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Unlike ShopTests, this class skips SignedInTest's sign-in request, so Player is given the
	/// user record through SignIn where a test needs it.
	/// </summary>
	public class SocialTests : GameTest
	{
		/// <summary>
		/// The rows that an EndlessScrollView2 shows under its grid.
		/// </summary>
		static List<Transform> Rows(Transform grid)
		{
			// Inactive item_ children are left out, so a row the list hides no longer counts; the
			// result is in child order, which the tests index as list order.
			List<Transform> rows = new List<Transform>();
			for (int i = 0; i < grid.childCount; i++)
			{
				Transform t = grid.GetChild(i);
				if (t.name.StartsWith("item_") && t.gameObject.activeSelf)
					rows.Add(t);
			}
			return rows;
		}

		static T Window<T>() where T : Component
		{
			// FindObjectsOfType returns only active objects; the last one found is taken, or null
			// when none is open.
			return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault();
		}

		static void Tap(Transform t, string path)
		{
			// Transform.Find returns null for a missing path, so a wrong path ends the test with a
			// NullReferenceException rather than an assertion message.
			UICamera.Tap(t.Find(path).gameObject);
		}

		static string NoticeText()
		{
			// Returns null when no notification is open, so Run can wait for it to become
			// non-null.
			UINotification notice = Window<UINotification>();
			return notice == null ? null : Text(notice.transform, "txtValue");
		}

		/// <summary>
		/// The user as the server keeps them, with a profile and, when linked, the social account
		/// (the friend lists ask for it); Player takes the user's record from a reply, as the sign-in leaves it.
		/// </summary>
		static void SignIn(bool facebook)
		{
			// The state is written under server.stateLock before the request is sent, so the reply
			// carries the new profile and link.
			lock (server.stateLock)
			{
				// Without facebookId the friend lists have no social account to ask for, which the
				// no-link test checks.
				if (facebook)
					server.state.facebookId = "FB0001";
				server.state.profile = new Dictionary<string, object> { { "name", server.state.displayName }, { "birth", "19900101" }, { "male", true }, { "lunar", false }, { "profileCount", 1 } };
			}
			bool done = false;
			// Any reply serves here; the assertion fails the test if the callback never sets done.
			new Evrera.Net.Http().send("service/heart", "get", res => done = true);
			Assert.True(Run(() => done));
		}

		static UIPost2018 OpenPost2018()
		{
			// As the story world's post button opens it (StoryWorldMenu._changeMenu, POST2018).
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			// The four flags are combined with | into the one newGift value the window reads.
			param["newGift"] = Player.instance.m.newGift | Player.instance.m.newHeart | Player.instance.m.newMessage | Player.instance.m.newPostArrived;
			param["newFriends2018"] = false;
			WindowsManager.instance.show<UIPost2018>("storyworld/ui_post2018", param, false, true);
			return Window<UIPost2018>();
		}

		[Fact]
		public void PostBoxListsThePostsAndReceivingAGiftMovesItsGoodsToTheUser()
		{
			Transform grid = OpenPost2018().transform.Find("scrollview/grid");
			// Rows fill only after the server replies, so the test waits for at least one.
			Assert.True(Run(() => Rows(grid).Count > 0));
			List<Transform> rows = Rows(grid);
			Assert.Contains(rows, r => Text(r, "Label_Title") == "Joon");
			// The 500-coin row is the Welcome post, since receiving it removes that post from the
			// server.
			Transform gift = rows.First(r => Text(r, "Sprite_Reward/Label_Amount") == "500");
			// Each row's title tells why it was sent: a friend's heart, the admin's gift.
			Assert.Contains(rows, r => Text(r, "Label_Title") == "POST_2");
			Assert.Equal("POST_8", Text(gift, "Label_Title"));

			Tap(gift, "Btn_Get");
			// Receiving moves 500 coins: 3000 becomes 3500 in Player, which the test waits for,
			// and then on the server, and the row is gone.
			Assert.True(Run(() => Player.instance.getOwnGoodsAmount(GameServer.State.COIN) == 3500));
			Assert.Equal(3500, server.state.amount(GameServer.State.COIN));
			Assert.DoesNotContain(server.state.posts, p => p.title == "Welcome");
			Assert.DoesNotContain(Rows(grid), r => Text(r, "Sprite_Reward/Label_Amount") == "500");
			Assert.Empty(Engine.errors);
		}
	
		[Fact]
		public void ReceivingAPostThatIsGoneDropsItsRowWithoutADialog()
		{
			Transform grid = OpenPost2018().transform.Find("scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count > 0));
			// The row is taken while the post still exists; removing the post on the server
			// afterwards makes the tap ask for a post that is gone.
			Transform gift = Rows(grid).First(r => Text(r, "Sprite_Reward/Label_Amount") == "500");
			lock (server.stateLock)
				server.state.posts.RemoveAll(p => p.title == "Welcome");

			Tap(gift, "Btn_Get");
			// The row is dropped with no dialog, and coins stay at 3000.
			Assert.True(Run(() => !Rows(grid).Any(r => Text(r, "Sprite_Reward/Label_Amount") == "500")));
			Assert.Null(DialogText());
			Assert.Equal(3000, server.state.amount(GameServer.State.COIN));
			Assert.Empty(Engine.errors);
		}

		static UICoupon OpenCoupon(string code)
		{
			// As the option window's coupon button opens it (UIOption._onMouseClick).
			WindowsManager.instance.show<UICoupon>("ui/ui_coupon", new WindowParam(), true, true);
			// The code is written straight into the input's value, as typing would leave it,
			// before submit is tapped.
			UICoupon coupon = Window<UICoupon>();
			coupon.transform.Find("CouponInput/InputCoupon").GetComponent<UIInput>().value = code;
			return coupon;
		}

		[Fact]
		public void CouponRedeemedPutsItsGoodsInThePostBox()
		{
			UICoupon coupon = OpenCoupon("WELCOME001");
			Tap(coupon.transform, "btnSubmit");

			Assert.True(Run(() => DialogText() != null));
			Assert.Equal("COUPON_SUCCESS", DialogText());
			// A valid code is recorded as used and creates one post of type 9 holding 1000 coins
			// rather than paying directly, and the window then closes.
			Assert.Contains("WELCOME001", server.state.usedCoupons);
			GameServer.Post post = server.state.posts.Single(p => p.postType == 9);
			Assert.Equal(1000, post.attachments.Single(g => g.goodsType == GameServer.State.COIN).amount);
			Assert.True(Run(() => Window<UICoupon>() == null));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void CouponThatIsUnknownOrShortShowsItsErrorAndRedeemsNothing()
		{
			UICoupon coupon = OpenCoupon("NOSUCH0000");
			UIInput input = coupon.transform.Find("CouponInput/InputCoupon").GetComponent<UIInput>();
			// Each pair holds a code and the dialog text it should produce: first an unknown code,
			// then one that is too short.
			foreach (string[] tried in new[] { new[] { "NOSUCH0000", "COUPON_INVALID_STATUS" }, new[] { "SHORT", "ERR_975" } })
			{
				input.value = tried[0];
				Tap(coupon.transform, "btnSubmit");
				Assert.True(Run(() => DialogText() != null));
				Assert.Equal(tried[1], DialogText());
				Tap(WindowsManager.instance.current().transform, "btnOK");
				// Waiting until the coupon window is current again makes sure the dialog has
				// closed before the next submit.
				Assert.True(Run(() => WindowsManager.instance.current() == coupon));
				// The button takes one tap in half a second.
				Engine.RunFrames(15);
			}
			// No failed code creates a type 9 post.
			Assert.DoesNotContain(server.state.posts, p => p.postType == 9);
			Assert.Empty(Engine.errors);
		}

		static UISocial OpenSocial()
		{
			// As the story world's social button opens it (StoryWorldMenu._changeMenu, SOCIAL).
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<Game.UISocial>("storyworld/ui_social", param, false, true);
			return Window<UISocial>();
		}

		/// <summary>
		/// The social window's list after the friends tab has filled it and the tab is tapped.
		/// </summary>
		static Transform OpenSocialTab(string tab)
		{
			// The tab is tapped only once the friends list has its 3 rows, and the same grid then
			// holds the tab's rows.
			UISocial social = OpenSocial();
			Transform grid = social.transform.Find("Container_0/scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 3));
			Tap(social.transform, "Container_0/" + tab);
			return grid;
		}

		[Fact]
		public void FriendListComesFromTheServerAndSendsAHeart()
		{
			SignIn(true);
			UISocial social = OpenSocial();
			Transform grid = social.transform.Find("Container_0/scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 3));
			// Friends are listed as Mina, Joon and Sora, and the count reads 03/30 for the three.
			Assert.Equal(new[] { "Mina", "Joon", "Sora" }, Rows(grid).Select(r => Text(r, "txtName")));
			Assert.Equal("03/30", Text(social.transform, "Container_0/txtFriendCount"));

			Transform mina = Rows(grid)[0];
			Tap(mina, "btns/btnSend");
			Assert.True(Run(() => NoticeText() != null));
			Assert.Equal("HEART_SENT Mina", NoticeText());
			// Sending records today's day on the first friend and swaps the send button for its
			// disabled one.
			Assert.Equal(GameServer.State.today(), server.state.friends[0].heartSentDay);
			Assert.False(mina.Find("btns/btnSend").gameObject.activeSelf);
			Assert.True(mina.Find("btns/btnSendDis").gameObject.activeSelf);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FriendListWithoutASocialLinkAsksToSignIn()
		{
			SignIn(false);
			UISocial social = OpenSocial();
			// Five frames pass with no wait, since with no link there are no rows to wait for.
			Engine.RunFrames(5);
			Assert.Empty(Rows(social.transform.Find("Container_0/scrollview/grid")));
			Assert.True(social.transform.Find("Container_0/scrollview/empty").gameObject.activeSelf);
			Assert.Equal("FB_FRIEND_REC_LOGIN", Text(social.transform, "Container_0/scrollview/empty/txt"));
			Assert.Equal("FB_FRIEND_LOGIN", Text(social.transform, "Container_0/btnFindFriend/txt"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RemovingAFriendAsksFirstAndThenDropsTheFriend()
		{
			SignIn(true);
			Transform grid = OpenSocial().transform.Find("Container_0/scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 3));

			// Cancel comes first: after 30 frames the server still has all 3 friends.
			Tap(Rows(grid)[1], "btns/btnRemove");
			Assert.True(Run(() => DialogText() != null));
			Tap(WindowsManager.instance.current().transform, "btnCancel");
			Engine.RunFrames(30);
			Assert.Equal(3, server.state.friends.Count);

			Tap(Rows(grid)[1], "btns/btnRemove");
			Assert.True(Run(() => DialogText() != null));
			Tap(WindowsManager.instance.current().transform, "btnOK");
			// OK removes the second row, Joon, from both the list and the server, and the notice
			// names the friend.
			Assert.True(Run(() => Rows(grid).Count == 2));
			Assert.Equal(new[] { "Mina", "Sora" }, Rows(grid).Select(r => Text(r, "txtName")));
			Assert.DoesNotContain(server.state.friends, f => f.displayName == "Joon");
			Assert.Equal("REMOVE_FRIEND Joon", NoticeText());
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FriendRequestsAreAcceptedOrDenied()
		{
			SignIn(true);
			// With this user added, the request tab holds two rows, Hana and Tae.
			lock (server.stateLock)
				server.state.requested.Add(server.state.users[0]);
			Transform grid = OpenSocialTab("tab_2");
			Assert.True(Run(() => Rows(grid).Count == 2));
			Assert.Equal(new[] { "Hana", "Tae" }, Rows(grid).Select(r => Text(r, "txtName")));

			// Accepting drops the row and adds Hana to the server's friends and to UserDB under
			// U0000005.
			Tap(Rows(grid)[0], "btnYes");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Assert.Equal("ACCEPT_FRIEND", NoticeText());
			Assert.Contains(server.state.friends, f => f.displayName == "Hana");
			Assert.Equal("Hana", UserDB.instance.findGameFriend("U0000005").displayName);

			// The remaining request is now at index 0; denying it empties both the list and the
			// server's requested list.
			Tap(Rows(grid)[0], "btnNo");
			Assert.True(Run(() => Rows(grid).Count == 0));
			Assert.Equal("DENY_FRIEND", NoticeText());
			Assert.DoesNotContain(server.state.friends, f => f.displayName == "Tae");
			Assert.Empty(server.state.requested);
			Assert.Empty(Engine.errors);
		}
	
		[Fact]
		public void FriendRequestsAnsweredBeforeTheFirstReplyDropBothRows()
		{
			SignIn(true);
			lock (server.stateLock)
				server.state.requested.Add(server.state.users[0]);
			Transform grid = OpenSocialTab("tab_2");
			Assert.True(Run(() => Rows(grid).Count == 2));

			// Rows are captured once and both are tapped with no wait between them, so the second
			// answer goes out before the first reply; both rows must still go and each answer must
			// reach the server.
			List<Transform> rows = Rows(grid);
			Tap(rows[0], "btnYes");
			Tap(rows[1], "btnNo");
			Assert.True(Run(() => Rows(grid).Count == 0));
			Assert.Contains(server.state.friends, f => f.displayName == "Hana");
			Assert.DoesNotContain(server.state.friends, f => f.displayName == "Tae");
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void PostBoxFriendsTabShowsTheFriendCount()
		{
			SignIn(true);
			UIPost2018 post = OpenPost2018();
			Tap(post.transform, "tab_1");
			Assert.True(Run(() => Rows(post.transform.Find("scrollview/grid")).Count == 3));
			Assert.Equal("03/30", Text(post.transform, "foundation/txtFriendCount"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RecommendedUsersAreListedAndOneIsAskedToBeAFriend()
		{
			SignIn(true);
			Transform grid = OpenSocialTab("tab_3");
			// The wait checks the first name as well as the count, because the friends list shown
			// before the tap also has 3 rows.
			Assert.True(Run(() => Rows(grid).Count == 3 && Text(Rows(grid)[0], "txtName") == "Tae"));
			Assert.Equal(new[] { "Tae", "Yuri", "Min" }, Rows(grid).Select(r => Text(r, "txtName")));

			// Asking Yuri drops that row, leaves Tae and Min in order, and adds U0000007 to the
			// server's invited list.
			Tap(Rows(grid)[1], "btnRequest");
			Assert.True(Run(() => NoticeText() != null));
			Assert.Equal("REQUEST_ADD_FRIEND Yuri", NoticeText());
			Assert.Equal(new[] { "Tae", "Min" }, Rows(grid).Select(r => Text(r, "txtName")));
			Assert.Contains("U0000007", server.state.invited);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void CoupleRequestIsAcceptedAndThePartnerGetsAFreeMessage()
		{
			// Spending the free message before SignIn means a later free send can only be the
			// couple's.
			lock (server.stateLock)
				server.state.countUp("freeMessage");
			SignIn(true);
			Transform grid = OpenSocialTab("tab_4");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Assert.Equal("Joon", Text(Rows(grid)[0], "txtName"));

			Tap(Rows(grid)[0], "btnYes");
			Assert.True(Run(() => Rows(grid).Count == 0));
			Assert.Equal("ACCEPT_FRIEND", NoticeText());
			// Accepting sets the partner to U0000003 and clears the ring requests.
			Assert.Equal("U0000003", server.state.partnerMid);
			Assert.Empty(server.state.ringRequests);

			// Today's free message is spent, the couple's is not.
			WindowParam param = new WindowParam();
			// The receiver is the partner mid that Player took from the accept.
			param["ReceiverMid"] = Player.instance.coupleInfo.partnerMid;
			param["ReceiverNick"] = "Joon";
			WindowsManager.instance.show<MessageSendWindow>("ui/ui_messageSendWindow", param, true, true);
			MessageSendWindow send = Window<MessageSendWindow>();
			Assert.True(send.transform.Find("Container_1/Button_Send/free").gameObject.activeSelf);
			send.transform.Find("Container_1/UI_InputMsg").GetComponent<UIInput>().value = "Hi";
			// 20 frames pass after setting the input, before the send button is tapped.
			Engine.RunFrames(20);
			Tap(send.transform, "Container_1/Button_Send");
			Assert.True(Run(() => DialogText() == "MESSAGE_SEND"));
			// The send counts as one couple message, and coins stay at 3000.
			Assert.Equal(1, server.state.count("coupleMessage"));
			Assert.Equal(3000, server.state.amount(GameServer.State.COIN));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FriendProfileOpensFromTheListAndSendsALike()
		{
			SignIn(true);
			lock (server.stateLock)
				server.state.friends[0].likes = 4;
			Transform grid = OpenSocial().transform.Find("Container_0/scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 3));

			// Four likes set on the server show in the profile as 4, and one like raises them to
			// 5.
			Tap(Rows(grid)[0], "profilePic");
			Assert.True(Run(() => Window<UIMiniProfile_Couple>() != null));
			UIMiniProfile_Couple profile = Window<UIMiniProfile_Couple>();
			Assert.Equal("Mina", Text(profile.transform, "txtName"));
			Assert.Equal("12", Text(profile.transform, "txtStage"));
			Assert.Equal("인기도 4", Text(profile.transform, "characterBox/txtLike"));

			Tap(profile.transform, "buttons/btnLike");
			// The server's count is waited on first, and the label is read after.
			Assert.True(Run(() => server.state.friends[0].likes == 5));
			Assert.Equal("인기도 5", Text(profile.transform, "characterBox/txtLike"));
			// Five more frames pass before errors are checked.
			Engine.RunFrames(5);
			Assert.Empty(Engine.errors);
		}

		static UIPost OpenPost()
		{
			// As the story world's older post button opens it (StoryWorldMenu._changeMenu, POST).
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<Game.UIPost>("storyworld/ui_post", param, false, true);
			return Window<UIPost>();
		}

		[Fact]
		public void HeartPostIsReceivedIntoTheUsersHearts()
		{
			Transform grid = OpenPost().transform.Find("scrollview/grid");
			// The first tab holds one post from Mina worth 1.
			Assert.True(Run(() => Rows(grid).Count == 1));
			Assert.Equal("Mina", Text(Rows(grid)[0], "Label_Nick"));
			Assert.Equal("1", Text(Rows(grid)[0], "Sprite_Reward/Label_Amount"));

			Tap(Rows(grid)[0], "Btn_Get");
			Assert.True(Run(() => Rows(grid).Count == 0));
			// Hearts go from 5 to 6, and the type 2 post is removed on the server.
			Assert.Equal(6, Player.instance.getOwnGoodsAmount(GameServer.State.HEART));
			Assert.Equal(6, server.state.amount(GameServer.State.HEART));
			Assert.DoesNotContain(server.state.posts, p => p.postType == 2);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void GiftOfItemsIsReceivedWithANotice()
		{
			UIPost post = OpenPost();
			Transform grid = post.transform.Find("scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Tap(post.transform, "tab_1");
			// Both rows of the items tab must show their POST_ITEM messages before one is chosen
			// by its text.
			Assert.True(Run(() => Rows(grid).Count == 2 && Rows(grid).All(r => r.Find("Label_Msg").GetComponent<UILabel>().text.StartsWith("POST_ITEM"))));
			// The post's two attachments are joined with a comma, one POST_ITEM entry each.
			Transform items = Rows(grid).Single(r => Text(r, "Label_Msg") == "POST_ITEM IT0001 2,POST_ITEM IT1004 1");
			Assert.Equal("POST_8", Text(items, "Label_Title"));

			Tap(items, "Btn_Get");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Assert.Equal("POST_GIFT_MANY_MSG", NoticeText());
			// IT0001 goes from 3 to 5 and IT1004 from 0 to 1, and the notice is the one for
			// several goods.
			Assert.Equal(5, Player.instance.getOwnGoodsAmount("IT0001"));
			Assert.Equal(1, Player.instance.getOwnGoodsAmount("IT1004"));
			Assert.Equal(5, server.state.amount("IT0001"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void HeartRequestIsAnsweredWithAHeart()
		{
			UIPost post = OpenPost();
			Transform grid = post.transform.Find("scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Tap(post.transform, "tab_4");
			Assert.True(Run(() => Rows(grid).Count == 1 && Text(Rows(grid)[0], "Label_Nick") == "Joon"));

			Tap(Rows(grid)[0], "Btn_Get");
			Assert.True(Run(() => DialogText() == "HEART_SENT Joon"));
			// Replying sends one heart and removes the type 1 request post, but the row stays
			// until the dialog is dismissed.
			Assert.Equal(1, server.state.total("heartSend"));
			Assert.DoesNotContain(server.state.posts, p => p.postType == 1);
			Assert.Single(Rows(grid));
			Tap(WindowsManager.instance.current().transform, "btnOK");
			Assert.True(Run(() => Rows(grid).Count == 0));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void MessageIsReadFromThePostBoxAndAReplyIsSent()
		{
			SignIn(true);
			UIPost post = OpenPost();
			Transform grid = post.transform.Find("scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Tap(post.transform, "tab_2");
			Assert.True(Run(() => Rows(grid).Count == 1));
			Assert.Equal("Sora", Text(Rows(grid)[0], "Label_Nick"));
			Assert.Equal("Good luck on the next world!", Text(Rows(grid)[0], "Label_Msg"));

			Tap(Rows(grid)[0], "btnRead");
			Assert.True(Run(() => Window<MessageViewWindow>() != null));
			MessageViewWindow view = Window<MessageViewWindow>();
			Assert.Equal("Sora", Text(view.transform, "Container_0/Label_Mid"));
			Assert.Equal("Good luck on the next world!", Text(view.transform, "Container_0/Label_Msg"));

			Tap(view.transform, "Container_0/normal/Btn_Reply");
			Assert.True(Run(() => Window<MessageSendWindow>() != null));
			MessageSendWindow send = Window<MessageSendWindow>();
			Assert.Equal("Sora", Text(send.transform, "Container_1/Label_Mid"));

			// Sending before anything is written is refused.
			Tap(send.transform, "Container_1/Button_Send");
			// The refusal is read right after the tap, with no Run, so the dialog is expected at
			// once.
			Assert.Equal("MESSAGE_WRITENONE", DialogText());
			Assert.Equal(0, server.state.total("message"));
			Tap(WindowsManager.instance.current().transform, "btnOK");
			Assert.True(Run(() => WindowsManager.instance.current() == send));

			// What the user types goes into the field and shows in its label.
			send.transform.Find("Container_1/UI_InputMsg").GetComponent<UIInput>().value = "Thanks!";
			Engine.RunFrames(20);
			Tap(send.transform, "Container_1/Button_Send");
			Assert.True(Run(() => DialogText() == "MESSAGE_SEND"));
			Assert.Equal(1, server.state.total("message"));
			// Sent free, as the user's record allows (freePostMessage).
			Assert.Equal(3000, server.state.amount(GameServer.State.COIN));
			// After the send the window closes, while the success dialog stays current.
			Assert.True(Run(() => Window<MessageSendWindow>() == null));

			// The next is paid.
			Tap(WindowsManager.instance.current().transform, "btnOK");
			// Dismissing the dialog leaves the message view open, so the reply button can be
			// tapped again.
			Assert.True(Run(() => DialogText() == null));
			Tap(view.transform, "Container_0/normal/Btn_Reply");
			Assert.True(Run(() => Window<MessageSendWindow>() != null));
			send = Window<MessageSendWindow>();
			// The free mark is gone now, and the paid send takes coins from 3000 to 2900.
			Assert.False(send.transform.Find("Container_1/Button_Send/free").gameObject.activeSelf);
			send.transform.Find("Container_1/UI_InputMsg").GetComponent<UIInput>().value = "Again";
			Engine.RunFrames(20);
			Tap(send.transform, "Container_1/Button_Send");
			Assert.True(Run(() => server.state.total("message") == 2));
			Assert.Equal(2900, server.state.amount(GameServer.State.COIN));
			Assert.Empty(Engine.errors);
		}
	
		static UIRank OpenRank()
		{
			// As the story world's ranking button opens it (StoryWorldMenu._changeMenu, RANK2018).
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<UIRank>("storyworld/ui_rank", param, false, true);
			return Window<UIRank>();
		}

		[Fact]
		public void RankingShowsTheStarRankingsAndSendsAFriendAHeart()
		{
			SignIn(true);
			UIRank rank = OpenRank();
			Transform grid = rank.transform.Find("Container_0/scrollview/grid");
			Assert.True(Run(() => Rows(grid).Count > 0));
			// The global ranking: every user by stars, most first.
			Assert.Equal("Tae", Text(Rows(grid)[0], "txtName"));
			// Tae leads with 60 stars, and the player's own row sits apart under myRank.
			Assert.Equal("60", Text(Rows(grid)[0], "txtScore"));
			Assert.Equal("Player", Text(rank.transform, "Container_0/myRank/txtName"));

			Tap(rank.transform, "Container_0/tab_1");
			// Only two frames pass with no Run, so the friends tab's rows must be in place by
			// then, with the player listed among the friends.
			Engine.RunFrames(2);
			Assert.Equal(new[] { "Sora", "Mina", "Joon", "Player" }, Rows(grid).Select(r => Text(r, "txtName")));
			Tap(Rows(grid)[0], "btnSendHeart");
			Assert.True(Run(() => NoticeText() == "HEART_SENT Sora"));
			// The heart is recorded on Sora as sent today.
			Assert.Equal(GameServer.State.today(), server.state.friends.Single(f => f.displayName == "Sora").heartSentDay);
			Assert.Empty(Engine.errors);
		}
	
		[Fact]
		public void RankingOfANewPlayerWithoutAProfileShowsItsRows()
		{
			UIRank rank = OpenRank();
			Transform grid = rank.transform.Find("Container_0/scrollview/grid");
			// Without SignIn no profile is set, yet the rows and the player's name must still
			// show.
			Assert.True(Run(() => Rows(grid).Count > 0));
			Assert.Equal("Player", Text(rank.transform, "Container_0/myRank/txtName"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RankingBattleTabShowsTheLeagueRanking()
		{
			SignIn(true);
			UIRank rank = OpenRank();
			Transform grid = rank.transform.Find("Container_0/scrollview/grid");
			// Waiting for the mini loading to end keeps the tab tap from landing while the window
			// is still loading.
			Assert.True(Run(() => Rows(grid).Count > 0 && !Game.PreLoader.instance.isMiniLoading()));

			Tap(rank.transform, "Container_0/tab_2");
			Engine.RunFrames(2);
			Assert.Equal(new[] { "Sora", "Mina", "Joon", "Player" }, Rows(grid).Select(r => Text(r, "txtName")));
			// League scores of 300, 200, 100 and the player's 0 set the order of the rows.
			Assert.Equal(new[] { "300", "200", "100", "0" }, Rows(grid).Select(r => Text(r, "txtScore")));
			Assert.Equal("Player", Text(rank.transform, "Container_0/myRank/txtName"));
			Assert.Empty(Engine.errors);
		}
	
		[Fact]
		public void StageReadyShowsTheFriendsRankingOfTheStage()
		{
			SignIn(true);
			// As the stage detail's start button opens it (StageDetailWindow._onClickStart).
			WindowParam param = new WindowParam();
			param["stage"] = 1;
			param.aniType = WindowAniType.THREAD_DROP;
			// The stage window is shown for stage 1, and its friend ranking is read.
			WindowsManager.instance.show<UIStageReady>("ui/ui_stageReady", param);
			Assert.True(Run(() => Window<UIStageRank>() != null));
			Transform grid = Window<UIStageRank>().transform.Find("grid");
			Assert.True(Run(() => Rows(grid).Count == 4));
			// The first three rows are friends by score, shown with thousands separators; the
			// fourth is the player, with the name cut to Playe.. .
			Assert.Equal(new[] { "Sora", "Joon", "Mina" }, Rows(grid).Take(3).Select(r => Text(r, "txtName")));
			Assert.Equal(new[] { "5,537", "4,037", "1,037" }, Rows(grid).Take(3).Select(r => Text(r, "txtScore")));
			Assert.Equal("Playe..", Text(Rows(grid)[3], "txtName"));
			Assert.Empty(Engine.errors);
		}
	
		[Fact]
		public void InvitationRewardsAreReceivedForTheReferralsReached()
		{
			SignIn(true);
			// As the story world's invite button opens it (StoryWorldMenu._changeMenu, INVITE).
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<UIRecommenderCodeReward>("ui/ui_recommenderCodeReward", param, false, true);
			UIRecommenderCodeReward window = Window<UIRecommenderCodeReward>();
			// Run waits until the count label is no longer empty.
			Assert.True(Run(() => Text(window.transform, "progressbar/txtCount") != ""));
			// 3 of 10 referrals, with the 3 wrapped in an NGUI colour tag.
			Assert.Equal("[88CCFFFF]3[-]/10", Text(window.transform, "progressbar/txtCount"));
			Assert.Equal("PLAYER0001", Text(window.transform, "content/txtUserCode"));
			ButtonForNGUI receive = window.transform.Find("btnReceive").GetComponent<ButtonForNGUI>();
			Assert.True(receive.enable);

			// The steps of 1 and 3 referrals: 500 and 1500 coins.
			UICamera.Tap(receive.gameObject);
			// 3000 coins plus 500 and 1500 gives 5000; the server records 3 as the referral count
			// received for, and the button is disabled afterwards.
			Assert.True(Run(() => Player.instance.getOwnGoodsAmount(GameServer.State.COIN) == 5000));
			Assert.Equal(5000, server.state.amount(GameServer.State.COIN));
			Assert.Equal(3, server.state.lastRecvReferCount);
			Assert.False(receive.enable);
			Assert.Empty(Engine.errors);
		}
	}
}
