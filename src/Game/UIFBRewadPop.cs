/*
 * Popup that shows a reward message and an item icon. It reads "item" (an STGoodsList array) and
 * "msg" from its window parameters. The OK and close buttons both hide it.
 */
using UnityEngine;

using Api;
using Evrera;

namespace Game
{
	public class UIFBRewadPop : MonoWindow
	{
		private UILabel _txtMsg;
		private UISprite _spImg;
		private ButtonForNGUI _btnOK;
		private ButtonForNGUI _btnClose;

		public UIFBRewadPop ()
		{
		}
		protected override void _onAwake ()
		{
			base._onAwake ();

			initInstances ();
		}

		private void initInstances ()
		{
			_txtMsg = Finder.findChild<UILabel> (transform, "txtMsg");

			_spImg = Finder.findChild<UISprite> (transform, "spRewardImg");

			_btnOK = Finder.findChild<ButtonForNGUI> (transform, "btnOk");
			_btnOK.onMouseClick = _onClick;
			_btnOK.SetText ("txt", Languages.instance.find ("BTN_OK"));
			_btnClose = Finder.findChild<ButtonForNGUI> (transform, "foundation/btnClose");
			_btnClose.onMouseClick = _onClick;
		}

		public override void init ()
		{
			base.init ();

			STGoodsList[] items = param ["item"] as STGoodsList[];
			// Each item overwrites the same sprite, so the last item's icon is the one shown. An
			// empty array leaves the sprite unchanged.
			for (int i = 0; i < items.Length; i++)
			{
				if (_spImg != null)
					_spImg.spriteName = ProductInspector.instance.ItemIcon (items [i].goodsType);
			}
			_txtMsg.text = param ["msg"] as string;

			_initialized = true;
		}
		private void _onClick (MouseEvent2D evt)
		{
			if (evt.target == _btnOK || evt.target == _btnClose)
			{
				hide ();
			}
		}

		public override void show ()
		{
			base.show ();
		}
	}
}
