/*
 * Static helpers that turn floats into ints by ceiling, floor or truncation, convert between
 * degrees and radians, and pad numbers with leading zeros. They also parse "h:m" or "h:m:s"
 * strings into seconds, format seconds back into localized hour, minute and second parts, and
 * measure 3D distance. sec2hms relies on zeroPrefix for its two-digit fields.
 */
using UnityEngine;

/// <summary>
/// Math Lib
/// </summary>
public class CMath {
	/// <summary>
	/// Ceiling the specified value.
	/// </summary>
	/// <param name="value">Value.</param>
	public static int ceiling( float value ) {
		// The float widens to double exactly, and the ceiling is already whole. Convert.ToInt32
		// throws OverflowException when the result lies outside the int range, for example 3e9f.
		double d_value = System.Convert.ToDouble( value );
		return System.Convert.ToInt32( System.Math.Ceiling( d_value ) );
	}

	/// <summary>
	/// Floor the specified value.
	/// </summary>
	/// <param name="value">Value.</param>
	public static int floor( float value ) {
		double d_value = System.Convert.ToDouble( value );
		return System.Convert.ToInt32( System.Math.Floor( d_value ) );
	}

	/// <summary>
	/// Truncate the specified value.
	/// </summary>
	/// <param name="value">Value.</param>
	public static int truncate( float value ) {
		double d_value = System.Convert.ToDouble( value );
		// Truncation drops the fraction toward zero, so -2.7 gives -2 where floor gives -3.
		return System.Convert.ToInt32( System.Math.Truncate( d_value ) );
	}

	/// <summary>
	/// Degree2radians the specified fDegree.
	/// </summary>
	/// <param name="fDegree">F degree.</param>
	public static float degree2radian( float fDegree ) {
		// radian2degree uses the same pi, so a round trip returns the input.
		float fValues = Mathf.PI * fDegree / 180.0f;
		return fValues;
	}

	/// <summary>
	/// Radian2degree the specified fRadian.
	/// </summary>
	/// <param name="fRadian">F radian.</param>
	public static float radian2degree( float fRadian ) {
		// Example: Mathf.PI radians gives 180.
		float fValues = 180.0f * fRadian / Mathf.PI;
		return fValues;
	}

	/// <summary>
	/// Builds a custom format string of size zeros, so 5 with size 2 gives "05". Wider numbers are
	/// not cut (123 stays "123"), fractions round to the nearest integer, and size 0 yields an
	/// empty format, which formats like the general format.
	/// </summary>
	public static string zeroPrefix( double num , int size ) {
		string s = string.Empty;
		for ( int i = 0; i < size; ++i ) {
			s += "0";
		}

		string f = num.ToString( s );

		return f;
	}

	public static int time2int( string str ) {
		char[] sp = new char[] { ':' };

		string[] tokens = str.Split( sp );

		if ( 2 == tokens.Length ) {
			// Two tokens are read as hours and minutes, so "1:30" gives 3600 + 1800 = 5400. Any
			// token count other than two or three returns 0.
			return System.Convert.ToInt32( System.Convert.ToSingle( tokens[ 0 ] ) * 3600.0f + System.Convert.ToSingle( tokens[ 1 ] ) * 60 );
		}
		else if ( 3 == tokens.Length ) {
			// The third token is parsed as an integer, so "1:30:15" gives 5415, while a fractional
			// seconds field throws FormatException.
			return System.Convert.ToInt32( System.Convert.ToSingle( tokens[ 0 ] ) * 3600.0f + System.Convert.ToSingle( tokens[ 1 ] ) * 60 + System.Convert.ToInt32( tokens[ 2 ] ) );
		}

		return 0;
	}

	public static string sec2hms( int seconds , string lang_hour , string lang_min , string lang_sec , int display_len ) {
		// Example: 3725 seconds with units h, m, s and display_len 3 gives "01h02m05s"; with
		// display_len 2 it stops at "01h02m". display_len caps how many parts are emitted, and a
		// null unit skips its part without using a slot.
		int hour = seconds / 3600;
		int min = ( seconds % 3600 ) / 60;
		int sec = ( seconds % 3600 ) % 60;

		string str = string.Empty;

		if ( display_len > 0 && null != lang_hour && hour > 0 ) {
			str += CMath.zeroPrefix( hour , 2 ) + lang_hour;
			--display_len;
		}

		if ( display_len > 0 && null != lang_min ) {
			// Zero minutes still appear between nonzero hours and seconds, so 3605 gives
			// "01h00m05s". Other zero fields are left out, and 0 seconds yields an empty string.
			if ( min > 0 || ( hour > 0 && sec > 0 ) ) {
				str += CMath.zeroPrefix( min , 2 ) + lang_min;
				--display_len;
			}
		}

		if ( display_len > 0 && null != lang_sec && sec > 0 ) {
			str += CMath.zeroPrefix( sec , 2 ) + lang_sec;
		}

		return str;
	}

	public static float distance( Vector3 a , Vector3 b ) {
		return System.Convert.ToSingle( System.Math.Sqrt( ( a.x - b.x ) * ( a.x - b.x ) + ( a.y - b.y ) * ( a.y - b.y ) + ( a.z - b.z ) * ( a.z - b.z ) ) );
	}

	public static float distance( float ax , float ay , float az , float bx , float by , float bz ) {
		return System.Convert.ToSingle( System.Math.Sqrt( ( ax - bx ) * ( ax - bx ) + ( ay - by ) * ( ay - by ) + ( az - bz ) * ( az - bz ) ) );
	}
}
