/*
 * Wraps a single WebViewObject behind a lazily created singleton that survives scene loads.
 * getMarginWithBtnClose turns a close button's screen position into pixel margins. open creates
 * the web view on first use through _init, applies the margins, shows it, and loads either a
 * remote URL or a bundled file. close destroys the web view so that the next open builds a new
 * one. JS, error and load callbacks are logged and then forwarded to the static events.
 */
using Evrera;
using UnityEngine;

namespace Game
{
	public class WebViewManager : MonoBehaviour /* WebViewObject 감싸는 역할. */
	{
		/// <summary>
		/// Pixel insets of the web view from each screen edge.
		/// </summary>
		public class Margin
		{
			public Margin(int left, int top, int right, int bottom)
			{
				this.left		= left;
				this.top		= top;
				this.right		= right;
				this.bottom		= bottom;
			}

			public int left { get; private set; }
			public int top { get; private set; }
			public int right { get; private set; }
			public int bottom { get; private set; }
		}

		static private WebViewManager _instance;

		static public WebViewManager instance
		{
			get {
				// The first access creates a GameObject named "@WebViewManager" and keeps it
				// across scene loads.
				if (_instance == null)
				{
					GameObject go = new GameObject("@" + typeof(WebViewManager).Name);
					_instance = go.AddComponent<WebViewManager>();
					DontDestroyOnLoad(_instance.gameObject);
				}

				return _instance;
			}
		}

		private WebViewManager() {}

		private WebViewObject _webViewObject;

		static private event System.Action<string> onJS;
		static private event System.Action<string> onError;
		static private event System.Action<string> onLoaded;

		public Margin getMarginWithBtnClose(ButtonForNGUI btnClose)
		{
			Camera uiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));

			Vector3 nViewportPos = uiCamera.WorldToViewportPoint(btnClose.transform.position); /* 0~1까지 범위가 되는 카메라 영역 */
			// Viewport coordinates run from 0 to 1 starting at the bottom-left, so 1 minus the
			// button position gives its distance from the right and top edges.
			Vector2 margins = new Vector2(1f - nViewportPos.x, 1f - nViewportPos.y);

			// The vertical inset grows by 5% and the side inset shrinks by 5%. The side inset is
			// clamped at 0 so it never goes negative. A button at (0.9, 0.95) on a 1080x1920
			// screen gives about 54 px at the sides and 192 px at top and bottom.
			margins.y += 0.05f; // offset
			margins.x -= 0.05f;

			if (margins.x < 0f)
				margins.x = 0f;

			int marginRight		= (int)((float)Screen.width *     margins.x);
			int marginBottom	= (int)((float)Screen.height *    margins.y);

			// The same values are used for opposite edges, so the view stays centered.
			var margin = new Margin(marginRight, marginBottom, marginRight, marginBottom);

			return margin;
		}

		public void open(string url, Margin margin)
		{
			// In the editor, open only logs a warning and returns, so no web view is created.
			if (GameConfig.os == OSType.EDITOR)
			{
				MonoConsole.warnning("webview only android and ios");
				return;
			}

			_init(margin);

			// Any URL starting with "http", including https, loads directly with spaces replaced
			// by %20.
			if (url.StartsWith("http"))
			{
				_webViewObject.LoadURL(url.Replace(" ", "%20"));
			}
			else
			{
				_webViewObject.LoadURL((Application.platform == RuntimePlatform.Android ? "file:///android_asset/" : "file://" + Application.streamingAssetsPath + "/") + url.Replace(" ", "%20"));
			}
		}

		private void _init(Margin margin)
		{
			// The WebViewObject is created and initialized only once and parented under this
			// manager. Later opens only update its margins and visibility.
			if (_webViewObject == null)
			{
				_webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
				_webViewObject.transform.parent = transform;

				// Registers the JS, error and load callbacks, with a fixed user-agent string.
				_webViewObject.Init(
					_onJS,
					false,
					"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",  /* fake user agent */
					_onErr,
					_onLoaded,
					true
				);
			}

			_webViewObject.SetMargins(margin.left, margin.top, margin.right, margin.bottom);
			_webViewObject.SetVisibility(true);
		}

		public void close()
		{
			if (_webViewObject == null)
				return;

			// Destroying the object and clearing the reference makes the next open create and Init
			// a new web view.
			Destroy(_webViewObject.gameObject);
			_webViewObject = null;
		}

		private void _onJS(string msg)
		{
			Debug.Log (string.Format("CallFromJS[{0}]", msg));

			// Only forwards when something has subscribed; the same check guards the two handlers
			// below.
			if (onJS != null)
				onJS(msg);
		}

		private void _onErr(string msg)
		{
			Debug.Log (string.Format("CallOnError[{0}]", msg));

			if (onError != null)
				onError(msg);
		}

		private void _onLoaded(string msg)
		{
			Debug.Log (string.Format("CallOnLoaded[{0}]", msg));

			if (onLoaded != null)
				onLoaded(msg);
		}
	} // end of class
} // end of namespace
