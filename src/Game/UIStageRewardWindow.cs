/*
 * Reward information window: on awake it finds its close button and five labels by path, fills
 * them with localized text, and marks itself initialized. Closing only hides the window, and it
 * takes no data from the caller.
 */
using UnityEngine;

using Evrera;
using Api;

namespace Game
{
	public class UIStageRewardWindow : MonoWindow
	{
		private UILabel _txtTitle;
		private UILabel _txtDesc;
		private UILabel _txtBonus;
		private UILabel _txtCharBlock;
		private UILabel _txtCharSkill;

		private ButtonForNGUI _btnClose;

		protected override void _onAwake ()
		{
			base._onAwake ();

			initInstances ();
		}

		//--------------------------------------------
		// Function
		//--------------------------------------------

		private void initInstances ()
		{
			// An inline handler hides the window on click; this is the window's only behaviour.
			_btnClose = Finder.findChild<ButtonForNGUI> (transform, "foundation/btnClose");	// btnClose
			_btnClose.onMouseClick += delegate(MouseEvent2D evt)
			{
				hide ();
			};

            // The title sits under the frame, while the other labels are found directly under the
            // window or under bonus. Each path must exist, or the text assignments below fail.
            _txtTitle = Finder.findChild<UILabel>(transform, "foundation/frame/spWindowTitle/spBg/Label_Title");

            _txtDesc = Finder.findChild<UILabel>(transform, "txtDesc");
            _txtBonus = Finder.findChild<UILabel>(transform, "bonus/txtBonus");
            _txtCharBlock = Finder.findChild<UILabel>(transform, "bonus/charBlock/txt");
            _txtCharSkill = Finder.findChild<UILabel>(transform, "bonus/charSkill/txt");

			_txtTitle.text = Languages.instance.find ("PLAY_RESULTCOIN_TITLE");			// title
			_txtDesc.text = Languages.instance.find ("PLAY_RESULTCOIN_TIP");				// _txtDesc
			_txtBonus.text = Languages.instance.find ("PLAY_RESULTCOIN_BONUS");				// _txtBonus
			_txtCharBlock.text = Languages.instance.find ("PLAY_RESULTCOIN_BONUS_1");		// _txtCharBlock
			_txtCharSkill.text = Languages.instance.find ("PLAY_RESULTCOIN_BONUS_2");		// _txtCharSkill

			// Initialization finishes once the labels are filled.
			_initialized = true;
		}
	}
}
