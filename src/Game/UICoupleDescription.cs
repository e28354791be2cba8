/*
 * Help window for the couple feature. On awake it wires the close button to hide the window and
 * sets the localized title; init only marks the window initialized.
 */
using UnityEngine;
using Evrera;

namespace Game
{
	public class UICoupleDescription : MonoWindow
	{
		private ButtonForNGUI _btnClose;

		public UICoupleDescription()
		{
		}

		protected override void _onAwake()
		{
			base._onAwake();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_1/btnClose");
			_btnClose.onMouseClick = _onCloseBtn;

			UILabel szTitle = Finder.findChild<UILabel>(transform, "Container_1/Sprite_TitleBG/Label_Title");
			szTitle.text = Languages.instance.find("COUPLE_DESCRIPTION_TITLE");
		}

		private void _onCloseBtn(MouseEvent2D evt)
		{
			hide();
		}

		public override void init()
		{
			base.init();

			_initialized = true;
		}
	}
}
