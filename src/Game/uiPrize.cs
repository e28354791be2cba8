/*
 * Shows a reward popup for an STPrize from the param. A prize with a goods type shows an item icon
 * with its amount; otherwise a prize that names a character shows that character's texture.
 * Optional body and title strings come from the param. A title emblem is chosen by emblemType and
 * defaults to the medal sprite. A sound effect plays, and OK closes the window. ItemReward is a
 * small component on the item widget that turns a code into a sprite and an amount into its label.
 */
using Evrera;
using Evrera.Net;
using Api;
using UnityEngine;
namespace Game {
	public class UIPrize : MonoWindow {
		public enum EmblemType
		{
			None,
			Medal,
		}

		// set in code
		STPrize _prize;

		ButtonForNGUI _btnOK;
		UITexture _character;
		ItemReward _item;
		UILabel _txtBody;
		UILabel _txtTitle;
		UILabel _txtPrizeName;
        UISprite _spTitleEmblem;

		/// <summary>
		/// Used when the param has no emblemType key.
		/// </summary>
		static readonly EmblemType DefaultEmblemType = EmblemType.Medal;
		
		class ItemReward : MonoBehaviour {

			UISprite _sprite;
			UILabel _txt;

			public void Awake() {
				_sprite = Finder.findChild<UISprite>(transform, "sprite");
				_txt = Finder.findChild<UILabel>(transform, "txt");
			}

			public string itemCode {
				set {
					// null clears the sprite; a code with no item row leaves the previous sprite
					// in place.
					if (value == null) {
						_sprite.spriteName = null;
					}
					else {
						MCsvItem item = ProductInspector.instance.findItemRow(value);
						if (item != null) {
							_sprite.spriteName = item.imgcode;
						}
					}
				}
			}
			public int amount {
				set {
					// 0 clears the label; 3 shows "x 3".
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
			_btnOK.SetText("Label", Languages.instance.find("BTN_OK"));

			_item = Finder.findChild<ItemReward>(transform, "item");
            _character = Finder.findChild<UITexture>(transform, "character");
			_txtBody = Finder.findChild<UILabel>(transform, "txtBody");
			_txtTitle = Finder.findChild<UILabel>(transform, "txtTitle");
			_txtPrizeName = Finder.findChild<UILabel>(transform, "txtPrizeName");
            _spTitleEmblem = Finder.findChild<UISprite>(transform, "etc/spTitleEmblem");

	
			_btnOK.onMouseClick = _onClickBtn;

			// Clears the prefab's placeholder content so nothing stale shows if init fills only
			// part of it.
			_character.mainTexture = null;
			_txtBody.text = string.Empty;
			_txtTitle.text = string.Empty;
			_txtPrizeName.text = string.Empty;
			_item.itemCode = null;
			_item.amount = 0;

		}

		public override void init() {
			// parameter
			base.init();

			// init expects a param. The prize may be absent, in which case neither the item nor
			// the character is filled.
			_prize = param["prize"] as STPrize;

			if (_prize != null)
			{
				// A non-empty goods type wins even if a character is also set. An empty goods type
				// together with a NONE character shows no reward.
				if (_prize.goodsType != "" && _prize.goodsType != null)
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

            _initSpEmblem();

			// SE PLAY
			SoundManager.instance.play("se_0", 0.0f, 1, 1.0f, -1);

			// initialized = true when initialize done.
			_initialized = true;
		}

        private void _initSpEmblem()
        {
            if (param["emblemType"] != null)
            {
                // This is an unboxing cast, so the param value must be stored as an EmblemType; a
                // boxed int would throw here.
                var type = (EmblemType)param["emblemType"];
                // None hides the emblem and also gets an empty sprite name.
                _spTitleEmblem.gameObject.SetActive(type != EmblemType.None);
                _spTitleEmblem.spriteName = _getTitleEmblemSpriteName(type);
            }
            else
            {
                _spTitleEmblem.gameObject.SetActive(true);
                _spTitleEmblem.spriteName = _getTitleEmblemSpriteName(DefaultEmblemType);
            }
        }

        string _getTitleEmblemSpriteName(EmblemType type)
        {
			switch (type)
			{
				case EmblemType.None:
					return string.Empty;
				case EmblemType.Medal:
					return "ic_reward_present";
				default:
					return string.Empty;
			}
        }

		private void _onClickBtn(MouseEvent2D evt) {

			hide();
		}

		private void _displayCharacterReward() {
			// Hides the item widget so that only the character texture shows.
			_item.gameObject.SetActive(false);
			
			_character.mainTexture = CharacterInspector.instance.getTexture(_prize.character);

			MCharacter character = CharacterInspector.instance.findCharacter(_prize.character);
			if (character != null) {
				// The localised name is looked up by the enum's string, and only when
				// CharacterInspector finds the character.
				_txtPrizeName.text = Languages.instance.findCharacterName(_prize.character.ToString());
			}
		}

		private void _displayItemReward() {
			_item.itemCode = _prize.goodsType;
			_item.amount = _prize.amount;
			// Clears the character texture so it does not show beside the item.
			_character.mainTexture = null;

			var item = ProductInspector.instance.findItemRow(_prize.goodsType);
			if (item != null)
			{
				_txtPrizeName.text = Languages.instance.findItemName(_prize.goodsType);
			}
		}
	}
}
