// Stands in for the unity-webview plug-in's WebViewObject: there is no web view here, so pages are
// neither loaded nor shown.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour {
	public void Init( Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false ) {
	}

	public void LoadURL( string url ) {
	}

	public void SetMargins( int left, int top, int right, int bottom ) {
	}

	public void SetVisibility( bool v ) {
	}
}
