/*
 * Loads a texture from a URL into the UITexture on the same object with WWW and sets the widget to
 * the requested width and height. Each load first stops any running download and blanks the
 * texture, so only the latest request can fill it. An empty URL leaves the texture cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evrera;

namespace Game
{
	public class UITextureLoader : MonoBehaviour
	{
		private UITexture _texture;
		private string _sUrl;
		private int _nWidth;
		private int _nHeight;
		private Coroutine _loading;

		public UITextureLoader () {
		}

		public void Awake() {
			_texture = transform.GetComponent<UITexture>();
		}

		public virtual void load(string sUrl, int nWidth, int nHeight) {
			clear();
			_sUrl = sUrl;
			_nWidth = nWidth;
			_nHeight = nHeight;
			// With a null or empty URL no download starts and the texture stays cleared.
			if (!string.IsNullOrEmpty(sUrl)) {
				_loading = StartCoroutine(_load());
			}
		}

		/// <summary>
		/// 텍스처 제거.
		/// </summary>
		public void clear() {
			if (_loading != null) {
				StopCoroutine(_loading);
				_loading = null;
			}
			_texture.mainTexture = null;
		}

		/// <summary>
		/// 텍스처 로딩.
		/// </summary>
		private IEnumerator _load() {
			WWW www = new WWW(_sUrl);
			yield return www;

			// On an error only a warning is logged. The texture stays cleared and the size stays
			// unchanged.
			if (www.error != null) {
				MonoConsole.warnning(new object[] { "www error:" , www.error });
				yield break;
			}

			_texture.mainTexture = www.texture;
			_texture.width = _nWidth;
			_texture.height = _nHeight;

			yield return null;
		}
	}
}
