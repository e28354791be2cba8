/*
 * Holds a material experience value as a settable string property.
 */
using UnityEngine;

namespace Game
{
	public class STGradeExp
	{
		public string materialExp { get; set; }

		public STGradeExp()
		{

		}
	}
}
