/*
 * Pages through a tutorial named by param["step"], showing one image and one localized text per
 * page. init reads the step name and opens page 0. After that, the Prev and Next buttons call
 * _movePage, which stores the page, updates the buttons, then loads the texture and the text.
 * Image paths use the lowercased step name and text keys use the uppercased one. Skip and Close
 * both just hide the window.
 */
using UnityEngine;

using Evrera;

namespace Game {
	public class UITutorial : MonoWindow {
		private int							_nPage;

		private ButtonForNGUI				_btnPrev;
		private ButtonForNGUI				_btnNext;
		private ButtonForNGUI				_btnSkip;
		private ButtonForNGUI				_btnClose;

		private UITexture					_uiTexture;

		private string						_sStep;

		private UILabel						_txt;

		protected override void _onAwake () {
			base._onAwake ();

			_btnPrev						= Finder.findChild<ButtonForNGUI>( transform, "container_0/btnPrev" );
			_btnNext						= Finder.findChild<ButtonForNGUI>( transform, "container_0/btnNext" );
			_btnSkip						= Finder.findChild<ButtonForNGUI>( transform, "container_0/btnSkip" );
			_btnClose						= Finder.findChild<ButtonForNGUI>( transform, "container_0/btnClose" );

			_uiTexture						= Finder.findChild<UITexture>( transform, "container_0/texture" );
			_txt							= Finder.findChild<UILabel>( transform, "container_0/txt" );
			_txt.text						= string.Empty;

			_btnPrev.onMouseClick			= _onClickBtn;
			_btnNext.onMouseClick			= _onClickBtn;
			_btnSkip.onMouseClick			= _onClickBtn;
			_btnClose.onMouseClick			= _onClickBtn;

			_btnPrev.soundCode				= "se_internal_6";
			_btnNext.soundCode				= "se_internal_6";
			_btnSkip.soundCode				= "se_internal_6";
			_btnClose.soundCode				= "se_internal_6";

			_btnPrev.spriteNameDisable		= "im_arrow_06";
		}

		public override void init () {
			base.init ();

			// Without a step name there is nothing to load, so the window hides and _initialized
			// stays false.
			if( null == param["step"] ) {
				hide();
				return;
			}
			_sStep						= param["step"].ToString();
			_movePage( 0 );

			_initialized				= true;
		}

		private void _onClickBtn(MouseEvent2D evt) {
			switch( evt.type ) {
				case TouchState.MOUSE_CLICK: 
					// Buttons are told apart by comparing the event target with the stored
					// references. Any other target falls through to the final break and does
					// nothing.
					if( _btnPrev == evt.target ) {
						_movePage( _nPage-1 );
						break;
					}
					if( _btnNext == evt.target ) {
						_movePage( _nPage+1 );
						break;
					}
					if( _btnSkip == evt.target || _btnClose == evt.target ) {
						_close();
						break;
					}
					break;
			}
		}

		private void _close() {
			hide();
		}

		private bool _loadTexture() {
			Texture2D		texture;

			// The path is tutorial/<step lowercased>_<page>. If the asset is missing, the previous
			// texture stays on screen and false is returned, which _movePage ignores.
			texture			= AssetBundleManager.instance.loadFromFile<Texture2D>( "tutorial/" + _sStep.ToLower() + "_" + _nPage );
			if( null == texture )
				return false;

			_uiTexture.mainTexture	= texture;
			return true;
		}

		/// <summary>
		/// The button state is computed before the content is loaded, so _checkBeginOrEnd sees the
		/// new page number.
		/// </summary>
		private void _movePage( int nPage ) {
			_nPage					= nPage;
			_checkBeginOrEnd();

			_loadTexture();

			_insertText();
		}
		private void _insertText() {
			// For step "Intro" on page 2, the key is "TUTORIAL_INTRO_2".
			_txt.text				= Languages.instance.find( "TUTORIAL_" + _sStep.ToUpper() + "_" + _nPage );
		}

		private void _checkBeginOrEnd() {
			// The last page is detected by trying to load the next page's texture. For step
			// "Intro" on page 2 it probes "tutorial/intro_3". If that fails, Next is hidden and
			// Close is shown; otherwise it is the other way round.
			if( false == ( null != AssetBundleManager.instance.loadFromFile<Texture2D>( "tutorial/" + _sStep.ToLower() + "_" + ( _nPage+1 ) ) ) ) {
				_btnNext.gameObject.SetActive( false );
				_btnClose.gameObject.SetActive( true );
			} else {
				_btnNext.gameObject.SetActive( true );
				_btnClose.gameObject.SetActive( false );
			}

			// Prev is disabled only on page 0 and shows the disabled sprite set in _onAwake.
			_btnPrev.enable					= _nPage==0 ? false : true;
		}
	}
}
