using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// Items bought from the item shops while getting ready for a game, counted by goods type. The
	/// owned totals stay in Player.ownGoods, which the purchase replies replace.
	/// </summary>
	public class Inventory
	{
		private static Inventory _instance;

		public static Inventory instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Inventory();
				}
				return _instance;
			}
		}

		private Dictionary<string, int> _counts = new Dictionary<string, int>();

		public void updateCountPlus(string goodsType, int amount)
		{
			int count;
			_counts.TryGetValue(goodsType, out count);
			_counts[goodsType] = count + amount;
		}

		public void Allclear()
		{
			_counts.Clear();
		}
	}
}
