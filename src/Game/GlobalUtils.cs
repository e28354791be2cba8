using System;
using System.Globalization;
using UnityEngine;

namespace Game {
	public static class GlobalUtils {
		/// <summary>
		/// The orthographic size that keeps the reference width on screen when the screen is
		/// narrower than the reference aspect.
		/// </summary>
		public static float getResolutionFixedCameraSize( Camera camera ) {
			float originRatio = GameConfig.screeSize.x / GameConfig.screeSize.y;
			float ratio = (float)Screen.width / (float)Screen.height;
			return camera.orthographicSize * ( originRatio / ratio );
		}

		/// <summary>
		/// 1234567 gives "1,234,567".
		/// </summary>
		public static string numberWithCommas( long value ) {
			return value.ToString( "#,##0", CultureInfo.InvariantCulture );
		}

		public static string prettyPrizeAmount( long amount ) {
			return numberWithCommas( amount );
		}

		public static Color newColorWith255( int r, int g, int b, int a ) {
			return new Color( r / 255f, g / 255f, b / 255f, a / 255f );
		}

		/// <summary>
		/// Remaining seconds as hours and minutes, "hh:mm"; 3725 gives "01:02". Nothing left gives
		/// "00:00".
		/// </summary>
		public static string prettyRemainTimeInMin( long remainSec ) {
			if ( remainSec < 0 ) {
				remainSec = 0;
			}
			long hours = remainSec / 3600;
			long minutes = ( remainSec % 3600 ) / 60;
			return string.Format( "{0:00}:{1:00}", hours, minutes );
		}

		/// <summary>
		/// Remaining seconds as hours, minutes and seconds joined by the separator; 3725 with ':'
		/// gives "01:02:05".
		/// </summary>
		public static string prettyRemainTimeInSec( long remainSec, char separator ) {
			if ( remainSec < 0 ) {
				remainSec = 0;
			}
			long hours = remainSec / 3600;
			long minutes = ( remainSec % 3600 ) / 60;
			long seconds = remainSec % 60;
			return string.Format( "{0:00}{3}{1:00}{3}{2:00}", hours, minutes, seconds, separator );
		}

		/// <summary>
		/// A name longer than nMaxLength characters is cut there and ends with "..".
		/// </summary>
		public static string shortDisplayName( string name, int nMaxLength = 8 ) {
			if ( string.IsNullOrEmpty( name ) || name.Length <= nMaxLength ) {
				return name;
			}
			return name.Substring( 0, nMaxLength ) + "..";
		}

		/// <summary>
		/// Server times are milliseconds since 1970-01-01 UTC; the result is in local time.
		/// </summary>
		public static DateTime TransDateTime( long lMillis ) {
			return DateTimeOffset.FromUnixTimeMilliseconds( lMillis ).LocalDateTime;
		}

		/// <summary>
		/// Time from lNow until lEnd, both server times in milliseconds; zero once lEnd has passed.
		/// </summary>
		public static TimeSpan GetRemainTime( long lEnd, long lNow ) {
			if ( lEnd <= lNow ) {
				return TimeSpan.Zero;
			}
			return TimeSpan.FromMilliseconds( lEnd - lNow );
		}

		/// <summary>
		/// Whether a story cut is shipped for the stage.
		/// </summary>
		public static bool hasEventCutResource( int nStageNum ) {
			return null != AssetBundleManager.instance.loadFromFile<GameObject>( string.Format( "eventcut/pref_eventCut_{0}", nStageNum ) );
		}

		/// <summary>
		/// Greys the sprites under the button out, or gives them back their colour.
		/// </summary>
		public static void changeGrayScale( Transform btn, bool isGray ) {
			if ( null == btn ) {
				return;
			}
			UISprite[] sprites = btn.GetComponentsInChildren<UISprite>( true );
			for ( int i = 0; i < sprites.Length; ++i ) {
				sprites[ i ].color = isGray ? new Color( 0.5f, 0.5f, 0.5f, sprites[ i ].color.a ) : new Color( 1f, 1f, 1f, sprites[ i ].color.a );
			}
		}

		/// <summary>
		/// Opens the game's page in the platform's store.
		/// </summary>
		public static void gotoMarket( ) {
			Application.OpenURL( "market://details?id=" + Application.identifier );
		}
	}
}
