/*
 * Hosts an embedded web page. init sizes the web view from the close button's position and opens
 * "url" through WebViewManager. It also sets onClose so that closing the window destroys the web
 * view.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;

namespace Game
{
	public class UIWebView : MonoWindow
	{
		private ButtonForNGUI _btnClose;

		public override void init ()
		{
			base.init();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
			_btnClose.onMouseClick = _onClickClose;

			// This assignment replaces any onClose callback the caller had set.
			param.onClose = (BaseModel m) => {
				MonoConsole.log("webview destroy");
				WebViewManager.instance.close();
			};

			WebViewManager.Margin margin = WebViewManager.instance.getMarginWithBtnClose(_btnClose);

			string url = param["url"].ToString();
			WebViewManager.instance.open(url, margin);

			_initialized = true;
		}

		private void _onClickClose(MouseEvent2D evt)
		{
			hide();
		}
	}
}
