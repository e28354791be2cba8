/*
 * Init shows the optional title and description from param, plays a sound, then clones a hidden
 * template slot into the grid once per reward and lays the grid out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// Reward popup: a title, a description and one slot per reward of ProductInspector's reward
	/// list (icon, name and amount). OK closes it; ProductInspector clears the list on close.
	/// </summary>
	public class PresentWindow : MonoWindow
	{
		private ButtonForNGUI	_btnOK;
		private UILabel			_txtTitle;
		private UILabel			_txtDesc;
		private UIGrid			_grid;
		private GameObject		_itemOrigin;

		public PresentWindow() : base ()
		{}

		protected override void _onAwake()
		{
			base._onAwake ();

			_btnOK			= Finder.findChild<ButtonForNGUI>(transform, "btnOK");
			_btnOK.SetText("Label", Languages.instance.find("BTN_OK"));
			_btnOK.onMouseClick = _onClickOK;

			_txtTitle		= Finder.findChild<UILabel>(transform, "foundation/txtTitle");
			_txtDesc		= Finder.findChild<UILabel>(transform, "foundation/txtDesc");

			_grid			= Finder.findChild<UIGrid>(transform, "grid");
			_itemOrigin		= Finder.findChild(_grid.transform, "item").gameObject;
			// The template stays hidden and is only copied; each copy is switched on in
			// _displayRewards.
			_itemOrigin.SetActive(false);
		}

		public override void init ()
		{
			base.init ();

			if (null != param)
			{
				if (null != param["title"])
					_txtTitle.text = param["title"].ToString();

				if (null != param["desc"])
					_txtDesc.text = param["desc"].ToString();
			}

			SoundManager.instance.play("se_0", 0f, 1, 1f, -1f);

			_displayRewards(ProductInspector.instance.rewardList);

			_initialized = true;
		}

		private void _displayRewards(List<STGoodsList> rewards)
		{
			// A null list adds no slots and skips the layout.
			if (null == rewards)
				return;

			for (int i = 0; i < rewards.Count; i++)
			{
				GameObject item = NGUITools.AddChild(_grid.gameObject, _itemOrigin);
				// Names item_0, item_1 and so on follow the order of the reward list.
				item.name = "item_" + i;
				item.SetActive(true);

				UISprite spIcon		= Finder.findChild<UISprite>(item.transform, "sprite");
				UILabel txtName		= Finder.findChild<UILabel>(item.transform, "txtName");
				UILabel txtCount	= Finder.findChild<UILabel>(item.transform, "txtCount");

				// Without an item row for the goods type, the icon keeps the template's sprite.
				MCsvItem master = ProductInspector.instance.findItemRow(rewards[i].goodsType);
				if (null != master)
				{
					spIcon.spriteName = master.imgcode;
				}
				txtName.text = Languages.instance.findItemName(rewards[i].goodsType);
				// An amount of 3 shows as x3.
				txtCount.text = "x" + rewards[i].amount.ToString();
			}

			// Run after all slots are added so the grid places them in one pass.
			_grid.Reposition();
		}

		private void _onClickOK(MouseEvent2D evt)
		{
			hide();
		}
	}
}
