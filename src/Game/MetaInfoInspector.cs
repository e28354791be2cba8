using System;
using System.Collections.Generic;
using Api;

namespace Game
{
	/// <summary>
	/// The game's meta information from the server: the draw weights of the character summons and
	/// of the item draw that the odds windows list, and the stage after whose first clear the
	/// player is asked for a review.
	/// </summary>
	public class MetaInfoInspector : BaseSingleton<MetaInfoInspector>
	{
		public List<STProbData<String>> _characterSpinWeights = new List<STProbData<String>>( );

		public List<STPrizeProb> _itemSpinWeights = new List<STPrizeProb>( );

		/// <summary>
		/// 0 while the server has named no stage.
		/// </summary>
		public int reviewStageNum = 0;
	}
}
