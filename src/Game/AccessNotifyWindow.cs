/*
 * Shows a localized access notice window. init fills the title, the header and two notice entries
 * from language keys, then wires the OK button, and only then marks the window initialized.
 * Clicking that button asks Android for all permissions when running on Android, then hides the
 * window.
 */
namespace Game {
	using Evrera;
	using UnityEngine;

	public class AccessNotifyWindow : MonoWindow {
		private ButtonForNGUI _btnOK;

		public override void init() {
			base.init();
			_localize();
			_commonSetting();
			// The flag is set last, so the window counts as ready only after the labels and the
			// button have both been found.
			_initialized = true;
		}

		private void _localize() {
			var txtTitle = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/Sprite_TitleBG/Label_Title");
			txtTitle.text = Languages.instance.find("ACCESS_NOTICE_TITLE");

			var txtHeadDesc = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/txtHeadDesc");
			txtHeadDesc.text = Languages.instance.find("ACCESS_NOTICE_HEAD_DESC");

			var title1 = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/Notice1/txtTitle");
			title1.text = Languages.instance.find("ACCESS_NOTICE_NOTICE_1_TITLE");
			var desc1 = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/Notice1/txtDesc");
			desc1.text = Languages.instance.find("ACCESS_NOTICE_NOTICE_1_DESC");

			var title2 = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/Notice2/txtTitle");
			title2.text = Languages.instance.find("ACCESS_NOTICE_NOTICE_2_TITLE");
			var desc2 = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/Notice2/txtDesc");
			desc2.text = Languages.instance.find("ACCESS_NOTICE_NOTICE_2_DESC");
		}

		private void _commonSetting() {
			// The OK button is the bgBox under AgreeCheck1.
			_btnOK = Finder.findChild<ButtonForNGUI>(transform, "Container_1/Container_WindowPanel/AgreeCheck1/bgBox");
			_btnOK.onMouseClick = _onOKClick;
		}

        public override void hide()
        {
            base.hide();
        }

        private void _onOKClick(MouseEvent2D evt) {
			// The permission request comes before the target check, so it does not depend on which
			// target the event reports.
			if (GameConfig.os == OS.Android) {
                AndroidBridge.instance.requestAllPermission();			
			}

            if (evt.target == _btnOK) {
				hide();
			}
		}
	}
}
