/*
 * Reward notice window. On awake it finds its widgets, wires the OK button to hide the window and
 * clears every field. init reads the optional "reward", "body" and "title" parameters and fills
 * only those that are present, then plays a sound effect.
 */
using UnityEngine;
using Api;
using Evrera;

namespace Game
{
	public class UIReward : MonoWindow
	{
		private STGoodsList _reward = null;
	
		private ButtonForNGUI _btnOK;

		private ItemReward _item;

		private UILabel _txtBody;

		private UILabel _txtTitle;

		private UILabel _txtPrizeName;

		public UIReward ()
		{
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			_btnOK = Finder.findChild<ButtonForNGUI> (transform, "btnOK");
			_btnOK.SetText("Label", Languages.instance.find("BTN_OK"));
			_item = Finder.findChild<ItemReward> (transform, "item");
			_txtBody = Finder.findChild<UILabel> (transform, "txtBody");
			_txtTitle = Finder.findChild<UILabel> (transform, "txtTitle");
			_txtPrizeName = Finder.findChild<UILabel> (transform, "txtPrizeName");
		
			_btnOK.onMouseClick = _onClickBtn;

			// All fields are cleared so any parameter left out of init stays blank instead of
			// showing template text.
			_txtBody.text = string.Empty;
			_txtTitle.text = string.Empty;
			_txtPrizeName.text = string.Empty;
			_item.itemCode = null;
			_item.amount = 0;
		}

		public override void init ()
		{
			base.init ();

			_reward = param ["reward"] as STGoodsList;

			// The item is shown only when the reward exists and has a non-empty goods type.
			if (_reward != null && string.IsNullOrEmpty (_reward.goodsType) == false)
			{
				_displayItemReward ();
			}

			if (param ["body"] != null)
			{
				_txtBody.text = param ["body"].ToString ();
			}

			if (param ["title"] != null)
			{
				_txtTitle.text = param ["title"].ToString ();
			}
			SoundManager.instance.play ("se_0", 0f, 1, 1f, -1f);

			_initialized = true;
		}
		private void _onClickBtn (MouseEvent2D evt)
		{
			hide ();
		}

		/**
		* 보상 아이템
		*/
		private void _displayItemReward () {


			_item.itemCode = _reward.goodsType;
			_item.amount = _reward.amount;
			_txtPrizeName.text = Languages.instance.findItemName (_reward.goodsType);
		}

		/// <summary>
		/// Shows one item icon and amount. The sprite name comes from the item table's image code.
		/// </summary>
		private class ItemReward : MonoBehaviour
		{
			private UISprite _sprite;
			private UILabel _txt;

			public void Awake ()
			{
				_sprite = Finder.findChild<UISprite> (transform, "sprite");
				_txt = Finder.findChild<UILabel> (transform, "txt");
			}

			public string itemCode
			{
				set
				{
					// Null clears the sprite. A code missing from the item table leaves the
					// previous sprite in place.
					if (value == null)
					{
						_sprite.spriteName = null;
						return;
					}

					MCsvItem item = ProductInspector.instance.findItemRow (value);
					if (item != null)
					{
						_sprite.spriteName = item.imgcode;
					}
				}
			}

			public int amount
			{
				set
				{
					// Zero clears the text; any other value shows, for example, "x 3".
					if (value == 0)
					{
						_txt.text = string.Empty;
					}
					else
					{
						_txt.text = "x " + value;
					}
				}
			}
		}

	}
}
