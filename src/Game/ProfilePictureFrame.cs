using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// Profile picture over a world actor. The picture is loaded by ProfileLoaderManager; the
	/// player's own actor gets a frame of its own.
	/// </summary>
	public class ProfilePictureFrame : MonoObject {
		private UITexture _picture;
		private GameObject _frameMine;
		private bool _isMine;

		protected override void _onAwake() {
			base._onAwake();

			_picture = Finder.findChild<UITexture>(transform, "picture");
			_frameMine = Finder.findChild(transform, "frameMine").gameObject;
			_frameMine.SetActive(false);
		}

		public void setPic(string strMid, string strUrl) {
			ProfileLoaderManager.instance.load(strMid, strUrl, _picture);
		}

		public bool isMine {
			get { return _isMine; }
			set {
				_isMine = value;
				_frameMine.SetActive(value);
			}
		}
	}
}
