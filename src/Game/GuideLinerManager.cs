using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// The guide line over the board that joins a removed pair along its way points. Each line
	/// shows for the time given and then goes; a combo line is drawn as a combo.
	/// </summary>
	public class GuideLinerManager : SingletonMonoDispatchObject<GuideLinerManager>
	{
		public class Line
		{
			public List<Grid> wayPoints;
			public bool isCombo;
		}

		private List<Line> _lines = new List<Line>( );

		public void Show( List<Grid> wayPoints, bool isCombo, float fTime )
		{
			if ( null == wayPoints || wayPoints.Count < 2 )
			{
				return;
			}

			Line line = new Line( );
			line.wayPoints = new List<Grid>( wayPoints );
			line.isCombo = isCombo;
			_lines.Add( line );
			StartCoroutine( _hideAfter( line, fTime ) );
		}

		public void HideAll( )
		{
			StopAllCoroutines( );
			_lines.Clear( );
		}

		private IEnumerator _hideAfter( Line line, float fTime )
		{
			yield return new WaitForSeconds( fTime );
			_lines.Remove( line );
		}
	}
}
