/*
 * Drives ranking, league, shop and reward windows and the download and unzip helpers through their
 * own code, then checks labels, sprite names, goods and server counters. Window tests mostly build
 * params with Param and open the window with Show, which waits until the window is found and
 * initialized. Labels are then read by their paths under the window, and any server data a param
 * needs is fetched first through Get. Download tests start a local HttpListener from Serve that
 * answers from a dictionary of files built with Png and Zip, then wait on loader callbacks or on
 * the cache folder. Server state is changed under server.stateLock before a window reads it, and
 * most tests end by requiring that the engine logged no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Api;
using Evrera;
using Evrera.Net;
using Game;
using Game.Shop;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Windows and parts that nothing in src/ opens or calls, shown through WindowsManager with the
	/// params that their own code reads, or called as the engine's prefabs would.
	/// </summary>
	public class RankAndShopWindowTests : SignedInTest
	{
		/// <summary>
		/// Asks WindowsManager to show the prefab at asset with param, then polls until
		/// Find&lt;T&gt; returns the window and it reports initialized, storing the found one from
		/// inside the lambda; the type's name is the assertion message, so a timeout names the
		/// window that never came up.
		/// </summary>
		static T Show<T>(string asset, WindowParam param) where T : MonoWindow
		{
			WindowsManager.instance.show<T>(asset, param, true, true);
			T window = null;
			Assert.True(Run(() => (window = Find<T>()) != null && window.initialized), typeof(T).Name);
			return window;
		}

		/// <summary>
		/// Builds params from alternating key and value arguments, e.g. Param("rank", 2) sets
		/// param["rank"] = 2; an odd count throws on the missing value. Every window opened through
		/// it uses the POP animation type.
		/// </summary>
		static WindowParam Param(params object[] pairs)
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.POP;
			for (int i = 0; i < pairs.Length; i += 2)
				param[(string)pairs[i]] = pairs[i + 1];
			return param;
		}

		/// <summary>
		/// Sends a get request with alternating key and value fields, then blocks by polling Run
		/// until the callback has stored the response's result; if Run gives up, the test fails
		/// instead of getting null.
		/// </summary>
		static Result Get(string api, params object[] pairs)
		{
			Result result = null;
			Http http = new Http();
			for (int i = 0; i < pairs.Length; i += 2)
				http[(string)pairs[i]] = pairs[i + 1];
			http.send(api, "get", res => result = res.result);
			Assert.True(Run(() => result != null));
			return result;
		}

		/// <summary>
		/// True only when the path resolves under the window and the object is active through all
		/// its parents; a missing path counts as not shown rather than throwing.
		/// </summary>
		static bool Shown(Component window, string path)
		{
			Transform t = At(window, path);
			return t != null && t.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// The stage 1 ranking of the friends with my record on top: mine first, then the friend I passed.
		/// </summary>
		STRanking[] StageRankings()
		{
			lock (server.stateLock)
				server.state.stages[1] = new GameServer.StageRecord { grade = 3, score = 9000 };
			return Get("world/stageDetail", "stageNum", 1).stageStatus.friendRankings;
		}

		[Fact]
		public void RankUpKnocksOutThePassedFriendShowsMyRankAndNotifiesTheFriend()
		{
			STRanking[] rankings = StageRankings();
			// Before the rank-up animation, the bottom panel shows the passed friend's row and the
			// rank label is hidden.
			UIRankUp window = Show<UIRankUp>("ui/ui_rankUp", Param("mine", rankings[0], "other", rankings[1]));
			Assert.Equal("Sora", Text(window, "bg/bottomStage/txtName"));
			Assert.Equal("5,537", Text(window, "bg/bottomStage/txtScore"));
			Assert.False(Shown(window, "txtRank"));

			// After the animation, the panel swaps to my own row: rank 1, my name shortened to
			// fit, and my 9000 score with a thousands separator.
			Assert.True(Run(() => Shown(window, "txtRank"), 200));
			Assert.Equal("1", Text(window, "txtRank"));
			Assert.Equal("Playe..", Text(window, "bg/bottomStage/txtName"));
			Assert.Equal("9,000", Text(window, "bg/bottomStage/txtScore"));
			Assert.True(Shown(window, "effectLight"));

			// Notifying opens a dialog that begins with the friend's name, and tapping its OK
			// closes the rank-up window as well.
			Tap(window, "btnNotify");
			Assert.True(Run(() => DialogText() != null));
			Assert.StartsWith("Sora", DialogText());
			Tap(Find<DialogueBaseWindow>(), "btnOK");
			Assert.True(Run(() => Find<UIRankUp>() == null));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void StageRallyRankUpShowsBothCarsThenTheRankAndCloses()
		{
			STRanking[] rankings = StageRankings();
			UIRankUpStageRally window = Show<UIRankUpStageRally>("ui/ui_rankUpStageRally", Param("mine", rankings[0], "other", rankings[1]));
			// Both cars show at once, while the result container stays hidden until the animation
			// brings it in, within Run's limit of 120.
			Assert.False(Shown(window, "container_0"));
			Assert.Equal("im_car_01", At(window, "char_My/char/upside2/spCar").GetComponent<UISprite>().spriteName);
			Assert.Equal("Sora", Text(window, "char_Other/char/upside2/txtName"));
			Assert.Equal("2위", Text(window, "char_Other/char/upside/spFrame_2/txtRank"));
			Assert.False(Shown(window, "char_My/char/upside"));

			Assert.True(Run(() => Shown(window, "container_0"), 120));
			Assert.Equal("1", Text(window, "container_0/txtRank"));
			Assert.True(Shown(window, "char_My/char/upside"));
			Tap(window, "container_0/btnClose");
			Assert.True(Run(() => Find<UIRankUpStageRally>() == null));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RankingRewardShowsMyRankAndTheTipApart()
		{
			STRanking[] rankings = Get("social/starRanking").starRanking;
			// Last week's star rankings from the server are the window's input; a single reward
			// entry is enough for the labels checked here.
			UIRankingReward window = Show<UIRankingReward>("ui/ui_rankingReward", Param("lastWeekStarRankings", rankings, "lastWeekRankingRewards", new[] { new STGoodsList { goodsType = "IT9003", amount = 5 } }));
			Assert.Equal("COMPETITION_RESULT_RANK4 4", Text(window, "txtMyRanking"));
			Assert.Equal(Languages.instance.find("RANKING_REWARD_TIP"), Text(window, "txtRewardpost"));
			Assert.Empty(Engine.errors);
		}

		static STMatchRankingReward Reward(int min, int max, string goodsType, int amount)
		{
			return new STMatchRankingReward { rangeMin = min, rangeMax = max, rewards = new[] { new STGoodsList { goodsType = goodsType, amount = amount } } };
		}

		[Fact]
		public void StageRallyWindowsShowTheRankRewardAndTheSeasonRewardsUntilTheEnd()
		{
			// Rank 2 picks the crown and car sprites, and the reward's goods type picks the item
			// icon; all three are checked by sprite name.
			UIStageRallyRankReward rank = Show<UIStageRallyRankReward>("ui/ui_stageRallyRankReward", Param("rank", 2, "reward", new[] { new STGoodsList { goodsType = "IT9003", amount = 5 } }));
			Assert.Equal("2위", Text(rank, "RankLabel"));
			Assert.Equal("ic_crown_03", At(rank, "iconCrown").GetComponent<UISprite>().spriteName);
			Assert.Equal("im_car_02", At(rank, "imCar/imCar").GetComponent<UISprite>().spriteName);
			Assert.Equal("ic_item_14", At(rank, "itemReward").GetComponent<UISprite>().spriteName);
			Assert.Equal("x5", Text(rank, "itemReward/Label"));
			Tap(rank, "btnOk");
			Assert.True(Run(() => Find<UIStageRallyRankReward>() == null));

			// Five reward brackets: the three single ranks fill the item objects, and the ranges 4
			// to 7 and 8 to 10 go into the box labels.
			STMatchRankingReward[] rewards = { Reward(1, 1, "IT9003", 50), Reward(2, 2, "IT9003", 20), Reward(3, 3, "IT9002", 5000), Reward(4, 7, "IT9002", 3000), Reward(8, 10, "IT0001", 3) };
			// The time param is a tick count; with 2 seconds given, the first check already reads
			// one second left, and within Run's limit of 120 the countdown reaches its END text.
			UIStageRallyRewardView view = Show<UIStageRallyRewardView>("ui/ui_stageRallyRewardView", Param("time", TimeSpan.FromSeconds(2).Ticks, "reward", rewards));
			Assert.Equal("x50", Text(view, "itemobject1/countLabel"));
			Assert.Equal("ic_item_13", At(view, "itemobject3/Sprite").GetComponent<UISprite>().spriteName);
			Assert.Equal("4위~7위 :", Text(view, "box/rankLabel"));
			Assert.Equal("Coin 3000개", Text(view, "box/rewardLabel"));
			Assert.Equal("8위~10위 :", Text(view, "box/rankLabel2"));
			Assert.Equal("남은시간: 0:0:1", Text(view, "txtRemainTime"));
			Assert.True(Run(() => Text(view, "txtRemainTime") == "END", 120));
			Tap(view, "btnClose");
			Assert.True(Run(() => Find<UIStageRallyRewardView>() == null));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The league scene's main panel, shown with its rankings listed.
		/// </summary>
		static UIBattleLeagueMain ShowLeagueMain()
		{
			// Stands in for the league scene file: a placeholder root carrying SceneLeague, which
			// then brings up the lobby.
			Engine.sceneLoader = name =>
			{
				GameObject root = new GameObject(name);
				root.isPlaceholder = true;
				root.AddComponent<SceneLeague>();
			};
			SceneChanger.instance.change(SCENE.LEAGUE);
			UIBattleLeague lobby = null;
			Assert.True(Run(() => (lobby = Find<UIBattleLeague>()) != null));
			// The lobby's prefab holds the main panel under league_main.
			UIBattleLeagueMain main = lobby.transform.Find("league_main").GetComponent<UIBattleLeagueMain>();
			// Show is called by hand, and waiting for the first row's name means the ranking list
			// has been filled from the server.
			main.Show();
			Assert.True(Run(() => Text(main, "ui/rank/scrollview/grid/item_0/txtName") != null));
			return main;
		}

		[Fact]
		public void LeagueMainListsTheRankingsAndItsPremiumButtonOpensThePremiumLeagueInfo()
		{
			// The score is set before the scene loads, so the league info request brings 90 back
			// into the player's record, which the mini profile shows later.
			lock (server.stateLock)
				server.state.leagueScore = 90;
			UIBattleLeagueMain main = ShowLeagueMain();
			Assert.Equal("Sora", Text(main, "ui/rank/scrollview/grid/item_0/txtName"));
			Assert.Equal("Player", Text(main, "ui/rank/scrollview/grid/item_3/txtName"));
			Assert.Equal("x500", Text(main, "ui/buttons/btn_normal/sp_normal/txt"));
			Assert.Equal("x1", Text(main, "ui/buttons/btn_premium/sp_premium/txt"));
			Assert.NotEqual("", Text(main, "ui/txtLeagueTime"));

			// The premium button switches the shared join data to the premium league and opens the
			// info pop, whose reward progress starts at 0 of 10.
			Tap(main, "ui/buttons/btn_premium");
			UIBattleLeagueInfoPop pop = null;
			Assert.True(Run(() => (pop = Find<UIBattleLeagueInfoPop>()) != null && pop.initialized));
			Assert.Equal(MatchLeagueType.PREMIUM, SharedPVPJoinData.instance.CurMatchLeagueType);
			Assert.True(Run(() => Text(pop, "league_info/rewards/progress/txt") == "0/10"));

			// The own profile shows the score of the player's league record that the league info brought.
			WindowsManager.instance.show<UIMiniProfile>("ui/ui_miniProfile", Param("mid", Player.instance.m.mid, "isVisibleScore", true), true, true);
			Assert.Equal("90", Text(Find<UIMiniProfile>(), "score/txtScore"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void LeagueMainResetTimeCountsDownAsTimePasses()
		{
			UIBattleLeagueMain main = ShowLeagueMain();
			// "BATTLE_RESETTIME days hours minutes": the minutes left until the league resets.
			Func<int> minutesLeft = () =>
			{
				// Parts 1 to 3 are days, hours and minutes, so a text of "BATTLE_RESETTIME 1 2 3"
				// gives 1 * 1440 + 2 * 60 + 3 = 1563 minutes.
				string[] parts = Text(main, "ui/txtLeagueTime").Split(' ');
				return int.Parse(parts[1]) * 1440 + int.Parse(parts[2]) * 60 + int.Parse(parts[3]);
			};
			int before = minutesLeft();
			// The 1900 frames must take off at least one minute and at most two; the second minute
			// covers a first reading taken just before a minute turned.
			Engine.RunFrames(1900);
			int after = minutesLeft();
			Assert.InRange(before - after, 1, 2);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void PartsGachaAskShowsThePartsSummonPriceAndAnswersOk()
		{
			// The character shop keeps its products for the parts summon.
			WindowsManager.instance.show<UICharacterShop>("charactershop/ui_characterShop2018", Param(), false, true);
			// The wait ends only once ProductInspector holds the character shop's product list,
			// which the ask window's price label relies on.
			Assert.True(Run(() => Find<UICharacterShop>() != null && ProductInspector.instance.characterShopProductList != null));
			object answer = null;
			WindowParam param = Param("msg", "parts?");
			// onClose receives the closing window's params, and the test keeps their ok value;
			// tapping OK must hand back true.
			param.onClose = m => answer = m["ok"];
			UIPartsRandomGacha ask = Show<UIPartsRandomGacha>("charactershop/ui_partsRandomGacha", param);
			Assert.Equal("10", Text(ask, "btnOK/txtPrice"));
			Assert.Equal("ic_item_14", At(ask, "btnOK/spIconPrice").GetComponent<UISprite>().spriteName);
			Assert.False(Shown(ask, "btnOK/Coupon"));
			Tap(ask, "btnOK");
			Assert.True(Run(() => answer != null));
			Assert.Equal(true, answer);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void PartsPurchaseBuysADaysTicketOfThePartAndRefusesWithoutCoins()
		{
			// The same param object is kept, so the purchased flag the window writes into it can
			// be read after buying.
			WindowParam param = Param("partsCode", 1);
			UIPartsPurchase window = Show<UIPartsPurchase>("ui/ui_partsPurchase", param);
			Assert.True(Run(() => Text(window, "txtName") == "Hat"));
			Assert.Equal("7일 사용권", Text(window, "btnOrigin(Clone)/txtAmount"));
			Assert.Equal("2000", Text(window, "btnOrigin(Clone)/txtPrice"));
			Assert.Equal("ic_coin", At(window, "btnOrigin(Clone)/spPurchaseMethod").GetComponent<UISprite>().spriteName);

			// Buying the 7-day ticket costs 2000 coins, leaving one PART_1 and 1000 coins.
			Tap(window, "btnOrigin(Clone)");
			Confirm();
			Assert.True(Run(() => DialogText() == "BUY_SUCCESS"));
			Assert.Equal(true, param["purchased"]);
			Assert.Equal(1, Goods("PART_1"));
			Assert.Equal(1000, Goods(GameServer.State.COIN));
			Tap(Find<DialogueBaseWindow>(), "btnOK");
			Assert.True(Run(() => WindowsManager.instance.current() == null));

			// A fresh window for the same part, now with 1000 coins against the 2000 price, is
			// refused, and neither the goods nor the coins change.
			window = Show<UIPartsPurchase>("ui/ui_partsPurchase", Param("partsCode", 1));
			Assert.True(Run(() => Text(window, "btnOrigin(Clone)/txtPrice") == "2000"));
			Tap(window, "btnOrigin(Clone)");
			Confirm();
			Assert.True(Run(() => DialogText() == "LACK_OF_COIN"));
			Assert.Equal(1, Goods("PART_1"));
			Assert.Equal(1000, Goods(GameServer.State.COIN));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void CoupleProposalWithAnOwnedRingIsSentToThePartnerAndClosesTheShop()
		{
			lock (server.stateLock)
				server.state.goods["RING_1"] = 1;
			// The partner comes from the server's game friends list, so the shop gets the same
			// friend record the server returns.
			STGameFriend mina = Get("social/friends/game").gameFriends.First(f => f.displayName == "Mina");
			UILuxuryShop shop = Show<UILuxuryShop>("ui/ui_luxuryshop", Param("partnerGameFriend", mina));
			Tap(shop, "scrollview/grid/item_0/btnBuy");
			UILuxuryShopCouple couple = null;
			Assert.True(Run(() => (couple = Find<UILuxuryShopCouple>()) != null));
			Assert.Equal(string.Format(Languages.instance.find("LUXURY_SHOP_COUPLE_DESC"), "Mina"), Text(couple, "Container_0/detailDesc/txt"));
			Assert.Equal("1", Text(couple, "Container_0/couple/itemAmount/txt"));
			// Because a ring is owned, the window shows the ring count and hides its buy section,
			// so the proposal spends the owned ring.
			Assert.False(Shown(couple, "Container_0/buy"));

			// Sending the request spends the ring, closes both the shop and the couple window once
			// the dialog is confirmed, and records one couple request on the server.
			Tap(couple, "Container_0/couple/btnCouple");
			Assert.True(Run(() => DialogText() != null));
			Assert.Equal(Languages.instance.find("COUPLE_REQUEST_MSG"), DialogText());
			Tap(Find<DialogueBaseWindow>(), "btnOK");
			Assert.True(Run(() => Find<UILuxuryShop>() == null && Find<UILuxuryShopCouple>() == null));
			Assert.Equal(0, Goods("RING_1"));
			lock (server.stateLock)
				Assert.Equal(1, server.state.total("coupleRequest"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void GiftCellPicksAFriendAndSendsTheProductAsAGift()
		{
			// The product is taken from the normal shop's gift list, so the cell holds a product
			// the server knows.
			STProduct hint = Get("shop/normal").giftProducts.First(p => p.productId == "PD0001");
			// A shop tab's scroll view would clone this cell from its prefab and give it the product.
			GameObject go = new GameObject("item_0");
			go.isPlaceholder = true;
			UIShopGridItemGift cell = go.AddComponent<UIShopGridItemGift>();
			cell.param = hint;
			cell.display();
			Assert.Equal("ic_item_01", At(cell, "icon").GetComponent<UISprite>().spriteName);

			// Buying opens the friend picker; the wait lasts until its second row is filled, and
			// sending to that friend leaves 2700 coins and one recorded gift.
			Tap(cell, "btnBuy");
			UIShopGiftFriend window = null;
			Assert.True(Run(() => (window = Find<UIShopGiftFriend>()) != null && Text(window, "scrollview/grid/item_1/txtName") != null));
			Assert.Equal("Joon", Text(window, "scrollview/grid/item_1/txtName"));
			Assert.False(Shown(window, "BG/txtEmpty"));
			Tap(window, "scrollview/grid/item_1/btnSend");
			Confirm();
			Assert.True(Run(() => Find<UIShopGiftFriend>() == null && Find<UINotification>() != null));
			Assert.Equal(2700, Goods(GameServer.State.COIN));
			lock (server.stateLock)
				Assert.Equal(1, server.state.total("gift"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ItemGachaResultShowsTheSpunPrizeAndGivesTouchBack()
		{
			STPrize prize = Get("shop/item/spin").itemSpinPrize[0];
			// The prize comes from a real spin on the test server, so the labels are compared
			// against its own goods type and amount.
			UIItemGachaResultWindow window = Show<UIItemGachaResultWindow>("storyworld/ui_itemGachaResult", Param("prize", prize));
			Assert.Equal(Languages.instance.findItemName(prize.goodsType), Text(window, "item/txtPrizeName"));
			Assert.Equal("x" + prize.amount, Text(window, "item/countLabel"));
			Tap(window, "btnOK");
			Assert.True(Run(() => Find<UIItemGachaResultWindow>() == null));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Serves the files by name on a free port of this machine until disposed; its address is its only prefix.
		/// </summary>
		static HttpListener Serve(Dictionary<string, byte[]> files)
		{
			// Binding a listener to port 0 lets the system pick a free loopback port, which is
			// read back and released so HttpListener can take it.
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener web = new HttpListener();
			web.Prefixes.Add("http://127.0.0.1:" + port + "/");
			web.Start();
			// Requests are answered on a background task while the listener runs. The URL path
			// without its slashes is the key, so /new_assets/asset_2.zip looks up
			// new_assets/asset_2.zip, and an unknown name gets a 404 with no body.
			Task.Run(async () =>
			{
				while (web.IsListening)
				{
					HttpListenerContext ctx = await web.GetContextAsync();
					byte[] body;
					ctx.Response.StatusCode = files.TryGetValue(ctx.Request.Url.AbsolutePath.Trim('/'), out body) ? 200 : 404;
					if (body != null)
						ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
			});
			return web;
		}

		/// <summary>
		/// The head of a PNG image of that size.
		/// </summary>
		static byte[] Png(int width, int height)
		{
			byte[] png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, 6, 0, 0, 0 };
			return png;
		}

		static byte[] Zip(string password, params string[] nameThenText)
		{
			MemoryStream mem = new MemoryStream();
			using (ZipOutputStream zip = new ZipOutputStream(mem))
			{
				// The download tests pass null here, while the extractor test passes the password
				// it later hands to extract.
				zip.Password = password;
				for (int i = 0; i < nameThenText.Length; i += 2)
				{
					zip.PutNextEntry(new ZipEntry(nameThenText[i]));
					byte[] text = System.Text.Encoding.UTF8.GetBytes(nameThenText[i + 1]);
					zip.Write(text, 0, text.Length);
				}
			}
			// The bytes are read after the using block because disposing the zip stream finishes
			// the archive; MemoryStream.ToArray still works on a closed stream.
			return mem.ToArray();
		}

		[Fact]
		public void NoticeImageIsDownloadedCachedForItsSlotAndATinyOneIsRefused()
		{
			using (HttpListener web = Serve(new Dictionary<string, byte[]> { { "a.png", Png(16, 9) }, { "b.png", Png(20, 10) }, { "dot.png", Png(8, 8) } }))
			{
				string url = web.Prefixes.First();
				Func<int, string, string> cached = (slot, name) => FilePath.privateFolder + (slot + "_" + url + name).Replace("/", "-").Replace(":", "");
				UITexture texture = new GameObject("notice").AddComponent<UITexture>();
				// The first load downloads the 16-pixel-wide image, shows it and caches it for
				// slot 1.
				NoticeImageLoaderManager.instance.load(1, url + "a.png", texture);
				Assert.True(Run(() => texture.mainTexture != null && File.Exists(cached(1, "a.png"))));
				Assert.Equal(16, texture.mainTexture.width);

				// Another image for the slot takes the cached one's place.
				NoticeImageLoaderManager.instance.load(1, url + "b.png", texture);
				// The old slot file is already gone when the call returns, before the new download
				// finishes.
				Assert.False(File.Exists(cached(1, "a.png")));
				Assert.True(Run(() => texture.mainTexture.width == 20 && File.Exists(cached(1, "b.png"))));

				UITexture dot = new GameObject("dot").AddComponent<UITexture>();
				// An 8 by 8 image is refused: after ten frames no texture is set and nothing is
				// cached for slot 2.
				NoticeImageLoaderManager.instance.load(2, url + "dot.png", dot);
				Engine.RunFrames(10);
				Assert.Null(dot.mainTexture);
				Assert.False(File.Exists(cached(2, "dot.png")));

				// With the server gone the slot's image comes from the cache.
				web.Stop();
				UITexture again = new GameObject("again").AddComponent<UITexture>();
				// No Run here: the texture is set during the call itself, from the cached file.
				NoticeImageLoaderManager.instance.load(1, url + "b.png", again);
				Assert.Equal(20, again.mainTexture.width);
			}
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void FileDownloaderSavesAFileUnzipsAnAssetAndReportsAWrongSize()
		{
			// Thirty thousand bytes whose values wrap every 256, so a truncated or shifted file
			// would not compare equal.
			byte[] data = Enumerable.Range(0, 30000).Select(i => (byte)i).ToArray();
			using (HttpListener web = Serve(new Dictionary<string, byte[]> { { "table.bin", data }, { "new_assets/asset_2.zip", Zip(null, "asset", "0123456789", "dir/more.txt", "more") } }))
			{
				string url = web.Prefixes.First();
				string done = null;
				FileDownloader.RequestState failed = null;
				FileDownloader.onDownloadComplete += u => done = u;
				FileDownloader.onDownloadError += s => failed = s;
				FileDownloader.download(url + "table.bin");
				Assert.True(RunPaced(() => done != null, 1000));
				Assert.Equal(data, File.ReadAllBytes(FilePath.localAssetPath + "table.bin"));

				// The asset's zip is unpacked as it comes, its size checked on the file named before the file name's '_'.
				done = null;
				// With an expected size of 10, the ten-byte entry named asset passes, and the
				// entry under dir/ is written flat as more.txt in the asset folder.
				FileDownloader.download(url + "new_assets/asset_2", 10, FileDownloader.DownloadType.UNZIP);
				Assert.True(RunPaced(() => done != null, 1000));
				Assert.Equal("0123456789", File.ReadAllText(FilePath.localAssetPath + "asset"));
				Assert.Equal("more", File.ReadAllText(FilePath.localAssetPath + "more.txt"));

				// The same archive with an expected size of 11 fails, and the error's inner
				// exception is the wrong-size one.
				FileDownloader.download(url + "new_assets/asset_2", 11, FileDownloader.DownloadType.UNZIP);
				Assert.True(RunPaced(() => failed != null, 1000));
				Assert.IsType<FileDownloader.FileDownloadWrongFileSizeException>(failed.internalException);
			}
			// The handlers added above sit on FileDownloader's static events, so its reset is
			// called once the test is done with it.
			FileDownloader.reset();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TwoFileDownloadsAtOnceEachSaveTheirOwnFile()
		{
			byte[] one = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
			// The second file's bytes use i * 7, so the two files differ and a mix-up between the
			// two downloads would be caught.
			byte[] two = Enumerable.Range(0, 30000).Select(i => (byte)(i * 7)).ToArray();
			using (HttpListener web = Serve(new Dictionary<string, byte[]> { { "one.bin", one }, { "two.bin", two } }))
			{
				string url = web.Prefixes.First();
				List<string> done = new List<string>();
				FileDownloader.onDownloadComplete += u => done.Add(u);
				// The folder as an earlier download leaves it: both downloads would create its marker file at once.
				Directory.CreateDirectory(FilePath.localAssetPath);
				File.Create(FilePath.localAssetPath + ".nomedia").Close();
				FileDownloader.download(url + "one.bin");
				FileDownloader.download(url + "two.bin");
				// Both completion callbacks must arrive before either file is read.
				Assert.True(RunPaced(() => done.Count == 2, 1000));
				Assert.Equal(one, File.ReadAllBytes(FilePath.localAssetPath + "one.bin"));
				Assert.Equal(two, File.ReadAllBytes(FilePath.localAssetPath + "two.bin"));
			}
			FileDownloader.reset();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ExtractorWritesTheZipsFilesUnderTheFolderAndNoneOutsideIt()
		{
			// A folder named with a fresh GUID keeps runs apart, and it is deleted with all its
			// contents at the end.
			string dir = Path.Combine(Application.persistentDataPath, "extract-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string zip = Path.Combine(dir, "in.zip");
			// The archive is encrypted with the password given to extract, and one entry's name
			// climbs out of the target folder with '..'.
			File.WriteAllBytes(zip, Zip("secret", "a.txt", "A", "sub/b.txt", "B", "../evil.txt", "E"));
			bool finished = false;
			ExtractorICSharp extractor = new GameObject("extractor").AddComponent<ExtractorICSharp>();
			extractor.on_extract = () => finished = true;
			extractor.extract(zip, "secret", Path.Combine(dir, "out"));
			// extract runs to completion within the call, so finished is checked without waiting.
			Assert.True(finished);
			Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "out", "a.txt")));
			Assert.Equal("B", File.ReadAllText(Path.Combine(dir, "out", "sub", "b.txt")));
			// dir is the out folder's parent, where the '..' entry would land if its path were
			// followed.
			Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
			Directory.Delete(dir, true);
		}
	}
}
