/*
 * Quest-reward variant of the prize popup, where the character reward is a live avatar GameObject
 * playing an idle loop rather than a texture. The goods type decides the branch: anything other
 * than CH1001 is shown as an item, and only CH1001 with a character set shows the avatar. A
 * RewardReplaced marker is toggled by questRewardReplaced. Body, title, sound and OK work as in
 * UIPrize.
 */
using Evrera;
using Evrera.Net;
using Api;
using UnityEngine;
using Character;
namespace Game {
	public class UIPrizeQuest : MonoWindow {

		// set in code
		STPrize _prize;

		ButtonForNGUI _btnOK;
		GameObject _character;
		ItemReward _item;
		UILabel _txtBody;
		UILabel _txtTitle;
		UILabel _txtPrizeName;
		GameObject _objRewardReplaced;

		class ItemReward : MonoBehaviour {

			UISprite _sprite;
			UILabel _txt;

			public void Awake() {
				_sprite = Finder.findChild<UISprite>(transform, "sprite");
				_txt = Finder.findChild<UILabel>(transform, "txt");
			}

			public string itemCode {
				set {
					if (value == null) {
						_sprite.spriteName = null;
					}
					else {
						MCsvItem item = ProductInspector.instance.findItemRow(value);
						if (item != null) {
							_sprite.spriteName = item.imgcode;
							// Unlike the UIPrize version, the sprite is resized to its native size
							// after each change.
							_sprite.MakePixelPerfect();
						}
					}
				}
			}
			public int amount {
				set {
					if (value == 0) {
						_txt.text = string.Empty;
					}
					else {
						_txt.text = "x " + value;
					}
				}
			}
		}

		//----------------------------protected-------------------------/
		protected override void _onAwake() {
			base._onAwake();

			// widget
			_btnOK = Finder.findChild<ButtonForNGUI>(transform, "btnOK");
			_btnOK.SetText("txt", Languages.instance.find("BTN_OK"));

			_item = Finder.findChild<ItemReward>(transform, "item");
			_character = Finder.findChild(transform, "character").gameObject;
			_txtBody = Finder.findChild<UILabel>(transform, "txtBody");
			_txtTitle = Finder.findChild<UILabel>(transform, "txtTitle");
			_txtPrizeName = Finder.findChild<UILabel>(transform, "txtPrizeName");
			_objRewardReplaced = Finder.findChild(transform, "RewardReplaced").gameObject;

			_btnOK.onMouseClick = _onClickBtn;

			_txtBody.text = string.Empty;
			_txtTitle.text = string.Empty;
			_txtPrizeName.text = string.Empty;
			_item.itemCode = null;
			_item.amount = 0;

		}
		
		public override void init() {
			// parameter
			base.init();

			_prize = param["prize"] as STPrize;

			if (_prize != null)
			{
				// ゲーム開始時の報酬はリング報酬なのでかぶらないはず
				if (_prize.goodsType != "CH1001")
				{
					_displayItemReward();
				}
				else if (_prize.character != EnumCharacter.NONE)
				{
					_displayCharacterReward();
				}
			}

			if (param["body"] != null) {
				_txtBody.text = param["body"].ToString();
			}
			if (param["title"] != null) {
				_txtTitle.text = param["title"].ToString();
			}


			if (param["questRewardReplaced"] != null) {
				// If the key is absent, the marker keeps whatever active state the prefab has.
				_objRewardReplaced.SetActive(System.Convert.ToBoolean(param["questRewardReplaced"]));
			}

			// SE PLAY
			SoundManager.instance.play("se_0", 0.0f, 1, 1.0f, -1);

			// initialized = true when initialize done.
			_initialized = true;
		}
		

		private void _onClickBtn(MouseEvent2D evt) {

			hide();
		}

		private void _displayCharacterReward() {
			_item.gameObject.SetActive(false);
			_character.SetActive(true);
			// change swaps the avatar to the character named by the enum's string, and play then
			// loops idle at speed 1.
			Character.AvatarSystem.instance.change(_character, _prize.character.ToString(), false);
			Character.AvatarSystem.instance.play(_character, "idle", true, 1.0f);
			// The avatar's mesh is drawn one sorting order above this window's panel so the panel
			// does not cover it.
			_character.GetComponent<UnityEngine.MeshRenderer>().sortingOrder = base.transform.gameObject.GetComponent<UIPanel>().sortingOrder + 1;

			MCharacter character = CharacterInspector.instance.findCharacter(_prize.character);
			if (character != null) {
				// Here the name comes straight from the character row, not from the localised name
				// table.
				_txtPrizeName.text = character.name;
			}
		}

		private void _displayItemReward() {
			_item.itemCode = _prize.goodsType;
			_item.amount = _prize.amount;
			// Hides the avatar so that only the item shows.
			_character.SetActive(false);

			var item = ProductInspector.instance.findItemRow(_prize.goodsType);
			if (item != null) {
				_txtPrizeName.text = item.name;
			}
		}


	}
}
