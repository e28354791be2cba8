using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// The row of items offered before a battle, bound in order to the children Item0, Item1 and
	/// so on. Each shows the item and how many the player owns.
	/// </summary>
	public class BattleItemInventory : MonoObject
	{
		public void SetSaleItem(string[] saleItem)
		{
			for (int i = 0; i < saleItem.Length; i++)
			{
				ProductViewer viewer = Finder.findChild<ProductViewer>(transform, "Item" + i.ToString());
				if (viewer == null)
				{
					continue;
				}

				STGoodsList st = new STGoodsList();
				st.goodsType = saleItem[i];
				// The amount stays 0 when the player owns none of this item.
				st.amount = Player.instance.getOwnGoodsAmount(saleItem[i]);
				viewer.stItem = st;
			}
		}
	}
}
