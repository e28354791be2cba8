using UnityEngine;
using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// The bar at the top of the lobby and the maps with the player's hearts, coins and diamonds.
	/// It shows what Player holds; a server reply that carries the player's goods refreshes it.
	/// </summary>
	public class UserStatusPanel : MonoObject
	{
		private UILabel _txtHeart;
		private UILabel _txtCoin;
		private UILabel _txtDiamond;

		protected override void _onAwake()
		{
			base._onAwake();

			_txtHeart = Finder.findChild<UILabel>(transform, "heart/txtValue");
			_txtCoin = Finder.findChild<UILabel>(transform, "coin/txtValue");
			_txtDiamond = Finder.findChild<UILabel>(transform, "diamond/txtValue");
		}

		protected override void _onStart()
		{
			base._onStart();

			updateStatus();
		}

		public void ShowPanel(bool bshow)
		{
			gameObject.SetActive(bshow);

			if (bshow)
			{
				updateStatus();
			}
		}

		public void onLoadServiceInfo(Response res)
		{
			updateStatus();
		}

		/// <summary>
		/// Nothing to show before the player has signed in.
		/// </summary>
		public void updateStatus()
		{
			if (null == Player.instance.m)
			{
				return;
			}

			_txtHeart.text = Player.instance.m.totalHeart.ToString();
			_txtCoin.text = Player.instance.m.totalCoin.ToString();
			_txtDiamond.text = Player.instance.m.totalDiamond.ToString();
		}
	}
}
