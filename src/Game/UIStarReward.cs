using Evrera;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Window for a prize won with stars: the time reward's window (the "useSpine" opening
	/// animation, then the prize of "prizeResult" with its amount and OK) under the star reward's
	/// message.
	/// </summary>
	public class UIStarReward : TimeRewardCan
	{
		public override void init()
		{
			base.init();

			UILabel label = Finder.findChild<UILabel>(transform, "txtMsg");
			label.text = Languages.instance.find("STAR_REWARD");
		}
	}
}
