/*
 * Pages through numbered comic textures. Awake wires both buttons to one click handler, and each
 * click asks _movePage for the neighbouring page number.
 */
using UnityEngine;

namespace Game
{
	public class ComicViewer : MonoBehaviour {
		private int _nPage;
		
		private Evrera.ButtonForNGUI _btnPrev;
		private Evrera.ButtonForNGUI _btnNext;
		private UITexture _uiTexture;

		public ComicViewer() {}
		
		public void Awake() {
			_btnPrev = Finder.findChild<Evrera.ButtonForNGUI>(transform, "BtnPrev");
			_btnNext = Finder.findChild<Evrera.ButtonForNGUI>(transform, "BtnNext");
			_uiTexture = Finder.findChild<UITexture>(transform, "TextureComic");
			
			_btnPrev.onMouseEvent = this._onMouseEvent;
			_btnNext.onMouseEvent = this._onMouseEvent;
			
			_btnPrev.soundCode = "se_internal_6";
			_btnNext.soundCode = "se_internal_6";
		}
		
		private void _onMouseEvent(Evrera.MouseEvent2D evt) {
			switch(evt.type) {
			case TouchState.MOUSE_CLICK:
				if (_btnPrev == evt.target) {
					_movePage(_nPage - 1);
				}
				else if (_btnNext == evt.target) {
					_movePage(_nPage + 1);
				}
				break;
			}
		}
		
		/// <summary>
		/// Loads "comics/N" first and only then commits _nPage and the texture. A page with no
		/// texture is ignored, so clicking past either end leaves the current page showing.
		/// </summary>
		private void _movePage(int nPage) {
			Texture2D tx = Finder.loadInternalResource<Texture2D>("comics/" + nPage);
			if ( null == tx)
				return;
			
			_nPage = nPage;

			_uiTexture.mainTexture = tx;
			_uiTexture.MakePixelPerfect();
		}
	}
}
