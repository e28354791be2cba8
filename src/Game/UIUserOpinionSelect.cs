/*
 * Lets the user choose between opening the store, writing feedback, or just closing. _onAwake
 * finds the three buttons, binds their handlers and fills in the localized texts. init turns the
 * "nextstep" parameter into a "WindowsClose" value of either null or "retry". The feedback button
 * passes "nextstep" and this window's onClose callback on to a new UIUserOpinionWindow, then hides
 * this window.
 */
using Evrera;
using UnityEngine;

namespace Game
{
	public class UIUserOpinionSelect : MonoWindow
	{
		private ButtonForNGUI _btnMarket;
		private ButtonForNGUI _btnOpinion;
		private ButtonForNGUI _btnClose;

		protected override void _onAwake()
		{
			base._onAwake();

			_btnMarket = Finder.findChild<ButtonForNGUI>(transform, "Container_1/btnMarket");
			_btnOpinion = Finder.findChild<ButtonForNGUI>(transform, "Container_1/btnOpinion");
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_1/btnClose");

			_btnMarket.onMouseClick = _onMarketBtn;
			_btnOpinion.onMouseClick = _onOpinionBtn;
			_btnClose.onMouseClick = _onCloseBtn;

			_initLocallize();
		}

		private void _onMarketBtn(MouseEvent2D evt)
		{
			GlobalUtils.gotoMarket();
			hide();
		}

		private void _onOpinionBtn(MouseEvent2D evt)
		{
			WindowParam wp = new WindowParam();
			wp["nextstep"] = param["nextstep"];
			wp.aniType = WindowAniType.NONE;
			wp.onClose = param.onClose;
			// Clearing the callback here leaves it only in the opinion window's parameters, so
			// this window no longer holds it.
			param.onClose = null;
			WindowsManager.instance.show<UIUserOpinionWindow>("ui/ui_userOpinionWindow", wp, true, true);

			hide();
		}

		private void _onCloseBtn(MouseEvent2D evt)
		{
			hide();
		}

		private void _initLocallize()
		{
			UILabel txtTitle = Finder.findChild<UILabel>(transform, "Container_1/Container_WindowPanel/txtTitle");
			txtTitle.text = Languages.instance.find("OPINION_SELECT_TITLE");

			UILabel txtDesc = Finder.findChild<UILabel>(transform, "Container_1/txtDesc");
			txtDesc.text = Languages.instance.find("OPINION_SELECT_DESC");

			UILabel btnMarket = Finder.findChild<UILabel>(transform, "Container_1/btnMarket/txt");
			btnMarket.text = Languages.instance.find("OPINION_SELECT_MARKET");

			UILabel btnOpinion = Finder.findChild<UILabel>(transform, "Container_1/btnOpinion/txt");
			btnOpinion.text = Languages.instance.find("OPINION_SELECT_OPINION");

			UILabel btnClose = Finder.findChild<UILabel>(transform, "Container_1/btnClose/txt");
			btnClose.text = Languages.instance.find("OPINION_SELECT_CLOSE");
		}

		public override void init()
		{
			base.init ();

			// With no parameters, the method returns before _initialized is set.
			if (param == null)
				return;

			// A null value and the literal string "null" both count as no next step.
			if (param["nextstep"] == null || param["nextstep"] as string == "null")
			{
				param["WindowsClose"] = null;
			}
			else
			{
				param["WindowsClose"] = "retry";
			}

			_initialized = true;
		}
	}
}
