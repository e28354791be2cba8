/*
 * Straight-line distance between two 2D points: (0,0) to (3,4) gives 5.
 */
using UnityEngine;

namespace Game
{
	public static class MathUtility
	{
		public static float Distance( Vector2 a, Vector2 b )
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			return Mathf.Sqrt( dx * dx + dy * dy );
		}
	}
}
