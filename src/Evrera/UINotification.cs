/*
 * Shows a message window that slides into view, waits, slides back out and then destroys itself.
 * _onAwake finds the label and background and gives each instance a higher panel sorting order
 * than the one before it. init fills the label from param["msg"], sizes the background to fit the
 * text, and starts the timed coroutine that plays the exit.
 */
using UnityEngine;
using DG.Tweening;

namespace Evrera {
	public class UINotification : MonoWindow {
		private UILabel				_txtValue;
		private UISprite			_spBg;

		/// <summary>
		/// Shared by all instances and only ever incremented, so successive notifications get
		/// sortingOrder 1001, 1002 and so on, and each draws above the earlier ones.
		/// </summary>
		private static int			_nCount		= 0;
		protected override void _onDestroy() {
			base._onDestroy();
			StopCoroutine( _delayedDestroy() );
		}

		protected override void _onAwake() {
			base._onAwake();

			_txtValue				= Finder.findChild<UILabel>( transform, "txtValue" );
			_spBg					= Finder.findChild<UISprite>( transform, "spBg" );

			transform.GetComponent<UIPanel>().sortingOrder
									= 1000 + (++_nCount);
		}

		public override void init () {
			base.init ();

			if( null != _txtValue && null != param && null != param["msg"] ) {
				_txtValue.text		= param["msg"].ToString();
			}

			// The background is 20 units taller than the text, for example 40 for a 20-unit label.
			_spBg.height			= _txtValue.height + 20;

			// Starts at half the screen height plus half the background height, then tweens down
			// by one background height. With screen y 720 and background 60 it starts at 390 and
			// ends at 330.
			localY					= Game.GameConfig.screeSize.y/2f + _spBg.height/2;
			transform.DOLocalMoveY( localY - _spBg.height, 0.5f );

			StartCoroutine( _delayedDestroy() );

			_initialized			= true;
		}

		/// <summary>
		/// Holds the message for 1 second, tweens back to the starting Y over 0.5 seconds, and
		/// destroys the object once that tween has finished.
		/// </summary>
		private System.Collections.IEnumerator _delayedDestroy() {
			yield return new WaitForSeconds( 1 );

			transform.DOLocalMoveY( Game.GameConfig.screeSize.y/2f + _spBg.height/2, 0.5f );
			yield return new WaitForSeconds( 0.5f );

			Destroy( gameObject );
			yield return null;
		}
	}
}
