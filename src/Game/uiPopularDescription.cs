/*
 * Static help window that sets its title from localised text and closes on its button.
 */
using Evrera;

namespace Game {
	public class UIPopularDescription : MonoWindow {

		// widgets
		ButtonForNGUI _btnClose;

		protected override void _onAwake() {
			base._onAwake();
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_1/btnClose");
			_btnClose.onMouseClick = _onCloseBtn;

			// This label is the title under Sprite_TitleBG.
			UILabel txtBody = Finder.findChild<UILabel>(transform, "Container_1/Sprite_TitleBG/Label_Title");
			txtBody.text = Languages.instance.find("POPULAR_DESCRIPTION_TITLE");
		}

		#region callback
		private void _onCloseBtn(MouseEvent2D evt) {
			hide();
		}

		#endregion

		//----------------------------public-------------------------/
		public override void init() {
			// parameter
			base.init();

			// initialized = true when initialize done.
			_initialized = true;
		}
	}
}
