/*
 * Groups a face ID with a list of removed grids.
 */
using System.Collections.Generic;

namespace Game
{
	struct RestoreRemoveGridInfo 
	{
		public int iFaceID;
		public List<Grid> RemovedGrid;
	}
}
