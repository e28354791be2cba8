using System;
using System.Linq;
using Api;
using Evrera;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CharacterTests : SignedInTest
	{
		/// <summary>
		/// Opens the shop with no window animation and waits, up to Run's default 600 frames, until
		/// the shop exists and its name label is filled, so callers read a populated shop.
		/// </summary>
		static UICharacterShop OpenCharacterShop()
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.NONE;
			WindowsManager.instance.show<UICharacterShop>("charactershop/ui_characterShop2018", param, false, true);
			UICharacterShop shop = null;
			Assert.True(Run(() => (shop = Find<UICharacterShop>()) != null && !string.IsNullOrEmpty(Text(shop, "mainCharacter/txtName"))));
			return shop;
		}

		[Fact]
		public void LevelUpPaysCoinsAndPiecesAndShowsTheGradeUp()
		{
			// The entry reads as level, then pieces: level 1 holding 2 of the 2 pieces that level
			// needs, which the gauge shows as "2/2".
			server.state.characters[1] = new[] { 1, 2 };
			UICharacterShop shop = OpenCharacterShop();
			Assert.Equal("1", Text(shop, "mainCharacter/level/txt"));
			Assert.Equal("2/2", Text(shop, "mainCharacter/amount/gauge/txt"));
			Assert.True(At(shop, "btnLevelUp").gameObject.activeSelf);
			Assert.Equal("1,000", Text(shop, "btnLevelUp/txtprice"));

			Tap(shop, "btnLevelUp");
			Confirm();
			Assert.True(Run(() => Find<UIGradeUp>() != null));
			Engine.RunFrames(10);
			Assert.Equal(Languages.instance.findCharacterName("CHARACTER_1"), Text(Find<UIGradeUp>(), "Title/TxtName"));
			Assert.Equal("LV.2", Text(Find<UIGradeUp>(), "Title/TxtValue"));

			// Coins fall by the 1,000 price shown on the button to 2000, and the entry becomes
			// level 2 with 0 pieces, whose next level needs 3.
			Assert.Equal(2000, server.state.amount(GameServer.State.COIN));
			Assert.Equal(new[] { 2, 0 }, server.state.characters[1]);
			Assert.Equal(2000, Player.instance.getOwnGoodsAmount("IT9002"));
			Assert.Equal("2", Text(shop, "mainCharacter/level/txt"));
			Assert.Equal("0/3", Text(shop, "mainCharacter/amount/gauge/txt"));
			Assert.False(At(shop, "btnLevelUp").gameObject.activeSelf);

			// OK shows once the lamp animation's end event has come, and takes the player back to the shop.
			Assert.False(At(Find<UIGradeUp>(), "Title").gameObject.activeSelf);
			// The OK button waits for the animation's end event, so this waits up to 120 frames
			// rather than a fixed count.
			Assert.True(Run(() => At(Find<UIGradeUp>(), "Title/BtnOK").gameObject.activeInHierarchy, 120));
			Tap(Find<UIGradeUp>(), "Title/BtnOK");
			// The grade-up must close and leave the shop as the current window, not only
			// disappear.
			Assert.True(Run(() => Find<UIGradeUp>() == null && WindowsManager.instance.current() == shop, 60));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void GachaResultOfAnOwnedCharacterThatLevelsUpShowsTheLevelUpAndTheNewLevel()
		{
			WindowParam param = new WindowParam();
			param["target"] = "shop";
			param["oldChar"] = new STUserCharacter { character = EnumCharacter.CHARACTER_1, level = 1 };
			param["newChar"] = new STUserCharacter { character = EnumCharacter.CHARACTER_1, level = 2 };
			WindowsManager.instance.show<UIGachaResult>("charactershop/ui_gachaResult", param, true, true);
			UIGachaResult result = null;
			// The name label turns non-empty only once the window has read its parameters, so the
			// checks below see the filled result.
			Assert.True(Run(() => (result = Find<UIGachaResult>()) != null && Text(result, "Gacha/TxtName") != ""));
			Assert.Equal("txt_levelup", At(result, "Gacha/Title/Sprite").GetComponent<UISprite>().spriteName);
			// The exact text, including its two spaces, is compared.
			Assert.Equal("LV.  2", Text(result, "Gacha/TxtValue"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void LevelUpIsRefusedWithoutEnoughPiecesOrCoins()
		{
			server.state.characters[1] = new[] { 1, 2 };
			server.state.addCharacter(3, 1);
			// Character 1 has pieces enough, but 500 coins is below its 1,000 price, so only the
			// server's coin check can refuse it.
			server.state.goods[GameServer.State.COIN] = 500;
			UICharacterShop shop = OpenCharacterShop();
			// Tapping a cell selects that character in the main panel; the two frames let the
			// panel refresh. Character 3 holds 1 of 2 pieces, so its level-up button stays hidden.
			UICamera.Tap(Cell(shop, EnumCharacter.CHARACTER_3).gameObject);
			Engine.RunFrames(2);
			Assert.Equal("1/2", Text(shop, "mainCharacter/amount/gauge/txt"));
			Assert.False(At(shop, "btnLevelUp").gameObject.activeSelf);

			UICamera.Tap(Cell(shop, EnumCharacter.CHARACTER_1).gameObject);
			Engine.RunFrames(2);
			Tap(shop, "btnLevelUp");
			Confirm();
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));

			Assert.Equal("LACK_OF_COIN", Text(Find<DialogueBaseWindow>(), "txtValue"));
			Assert.Null(Find<UIGradeUp>());
			// The refusal leaves the server's level, pieces and coins untouched, and no grade-up
			// opens.
			Assert.Equal(new[] { 1, 2 }, server.state.characters[1]);
			Assert.Equal(500, server.state.amount(GameServer.State.COIN));
			Assert.Equal("1", Text(shop, "mainCharacter/level/txt"));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The grid names its cells by the character's index in allCharacters, so the name comes
		/// from that index. The assertion message names the character when the cell is missing or
		/// hidden.
		/// </summary>
		static Transform Cell(UICharacterShop shop, EnumCharacter character)
		{
			int i = Array.IndexOf(CharacterInspector.instance.allCharacters, character);
			Transform cell = At(shop, "scrollview/grid/item_" + i);
			Assert.True(cell != null && cell.gameObject.activeSelf, character.ToString());
			return cell;
		}

		[Fact]
		public void ClosingTheShopEquipsTheOwnedCharacterLastPicked()
		{
			server.state.addCharacter(3, 1);
			UICharacterShop shop = OpenCharacterShop();
			Assert.Equal("1", Text(Cell(shop, EnumCharacter.CHARACTER_3), "txtLevel"));

			UICamera.Tap(Cell(shop, EnumCharacter.CHARACTER_3).gameObject);
			Engine.RunFrames(2);
			Assert.Equal(Languages.instance.findCharacterName("CHARACTER_3"), Text(shop, "mainCharacter/txtName"));
			// Character 5 is not owned here, which its empty level label shows. Closing must still
			// equip character 3, the owned one picked last.
			UICamera.Tap(Cell(shop, EnumCharacter.CHARACTER_5).gameObject);
			Engine.RunFrames(2);
			Assert.Equal("", Text(shop, "mainCharacter/level/txt"));

			Tap(shop, "btnClose");
			Assert.True(Run(() => Find<UICharacterShop>() == null));
			Assert.Equal(3, server.state.activeCharacter);
			Assert.Equal(EnumCharacter.CHARACTER_3, Player.instance.m.activeCharacter);
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Waits until the first row of the collection exists and is active, so rows can be read at
		/// once.
		/// </summary>
		static Character.CharacterShopCollection OpenCollection(UICharacterShop shop)
		{
			Tap(shop, "btnCollection");
			Character.CharacterShopCollection window = null;
			Assert.True(Run(() => (window = Find<Character.CharacterShopCollection>()) != null && At(window, "scrollview/grid/item_0") != null && At(window, "scrollview/grid/item_0").gameObject.activeSelf));
			return window;
		}

		[Fact]
		public void CollectionRewardIsClaimedOnceWhenAllItsCharactersAreOwned()
		{
			server.state.addCharacter(2, 1);
			server.state.addCharacter(3, 1);
			UICharacterShop shop = OpenCharacterShop();
			Character.CharacterShopCollection collection = OpenCollection(shop);
			string row = "scrollview/grid/item_0/", other = "scrollview/grid/item_1/";
			Assert.Equal("COLLECTION_1", Text(collection, row + "Label"));
			Assert.Equal("15", Text(collection, row + "Item_Item/txtAmount"));
			Assert.True(At(collection, row + "btnReward").GetComponent<ButtonForNGUI>().enable);
			// Only the first collection's characters are all owned, so only its reward button is
			// enabled.
			Assert.False(At(collection, other + "btnReward").GetComponent<ButtonForNGUI>().enable);

			// The disabled row is tapped first to show that it pays nothing; the extra frames
			// after the wait show that the 45 does not grow, so the reward is paid once.
			Tap(collection, other + "btnReward");
			Tap(collection, row + "btnReward");
			Assert.True(Run(() => server.state.amount(GameServer.State.DIAMOND) == 45));
			Engine.RunFrames(2);
			Assert.Equal(45, server.state.amount(GameServer.State.DIAMOND));
			Assert.Equal(45, Player.instance.getOwnGoodsAmount("IT9003"));
			Assert.Equal("RW_COMP", Text(collection, row + "btnReward/Label"));
			Assert.True(At(collection, row + "Item_Item/complete").gameObject.activeSelf);

			Tap(collection, "BG/btnClose");
			Assert.True(Run(() => Find<Character.CharacterShopCollection>() == null));
			Engine.RunFrames(30);
			// Reopening rebuilds the rows, so the claimed state must come from saved data: still
			// marked complete, button disabled, no second payment.
			collection = OpenCollection(shop);
			Assert.Equal("RW_COMP", Text(collection, row + "btnReward/Label"));
			Assert.False(At(collection, row + "btnReward").GetComponent<ButtonForNGUI>().enable);
			Assert.Equal(45, server.state.amount(GameServer.State.DIAMOND));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ProducedCoinsAreTakenFromTheCharactersBubbleOnceADay()
		{
			server.state.addCharacter(6, 1);
			UICharacterShop shop = OpenCharacterShop();
			Transform cell = Cell(shop, EnumCharacter.CHARACTER_6);
			// Character 1 produces nothing here; passing "gauge" makes a failure show that its
			// gauge was active.
			Assert.Null(At(Cell(shop, EnumCharacter.CHARACTER_1), "characterGauge").gameObject.activeSelf ? "gauge" : null);
			Assert.True(Run(() => At(cell, "characterGauge/touchBubble").gameObject.activeInHierarchy));

			Tap(cell, "characterGauge/touchBubble");
			Assert.True(Run(() => Find<DialogueBaseWindow>() != null));
			Assert.Equal("CHARACTER_GET_PRODUCE IT9002 100", Text(Find<DialogueBaseWindow>(), "txtValue"));
			// The message's 100 coins reach both the server, now 3100, and Player's IT9002 count.
			Assert.Equal(3100, server.state.amount(GameServer.State.COIN));
			Assert.Equal(3100, Player.instance.getOwnGoodsAmount("IT9002"));
			Engine.RunFrames(60);
			// After the claim the bubble hides, so it cannot be taken again.
			Assert.False(At(cell, "characterGauge/touchBubble").gameObject.activeSelf);
			Assert.Empty(Engine.errors);
		}
	}
}
