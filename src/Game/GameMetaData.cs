using Api;

namespace Game
{
	/// <summary>
	/// Game tables the server sends once per session.
	/// </summary>
	public class GameMetaData
	{
		private static GameMetaData _instance;

		public static GameMetaData instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameMetaData();
				}
				return _instance;
			}
		}

		// 커플링
		public STRingMeta[] ringMetas = new STRingMeta[0];

		/// <summary>
		/// The ring whose id is the goods type, or null.
		/// </summary>
		public STRingMeta findRingMeta(string goodsType)
		{
			if (ringMetas == null)
			{
				return null;
			}

			for (int i = 0; i < ringMetas.Length; ++i)
			{
				if (ringMetas[i] != null && ringMetas[i].ringId == goodsType)
				{
					return ringMetas[i];
				}
			}
			return null;
		}
	}
}
