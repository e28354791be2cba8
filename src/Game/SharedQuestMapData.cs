namespace Game
{
	/// <summary>
	/// What a stage result hands to the world map that opens after it.
	/// </summary>
	public class SharedQuestMapData
	{
		private static SharedQuestMapData _instance;

		public static SharedQuestMapData instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SharedQuestMapData();
				}
				return _instance;
			}
		}

		// 처음 클리어한 스테이지에서 돌아오는지
		public bool firstClear;
	}
}
