using System.Collections.Generic;
using Api;

namespace Game
{
	/// <summary>
	/// What the puzzle scene needs from the screen that starts a game: the stage, the game key of
	/// the start reply, the equipped items, the scene to return to, and the players of a match
	/// room. clear() drops the stage and start reply only; the return scene and game type are set
	/// before it and kept.
	/// </summary>
	public class SharedIngameData
	{
		private static SharedIngameData _instance;

		public static SharedIngameData instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SharedIngameData();
				}
				return _instance;
			}
		}

		public STPlayMap playmap;
		public STBossStageInfo bossStageInfo;

		// game/start 응답
		public string gameKey;
		public bool m_bIsTreasureKey;
		public int timeFreezeSeconds;
		public int characterBlockExp;

		public List<STGoodsList> usedEquipItemList;

		// 게임이 끝나면 돌아갈 씬
		public SCENE scene = SCENE.STORYWORLD;
		public COOPCHECK gameType = COOPCHECK.SINGLE;
		public PVPRESULT_STATE pvpResultState = PVPRESULT_STATE.NONE;

		public PlayerProfile playerProfile;
		public PlayerProfile anotherPlayerProfile;

		public SharedIngameData()
		{
			usedEquipItemListInit();
		}

		public void usedEquipItemListInit()
		{
			usedEquipItemList = new List<STGoodsList>();
		}

		public void clear()
		{
			playmap = null;
			bossStageInfo = null;
			gameKey = null;
			m_bIsTreasureKey = false;
			timeFreezeSeconds = 0;
			characterBlockExp = 0;
		}
	}
}
