using Evrera;
using Evrera.Net;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Windows as WindowsManager opens them: the pop-in, a tap on a button, the close and the answer
	/// the opener reads; the back key; the common dialogs on the paths that open them.
	/// </summary>
	public class WindowTests : GameTest
	{
		static MonoWindow Current
		{
			get { return WindowsManager.instance.current(); }
		}

		static void Tap(MonoWindow window, string path)
		{
			UICamera.Tap(window.transform.Find(path).gameObject);
			Engine.RunFrames(1);
		}

		static string Label(MonoWindow window, string path)
		{
			return window.transform.Find(path).GetComponent<UILabel>().text;
		}

		static void BackKey()
		{
			Input.keysUp.Add(KeyCode.Escape);
			Engine.RunFrames(1);
		}

		/// <summary>
		/// Any reply of the server fills Player with the user's record.
		/// </summary>
		static void LoadPlayer()
		{
			bool loaded = false;
			new Http().send("service/heart", "get", res => loaded = true);
			Assert.True(Run(() => loaded));
		}

		[Fact]
		public void ShownWindowPopsInShowsItsPartsAndClosesOnItsCloseButton()
		{
			LoadPlayer();
			bool closed = false;
			WindowsManager.instance.showMiniProfile(Player.instance.m.mid, m => closed = true);

			UIMiniProfile_Couple window = Current as UIMiniProfile_Couple;
			Assert.NotNull(window);
			Assert.True(window.initialized);
			Assert.True(window.transform.localScale.x < 1f);
			Engine.RunFrames(30);
			Assert.Equal(Vector3.one, window.transform.localScale);
			Assert.Equal("Player", Label(window, "txtName"));

			Tap(window, "buttons/btnClose");
			Assert.True(Run(() => closed, 60));
			Engine.RunFrames(1);
			Assert.Null(Current);
			Assert.True(window == null);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void MessageDialogsGiveTheirAnswerToTheOpener()
		{
			object answer = null;
			WindowsManager.instance.ShowMsgDialog("hello", m => answer = ((WindowParam)m)["ok"]);
			Assert.IsType<DialogueBaseWindow>(Current);
			Assert.Equal("hello", Label(Current, "txtValue"));
			Tap(Current, "btnOK");
			Assert.True(Run(() => answer != null, 60));
			Assert.Equal(true, answer);

			answer = null;
			WindowsManager.instance.ShowMsgAskDialog("sure?", m => answer = ((WindowParam)m)["ok"]);
			Assert.IsType<Dialogue2ButtonWindow>(Current);
			Tap(Current, "btnOK");
			Assert.True(Run(() => answer != null, 60));
			Assert.Equal(true, answer);

			// The back key closes the question as a no (in a scene where it acts).
			SceneChanger.currentSceneName = SCENE.STORYWORLD.ToString();
			answer = null;
			WindowsManager.instance.ShowMsgAskDialog("sure?", m => answer = ((WindowParam)m)["ok"]);
			BackKey();
			Assert.True(Run(() => answer != null, 60));
			Assert.Equal(false, answer);
			Assert.Null(Current);
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Changes to the story world as the game does, the scene's root made as the host makes it.
		/// </summary>
		static void LoadStoryWorld()
		{
			Engine.sceneLoader = name =>
			{
				GameObject root = new GameObject(name);
				root.isPlaceholder = true;
				root.AddComponent<SceneStoryMode>();
			};
			SceneChanger.instance.change(SCENE.STORYWORLD);
			Assert.True(Run(() => Object.FindObjectOfType<SceneStoryMode>() != null));
			Engine.RunFrames(60);
		}

		static void TapMenu(string button)
		{
			StoryWorldMenu menu = Object.FindObjectOfType<StoryWorldMenu>();
			UICamera.Tap(menu.transform.Find(button).gameObject);
			Engine.RunFrames(1);
		}

		[Fact]
		public void BackKeyOnTheStoryWorldAsksBeforeQuitting()
		{
			LoadStoryWorld();
			Assert.Null(Current);
			// Nothing in src/ makes the back key's manager before a window opens: it is made here
			// as a scene object of the game's start would be.
			Assert.NotNull(DeviceInputManager.instance);

			BackKey();
			Assert.IsType<DialogueApplicationQuit>(Current);
			Assert.Equal(Languages.instance.find("ASK_QUIT"), Label(Current, "txtValue"));
			Tap(Current, "btnCancel");
			Assert.True(Run(() => null == Current, 60));
			Assert.False(Application.isQuitting);

			BackKey();
			Tap(Current, "btnOK");
			Assert.True(Application.isQuitting);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ProfileButtonWithoutAProfileAsksForOneThenShowsIt()
		{
			LoadStoryWorld();

			TapMenu("btn_profile");
			MonoWindow input = Current;
			Assert.IsType<UISajuInput2018>(input);
			Assert.False(input.transform.Find("foundation/btnClose").gameObject.activeSelf);

			// An empty nickname is refused before anything is sent.
			Tap(input, "Container_0/BtnSign");
			Assert.IsType<DialogueBaseWindow>(Current);
			Assert.Equal(Languages.instance.find("USER_PROFILE_NICKERROR"), Label(Current, "txtValue"));
			Tap(Current, "btnOK");
			Assert.True(Run(() => input == Current, 60));

			input.transform.Find("Container_0/ContainerWindow/Sprite_Nick_Frame/Input_Nick").GetComponent<UIInput>().value = "Mina";
			Tap(input, "Container_0/ContainerWindow/Toggle_Girl");
			Engine.RunFrames(15);
			Tap(input, "Container_0/BtnSign");
			Assert.True(Run(() => Current is UISajuProfile));
			Assert.Equal("Mina", Label(Current, "Container_0/txtName"));
			Assert.Equal("ic_girl", Current.transform.Find("Container_0/spSex").GetComponent<UISprite>().spriteName);
			lock (server.stateLock)
			{
				Assert.Equal(false, server.state.profile["male"]);
				Assert.Equal(server.state.sajuToday()["luckScore"] + "%", Label(Current, "Container_0/txtLuckScore"));
			}

			// A profile is edited for its price: the form holds the nickname and has no sign-up button.
			Tap(Current, "Container_0/BtnEdit");
			Assert.True(Run(() => Current is UISajuInput2018));
			Assert.Equal("Mina", Current.transform.Find("Container_0/ContainerWindow/Sprite_Nick_Frame/Input_Nick").GetComponent<UIInput>().value);
			Assert.False(Current.transform.Find("Container_0/BtnSign").gameObject.activeSelf);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void InviteButtonOpensTheInvitationWindowWithTheOwnCode()
		{
			LoadStoryWorld();

			TapMenu("btn_invite");
			Assert.True(Run(() => Current is UIRecommenderCodeReward));
			Assert.Equal("PLAYER0001", Label(Current, "content/txtUserCode"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void BugReportButtonOpensTheWebViewWindowAndItsCloseButtonClosesIt()
		{
			LoadStoryWorld();

			TapMenu("btn_bug");
			Assert.IsType<UIWebView>(Current);
			Tap(Current, "btnClose");
			Assert.True(Run(() => null == Current, 60));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ShopLawButtonShowsTheNoticeOverTheShopThenTheShopCloses()
		{
			Languages.instance.SetLanguageType("jp");
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			param["state"] = "dailydeals";
			WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", param, true, false);
			MonoWindow shop = Current;
			Assert.IsType<UIShop2018>(shop);
			Engine.RunFrames(30);

			// The notice's button shows on the diamond tab for Japanese players.
			Tap(shop, "Container_0/tab_2");
			Tap(shop, "Container_0/btnlaw");
			Assert.IsType<DialogueJapanLawMessage>(Current);
			Tap(Current, "btnOK");
			Assert.True(Run(() => shop == Current, 60));

			Tap(shop, "Container_0/foundation/btnClose");
			Assert.True(Run(() => null == Current, 60));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void StageStartWithoutHeartsIsRefusedWithTheErrorDialog()
		{
			lock (server.stateLock)
				server.state.goods[GameServer.State.HEART] = 0;
			string loaded = null;
			Engine.sceneLoader = name => loaded = name;

			WindowParam param = new WindowParam();
			param["stage"] = 1;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<StageDetailWindow>("worldmap/stageDetailWindow", param);
			Assert.Equal("1", Label(Current, "foundation/txtStage"));
			// It drops in from above and comes to rest in its place.
			Assert.True(Current.transform.localPosition.y > 0f);
			Engine.RunFrames(30);
			Assert.Equal(0f, Current.transform.localPosition.y);
			Tap(Current, "btnStart");
			Assert.True(Run(() => Current is UIStageReady && Current.initialized));

			Tap(Current, "container_0/BtnSolo");
			Assert.True(Run(() => Current is DialogueBaseWindow));
			// Without a downloaded error table the dialog shows the server's message for the code.
			Assert.Equal(ErrorType.LACK_OF_HEART.ToString(), Label(Current, "txtValue"));
			Engine.RunFrames(30);
			Assert.Null(loaded);
			lock (server.stateLock)
			{
				Assert.Equal(0, server.state.goods[GameServer.State.HEART]);
				Assert.Empty(server.state.games);
			}
		}

		[Fact]
		public void MoreGamesWindowListsTheGamesOfTheListAtItsSetting()
		{
			WindowsManager.instance.show<UIMoreGamez>("ui/ui_moregamez", new WindowParam(), false, true);
			Assert.True(Run(() => Current is UIMoreGamez && Current.initialized, 120));
			Transform grid = Current.transform.Find("ScrollView/grid");
			Assert.Equal(3, grid.childCount);
			UICamera.Tap(grid.GetChild(0).Find("btnLink").gameObject);
			Assert.Equal("market://details?id=example.blockgarden", Application.lastOpenedURL);
			Assert.Empty(Engine.errors);
		}
	}
}
