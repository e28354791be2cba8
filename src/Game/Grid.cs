/*
 * Holds a cell position as a row and column pair, which the puzzle code stores in lists, finds
 * with Contains and passes as tile positions. Arithmetic works on each component separately. The
 * comparison operators test the two components independently, so two grids can be neither smaller
 * nor greater than each other. ToString prints the row first.
 */
using UnityEngine;
using System.Text;

namespace Game
{
	/// <summary>
	/// 행, 열을 표현하는 구조체
	/// </summary>
	public struct Grid : ICloneable<Grid> {
		public int Row;
		public int Column;

		public Grid( int _row, int _column ) {
			Row = _row;
			Column = _column;
		}

		#region ICloneable implementation

		/// <summary>
		/// 깊은 복사
		/// </summary>
		public Grid Clone {
			get {
				return new Grid( Row, Column );
			}
		}

		#endregion

		#region STATiC

		public static Grid Zero {
			get {
				return new Grid( 0, 0 );
			}
		}

		public static Grid Invalid {
			get {
				return new Grid( -1, -1 );
			}
		}

		#endregion

		#region 오퍼레이터

		public static Grid operator + ( Grid _a, Grid _b ) {
			Grid result = Grid.Zero;
			result.Row = _a.Row + _b.Row;
			result.Column = _a.Column + _b.Column;
			return result;
		}

		public static Grid operator - ( Grid _a, Grid _b ) {
			Grid result = Grid.Zero;
			result.Row = _a.Row - _b.Row;
			result.Column = _a.Column - _b.Column;
			return result;
		}

		/// <summary>
		/// True only when both components are strictly smaller: (1,5) &lt; (2,3) is false, and so
		/// is (2,3) &lt; (1,5).
		/// </summary>
		public static bool operator < ( Grid _a, Grid _b ) {
			bool result = false;
			if ( _a.Row < _b.Row && _a.Column < _b.Column ) {
				result = true;
			}
			return result;
		}

		public static bool operator > ( Grid _a, Grid _b ) {
			bool result = false;
			if ( _b.Row < _a.Row && _b.Column < _a.Column ) {
				result = true;
			}
			return result;
		}
		
		/// <summary>
		/// Also true when one component is equal and the other strictly smaller, or when both are
		/// equal: (2,3) &lt;= (2,4) is true, (0,5) &lt;= (1,2) is false.
		/// </summary>
		public static bool operator <= ( Grid _a, Grid _b ) {
			bool result = false;
			if ( _a.Row < _b.Row && _a.Column < _b.Column
				|| _a.Row.Equals( _b.Row ) && _a.Column < _b.Column
				|| _a.Column.Equals( _b.Column ) && _a.Row < _b.Row
				|| _a.Equals( _b ) ) {
				result = true;
			}
			return result;
		}

		public static bool operator >= ( Grid _a, Grid _b ) {
			bool result = false;
			if ( _b.Row < _a.Row && _b.Column < _a.Column
				|| _b.Row.Equals( _a.Row ) && _b.Column < _a.Column
				|| _b.Column.Equals( _a.Column ) && _b.Row < _a.Row
				|| _b.Equals( _a ) ) {
				result = true;
			}
			return result;
		}
		
		#endregion
		
		#region Override

		/// <summary>
		/// Row comes first, so Row 3, Column 7 gives "[3, 7]".
		/// </summary>
		public override string ToString () {
			StringBuilder result = new StringBuilder();
			result.Append( "[" );
			result.Append( Row.ToString() );
			result.Append( ", ");
			result.Append( Column.ToString() );
			result.Append( "]" );
			return result.ToString();
		}
		
		#endregion
	}
}
