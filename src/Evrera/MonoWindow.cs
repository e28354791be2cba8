using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Evrera {
	/// <summary>
	/// A window that WindowsManager opens: it sets id, param and onInitialized, then calls init and
	/// show. A window sets _initialized once its parts are ready, at the end of init or later, and
	/// onInitialized is then called once. hide asks WindowsManager to close the window, which runs
	/// threadClose, calls param.onClose and then destroy. Only its subclasses are windows, so a
	/// search for the window above a part (mother, getMother) never finds a bare MonoWindow.
	/// </summary>
	public abstract class MonoWindow : MonoContainer {
		public delegate void __onInitialized( MonoWindow w );

		/// <summary>
		/// Seconds the coming in and the going out take.
		/// </summary>
		private const float SHOW_TIME = 0.3f;
		private const float HIDE_TIME = 0.2f;

		/// <summary>
		/// THREAD_DROP starts this far above the window's place.
		/// </summary>
		private const float DROP_HEIGHT = 1280f;

		public int id;
		public WindowParam param;
		public __onInitialized onInitialized;

		protected bool _initialized;

		private bool _notifiedInitialized;
		private bool _originSaved;
		private Vector3 _originPosition;
		private Vector3 _originScale;

		public bool initialized {
			get { return _initialized; }
		}

		public int depth {
			get {
				UIPanel panel = GetComponent<UIPanel>( );
				return null == panel ? 0 : panel.depth;
			}
			set {
				UIPanel panel = GetComponent<UIPanel>( );
				if ( null != panel ) {
					panel.depth = value;
				}
			}
		}

		public int sortingOrder {
			get {
				UIPanel panel = GetComponent<UIPanel>( );
				return null == panel ? 0 : panel.sortingOrder;
			}
			set {
				UIPanel panel = GetComponent<UIPanel>( );
				if ( null != panel ) {
					panel.sortingOrder = value;
				}
			}
		}

		private WindowAniType _aniType {
			get { return null == param ? WindowAniType.NONE : param.aniType; }
		}

		public virtual void init( ) {
		}

		public virtual void show( ) {
			gameObject.SetActive( true );
			_playShow( );
			_checkInitialized( );
		}

		public virtual void hide( ) {
			WindowsManager.instance.hide( this );
		}

		/// <summary>
		/// Given new param by WindowsManager; windows that show param redraw here.
		/// </summary>
		public virtual void refresh( ) {
		}

		/// <summary>
		/// An open window asked for again comes in once more.
		/// </summary>
		public virtual void reOpen( ) {
			gameObject.SetActive( true );
			_playShow( );
		}

		/// <summary>
		/// The going out, run by WindowsManager before it drops the window.
		/// </summary>
		public virtual IEnumerator threadClose( ) {
			_saveOrigin( );
			transform.DOKill( );

			switch ( _aniType ) {
				case WindowAniType.POP:
					transform.DOScale( _originScale * 0.5f , HIDE_TIME ).SetEase( Ease.InBack );
					break;
				case WindowAniType.THREAD_DROP:
					transform.DOLocalMoveY( _originPosition.y + DROP_HEIGHT , HIDE_TIME ).SetEase( Ease.InBack );
					break;
				default:
					yield break;
			}

			// Real time, so a window closes while the game's time stands still.
			yield return new WaitForSecondsRealtime( HIDE_TIME );
		}

		public virtual void destroy( ) {
			onInitialized = null;
			Destroy( gameObject );
		}

		public void LateUpdate( ) {
			_checkInitialized( );
		}

		private void _checkInitialized( ) {
			if ( !_initialized || _notifiedInitialized ) {
				return;
			}
			_notifiedInitialized = true;
			if ( null != onInitialized ) {
				onInitialized( this );
			}
		}

		private void _saveOrigin( ) {
			if ( _originSaved ) {
				return;
			}
			_originSaved = true;
			_originPosition = transform.localPosition;
			_originScale = transform.localScale;
		}

		private void _playShow( ) {
			_saveOrigin( );
			transform.DOKill( );
			transform.localPosition = _originPosition;
			transform.localScale = _originScale;

			switch ( _aniType ) {
				case WindowAniType.POP:
					transform.localScale = _originScale * 0.5f;
					transform.DOScale( _originScale , SHOW_TIME ).SetEase( Ease.OutBack );
					break;
				case WindowAniType.THREAD_DROP:
					transform.localPosition = _originPosition + new Vector3( 0f , DROP_HEIGHT , 0f );
					transform.DOLocalMoveY( _originPosition.y , SHOW_TIME ).SetEase( Ease.OutBack );
					break;
			}
		}
	}
}
