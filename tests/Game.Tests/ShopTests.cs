/*
 * Drives the shop windows through their labels and buttons against the test server, then checks
 * what the windows show and what the server and Player hold after each purchase. Each test opens a
 * window through WindowsManager with the parameters its menu would pass and uses Run to wait until
 * the window's list is filled. It then taps a buy button, answers the question dialog with Confirm
 * and reads the result dialog's text. The expected amounts follow from the starting goods these
 * tests share: 3000 coins, 30 diamonds and 5 hearts, which the failing purchases leave unchanged.
 * Every test asserts Engine.errors is empty at the end of its checks.
 */
using System;
using System.Linq;
using Evrera;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Inherits SignedInTest's constructor, so every test starts with Player filled from a server
	/// reply before any window opens.
	/// </summary>
	public class ShopTests : SignedInTest
	{
		/// <summary>
		/// Opens the item shop as a dialogue and returns it once the first grid cell has a name, so
		/// callers always read a filled list; the assignment inside the lambda keeps the window
		/// last found for the return.
		/// </summary>
		static UIItemShop2018 OpenItemShop()
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.dialogue<UIItemShop2018>("ui/ui_Itemshop_2018", param, true);
			UIItemShop2018 shop = null;
			Assert.True(Run(() => (shop = Find<UIItemShop2018>()) != null && !string.IsNullOrEmpty(Text(shop, "Container_0/scrollview/grid/item_0/txtName"))));
			return shop;
		}

		[Fact]
		public void ItemShopListsTheTableProductsAndBuysWithCoins()
		{
			UIItemShop2018 shop = OpenItemShop();
			// The third cell of the grid, where the test expects the product IT1004x1, priced 500,
			// with none owned.
			string cell = "Container_0/scrollview/grid/item_2/";
			Assert.Equal("IT1004x1", Text(shop, cell + "txtName"));
			Assert.Equal("500", Text(shop, cell + "btnBuy/txtPrice"));
			Assert.Equal("0", Text(shop, cell + "spPlayerAmount/txt"));

			Tap(shop, cell + "btnBuy");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));

			Assert.Equal("BUY_SUCCESS", Text(Find<DialogueBaseWindow>(), "txtValue"));
			// The owned count in the cell goes from 0 to 1 without reopening the shop, and coins
			// fall from 3000 by the price of 500 to 2500; Player's IT9002 count is checked against
			// the same 2500, so the client's copy matches the server.
			Assert.Equal("1", Text(shop, cell + "spPlayerAmount/txt"));
			Assert.Equal(2500, server.state.amount(GameServer.State.COIN));
			Assert.Equal(2500, Player.instance.getOwnGoodsAmount("IT9002"));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Shows the 2018 shop on the tab named by state and returns it once item_0 exists and is
		/// active; the wait checks activeSelf because At also finds inactive objects.
		/// </summary>
		static UIShop2018 OpenShop(string state, string cellPath)
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			// The state value picks the tab; dailydeals, heart and diamond are the ones used
			// below.
			param["state"] = state;
			WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", param, true, false);
			UIShop2018 shop = null;
			Assert.True(Run(() => (shop = Find<UIShop2018>()) != null && At(shop, "Container_0/scrollview/grid/item_0") != null && At(shop, "Container_0/scrollview/grid/item_0").gameObject.activeSelf));
			return shop;
		}

		/// <summary>
		/// Path prefix of the list in the 2018 shop windows.
		/// </summary>
		const string Grid = "Container_0/scrollview/grid/";

		[Fact]
		public void DailyDealIsBoughtOnceADayWithCoins()
		{
			UIShop2018 shop = OpenShop("dailydeals", Grid + "item_0");
			Assert.Equal("IT0001", Text(shop, Grid + "item_0/txtName"));
			Assert.Equal("x5", Text(shop, Grid + "item_0/txtItemCnt"));
			Assert.Equal("500", Text(shop, Grid + "item_0/btnBuy/txtPrice"));

			Tap(shop, Grid + "item_0/btnBuy");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("BUY_SUCCESS", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Equal(2500, server.state.amount(GameServer.State.COIN));
			// IT0001 goes from 3 to 8, adding the deal's 5, on both the server and Player, while
			// coins drop from 3000 to 2500.
			Assert.Equal(8, server.state.amount("IT0001"));
			Assert.Equal(8, Player.instance.getOwnGoodsAmount("IT0001"));

			// Closing the success dialog and waiting for it to go keeps the next Find from reading
			// the old dialog.
			Tap(Find<DialogueBaseWindow>(), "btnOK");
			Assert.True(Run(() => Find<DialogueBaseWindow>() == null));
			Tap(shop, Grid + "item_0/btnBuy");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			// A second purchase on the same day is refused, and neither coins nor IT0001 change.
			Assert.Equal("ALREADY_PURCHASED", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Equal(2500, server.state.amount(GameServer.State.COIN));
			Assert.Equal(8, server.state.amount("IT0001"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void HeartsAreBoughtWithDiamondsAndShowTheResult()
		{
			// The heart tab's first product costs 5 diamonds.
			UIShop2018 shop = OpenShop("heart", Grid + "item_0");
			Assert.Equal("5", Text(shop, Grid + "item_0/btnBuy/txtPrice"));

			Tap(shop, Grid + "item_0/btnBuy");
			Confirm();
			UIItemPurchaseResultWindow result = null;
			Assert.True(Run(() => (result = Find<UIItemPurchaseResultWindow>()) != null));
			// Run only proves the result window appeared; the window is looked up again after the
			// frames pass, so the labels are read from the instance open at that point.
			Engine.RunFrames(30);
			result = Find<UIItemPurchaseResultWindow>();
			Assert.Equal("BUY_COMP", Text(result, "foundation/frame/spWindowTitle/spBg/Label_Title"));
			Assert.Equal("IT9001", Text(result, "item/txtPrizeName"));
			Assert.Equal("5", Text(result, "item/countLabel"));
			// Diamonds go from 30 to 25 after the price of 5, hearts go from 5 to 10, and Player's
			// IT9003 follows the server's diamonds.
			Assert.Equal(25, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(10, server.state.amount(GameServer.State.HEART));
			Assert.Equal(25, Player.instance.getOwnGoodsAmount("IT9003"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void HeartsWithoutEnoughDiamondsShowTheErrorAndCostNothing()
		{
			// 2 diamonds is below the price of 5, so the purchase has to fail.
			server.state.goods[GameServer.State.DIAMOND] = 2;
			UIShop2018 shop = OpenShop("heart", Grid + "item_0");
			Tap(shop, Grid + "item_0/btnBuy");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("LACK_OF_DIAMOND", Text(Find<DialogueBaseWindow>(), "txtValue"));
			// On failure no result window opens, and neither diamonds nor hearts move.
			Assert.Null(Find<UIItemPurchaseResultWindow>());
			Assert.Equal(2, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(5, server.state.amount(GameServer.State.HEART));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void DiamondsFromTheStoreEndUnpaid()
		{
			UIShop2018 shop = OpenShop("diamond", Grid + "item_0");
			Assert.Equal("0.99", Text(shop, Grid + "item_0/btnBuy/txtPrice"));

			Tap(shop, Grid + "item_0/btnBuy");
			Confirm();
			// With no payment made, nothing shows after 60 frames: no dialog, diamonds stay at 30
			// and the iap total stays 0.
			Engine.RunFrames(60);
			Assert.Null(Find<DialogueBaseWindow>());
			Assert.Equal(30, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(0, server.state.total("iap"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void DiamondsFromTheStoreAreVerifiedWhenATestPays()
		{
			// Setting paidForTest is what separates this test from the unpaid one; the finally
			// puts the static flag back even when an assertion throws, so later tests are not
			// affected.
			SelleDor.Unity.PPPlugController.paidForTest = true;
			try
			{
				UIShop2018 shop = OpenShop("diamond", Grid + "item_0");
				Tap(shop, Grid + "item_0/btnBuy");
				Confirm();
				Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
				Assert.Equal("BUY_SUCCESS", Text(Find<DialogueBaseWindow>(), "txtValue"));
				// The verified purchase adds 10 to the 30 diamonds and counts one iap.
				Assert.Equal(40, server.state.amount(GameServer.State.DIAMOND));
				Assert.Equal(1, server.state.total("iap"));
				Assert.Empty(Engine.errors);
			}
			finally
			{
				SelleDor.Unity.PPPlugController.paidForTest = false;
			}
		}

		[Fact]
		public void PackageIsSoldOutOnceBought()
		{
			UIShop2018 shop = OpenShop("dailydeals", Grid + "item_0");
			// tab_4 switches the same window to its package list, whose cells keep the name under
			// spBG and spell the button BtnBuy.
			Tap(shop, "Container_0/tab_4");
			Assert.True(Run(() => !string.IsNullOrEmpty(Text(shop, Grid + "item_0/spBG/txtName"))));
			Tap(shop, Grid + "item_0/BtnBuy");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("BUY_SUCCESS", Text(Find<DialogueBaseWindow>(), "txtValue"));
			// The package takes all 30 diamonds and adds 3000 coins to the 3000 held, giving 0 and
			// 6000, and its cell then reads Sold Out.
			Assert.Equal(0, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(6000, server.state.amount(GameServer.State.COIN));
			Assert.Equal("Sold Out", Text(shop, Grid + "item_0/spBG/txtSoldOut"));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Shows the character shop with no animation and returns it once the premium button shows
		/// either a price, or its coupon with the price hidden.
		/// </summary>
		static UICharacterShop OpenCharacterShop()
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.NONE;
			WindowsManager.instance.show<UICharacterShop>("charactershop/ui_characterShop2018", param, false, true);
			UICharacterShop shop = null;
			// Because && binds tighter than ||, the first clause finds the shop and needs a price
			// text, and the second reuses the shop found by the first and needs the coupon shown
			// and the price hidden; the second covers a held coupon, as in the premium test.
			Assert.True(Run(() => (shop = Find<UICharacterShop>()) != null && !string.IsNullOrEmpty(Text(shop, "btnPreminumGacha/Price/txtPrice")) || shop != null && At(shop, "btnPreminumGacha/Coupon").gameObject.activeSelf && !At(shop, "btnPreminumGacha/Price").gameObject.activeSelf));
			return shop;
		}

		[Fact]
		public void NormalSummonPaysCoinsAndShowsTheNewCharacter()
		{
			UICharacterShop shop = OpenCharacterShop();
			// A normal summon costs 1000 coins and a premium summon 30 diamonds.
			Assert.Equal("1000", Text(shop, "btnNormalGacha/Price/txtPrice"));
			Assert.Equal("30", Text(shop, "btnPreminumGacha/Price/txtPrice"));

			Tap(shop, "btnNormalGacha");
			Confirm();
			UICharacterSpinResult result = null;
			Assert.True(Run(() => (result = Find<UICharacterSpinResult>()) != null));
			// The result window is looked up again after 60 frames, so its labels are read from
			// the instance open at that point.
			Engine.RunFrames(60);
			result = Find<UICharacterSpinResult>();

			// A character of the normal summon's group of the draw table, whose rates the odds window lists.
			string got = Text(result, "ResultCamera/itemOrigin/txt");
			Assert.Contains(got, DrawChanceList.instance.findGroup("nomal_draw").Select(r => r.code));
			// The label names a character such as CHARACTER_3; dropping the prefix gives 3, and
			// the count label must read x followed by element 1 of the server's entry for 3.
			Assert.Equal("x" + server.state.characters[int.Parse(got.Substring("CHARACTER_".Length))][1], Text(result, "ResultCamera/itemOrigin/cnt"));
			// 3000 coins less the 1000 price gives 2000, matched by Player's IT9002.
			Assert.Equal(2000, server.state.amount(GameServer.State.COIN));
			Assert.Equal(2000, Player.instance.getOwnGoodsAmount("IT9002"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void PremiumSummonTakesTheCouponBeforeDiamonds()
		{
			// Holding one coupon makes the premium button show the coupon instead of the price.
			server.state.goods[GameServer.State.SUMMON_COUPON] = 1;
			UICharacterShop shop = OpenCharacterShop();
			Assert.Equal("1", Text(shop, "btnPreminumGacha/Coupon/txtPriceCoupon"));

			Tap(shop, "btnPreminumGacha");
			Confirm();
			Assert.True(Run(() => Find<UICharacterSpinResult>() != null));
			// The coupon is spent while the 30 diamonds are not, the character count reaches 2,
			// and with the coupon gone the price shows again.
			Assert.Equal(0, server.state.amount(GameServer.State.SUMMON_COUPON));
			Assert.Equal(30, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(2, server.state.characters.Count);
			Assert.True(At(shop, "btnPreminumGacha/Price").gameObject.activeSelf);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void SpecialShopPackageWithoutEnoughCoinsShowsTheErrorAndStaysOnSale()
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.POP;
			WindowsManager.instance.show<SpecialShop>("storyworld/ui_specialShop", param, false, true);
			SpecialShop shop = null;
			Assert.True(Run(() => (shop = Find<SpecialShop>()) != null && !string.IsNullOrEmpty(Text(shop, "scrollview/grid/item_1/spBG/txtName"))));
			Assert.Equal("SP0002", Text(shop, "scrollview/grid/item_1/spBG/txtName"));
			// SP0002 costs 5000, more than the 3000 coins held.
			Assert.Equal("5000", Text(shop, "scrollview/grid/item_1/BtnBuy/Lebel_ItemNum"));

			Tap(shop, "scrollview/grid/item_1/BtnBuy");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("LACK_OF_COIN", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Equal(3000, server.state.amount(GameServer.State.COIN));
			Assert.Equal(0, server.state.amount("IT1004"));
			// A failed package purchase adds no IT1004 and no package:SP0002 reward record, and
			// the sold-out label stays hidden.
			Assert.DoesNotContain("package:SP0002", server.state.rewarded);
			Assert.False(At(shop, "scrollview/grid/item_1/BtnBuy/Lebel_SoldOut").gameObject.activeSelf);

			// The shop's sales bring the store's limited sale, which the special store shop offers in won.
			WindowsManager.instance.show<UISpecialOnlyIAPShop>("ui/ui_specialOnlyIAPShop", new WindowParam(), true, true);
			Assert.Equal("11,000", Text(Find<UISpecialOnlyIAPShop>(), "Container_1/btnBuy/txtPrice"));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Shows the luxury shop and returns it once its first cell has a name.
		/// </summary>
		static UILuxuryShop OpenLuxuryShop()
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.POP;
			WindowsManager.instance.show<UILuxuryShop>("ui/ui_luxuryshop", param, true, true);
			UILuxuryShop shop = null;
			Assert.True(Run(() => (shop = Find<UILuxuryShop>()) != null && !string.IsNullOrEmpty(Text(shop, "scrollview/grid/item_0/txtName"))));
			return shop;
		}

		[Fact]
		public void LuxuryRingIsBoughtWithDiamondsAndCounted()
		{
			UILuxuryShop shop = OpenLuxuryShop();
			Assert.Equal("Silver Ring", Text(shop, "scrollview/grid/item_0/txtName"));
			Assert.Equal("30 days", Text(shop, "scrollview/grid/item_0/txtDay"));
			Assert.Equal("50", Text(shop, "scrollview/grid/item_0/btnBuy/txtPrice"));
			// amountBg, which holds the owned count, stays hidden while no ring is owned.
			Assert.False(At(shop, "scrollview/grid/item_0/btnBuy/amountBg").gameObject.activeSelf);

			// 60 diamonds pay for one 50-diamond ring and leave 10, which cannot pay for a second.
			server.state.goods[GameServer.State.DIAMOND] = 60;
			Tap(shop, "scrollview/grid/item_0/btnBuy");
			UILuxuryShopBuy buy = null;
			bool opened = Run(() => (buy = Find<UILuxuryShopBuy>()) != null);
			Assert.True(opened);
			Assert.Equal("Silver Ring", Text(buy, "Container_0/itemDesc/txtName"));
			// There is no Confirm here, because the buy window's own button starts the purchase.
			Tap(buy, "Container_0/buy/btnBuy");
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("BUY_SUCCESS", Text(Find<DialogueBaseWindow>(), "txtValue"));
			// After OK on the success dialog the test waits for the buy window to close before
			// checking the shop.
			Tap(Find<DialogueBaseWindow>(), "btnOK");
			Assert.True(Run(() => Find<UILuxuryShopBuy>() == null));

			Assert.Equal(10, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(1, server.state.amount("RING_1"));
			// Owning one ring shows amountBg with 1 on the shop's cell.
			Assert.True(At(shop, "scrollview/grid/item_0/btnBuy/amountBg").gameObject.activeSelf);
			Assert.Equal("1", Text(shop, "scrollview/grid/item_0/btnBuy/amountBg/txtAmount"));

			Tap(shop, "scrollview/grid/item_0/btnBuy");
			Assert.True(Run(() => (buy = Find<UILuxuryShopBuy>()) != null));
			Tap(buy, "Container_0/buy/btnBuy");
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			// The second purchase fails with 10 diamonds, and the ring count stays 1.
			Assert.Equal("LACK_OF_DIAMOND", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Equal(1, server.state.amount("RING_1"));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Builds POP-animated window parameters naming three product codes under ITEM1, ITEM2 and
		/// ITEM3.
		/// </summary>
		static WindowParam Products(string item1, string item2, string item3)
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.POP;
			param["ITEM1"] = item1;
			param["ITEM2"] = item2;
			param["ITEM3"] = item3;
			return param;
		}

		[Fact]
		public void BuyItemWindowBuysTheTappedProduct()
		{
			WindowsManager.instance.show<BuyItemWindow>("ui/ui_buyItemWindow", Products("PD0001", "PD0002", "PD0003"), true, true);
			BuyItemWindow window = null;
			Assert.True(Run(() => (window = Find<BuyItemWindow>()) != null));
			Assert.Equal("Hint", Text(window, "Container_0/WindowBase/ContainerTitle/TxtTitle"));
			Assert.Equal("STAGE_LABEL_READY_ITEMPOP_HINTTEXT", Text(window, "Container_0/ContainerPreView/labelItemInfo"));
			// Btn2 shows 300; buying through it takes coins from 3000 to 2700 and brings IT0002 to
			// 6, while IT0001 stays at 3.
			Assert.Equal("300", Text(window, "Container_0/ContainerButton/Btn2/txtPrice"));

			Tap(window, "Container_0/ContainerButton/Btn2");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("BUY_SUCCESS", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Equal(2700, server.state.amount(GameServer.State.COIN));
			Assert.Equal(6, server.state.amount("IT0002"));
			Assert.Equal(3, server.state.amount("IT0001"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void EquipItemWindowWithoutEnoughCoinsShowsTheErrorAndBuysNothing()
		{
			// 499 coins is one short of the 500 shown on Btn1.
			server.state.goods[GameServer.State.COIN] = 499;
			WindowsManager.instance.show<EquipItemWindow>("ui/ui_equipItemWindow", Products("PD1004", "PD1002", "PD1003"), true, true);
			EquipItemWindow window = null;
			Assert.True(Run(() => (window = Find<EquipItemWindow>()) != null));
			Assert.Equal("STAGE_LABEL_READY_ITEMADDTIME", Text(window, "Container_0/WindowBase/ContainerTitle/TxtTitle"));
			Assert.Equal("500", Text(window, "Container_0/ContainerButton/Btn1/txtPrice"));

			Tap(window, "Container_0/ContainerButton/Btn1");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("LACK_OF_COIN", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Equal(499, server.state.amount(GameServer.State.COIN));
			// Nothing is bought: coins stay at 499 and no IT1004 appears.
			Assert.Equal(0, server.state.amount("IT1004"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ChanceButtonOfTheCharacterShopListsTheNormalSummonOdds()
		{
			UICharacterShop shop = OpenCharacterShop();
			Tap(shop, "btnChance");
			UIDrawChance2018 chance = null;
			// Waiting for txtRate1 to be non-null makes sure the first row exists before the rates
			// are read.
			Assert.True(Run(() => (chance = Find<UIDrawChance2018>()) != null && Text(chance, "Container_0/scrollview/grid/item_0/txtRate1") != null));
			Assert.Equal("CHARACTER_1", Text(chance, "Container_0/scrollview/grid/item_0/grid/lavelLevel"));
			Assert.Equal("50%", Text(chance, "Container_0/scrollview/grid/item_0/txtRate1"));
			Assert.Equal("CHARACTER_3", Text(chance, "Container_0/scrollview/grid/item_2/grid/lavelLevel"));
			Assert.Equal("20%", Text(chance, "Container_0/scrollview/grid/item_2/txtRate1"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ChanceWindowsItemTabListsTheServersItemSpinOdds()
		{
			UICharacterShop shop = OpenCharacterShop();
			Tap(shop, "btnChance");
			UIDrawChance2018 chance = null;
			Assert.True(Run(() => (chance = Find<UIDrawChance2018>()) != null));
			// tab_2 switches the odds list to item spins, whose rows use txtRate instead of
			// txtRate1, so the wait checks that label.
			Tap(chance, "Container_0/grid_tab/tab_2");
			Assert.True(Run(() => Text(chance, "Container_0/scrollview/grid/item_0/txtRate") != null));
			Assert.Equal("IT9002 x300", Text(chance, "Container_0/scrollview/grid/item_0/txtName"));
			Assert.Equal("30%", Text(chance, "Container_0/scrollview/grid/item_0/txtRate"));
			Assert.Equal("10%", Text(chance, "Container_0/scrollview/grid/item_1/txtRate"));
			Assert.Empty(Engine.errors);
		}
	}
}
