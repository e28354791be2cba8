using Api;

namespace Game
{
	/// <summary>
	/// The match a player is joining or playing: the mode, the join token of the match reply,
	/// the room state the match server sent, the stages, and the items in use. clear() drops the
	/// match; the league counts of the league screen are kept.
	/// </summary>
	public class SharedPVPJoinData
	{
		public enum PVPMode
		{
			NONE,
			ONE,
			TEAM,
			FOUR,
			PVP,
			NORMAL_MATCH,
			COMPETITION,
			COOPERATION_NORMAL,
			COOPERATION_BOSS,
			COOPERATION_TEAM,
			COOPERATION_ONEONONE
		}

		/// <summary>
		/// The friends league is the unranked play, which has no league type.
		/// </summary>
		public static class PVPLeagueType
		{
			public const MatchLeagueType FRIENDS = MatchLeagueType.NONE;
		}

		/// <summary>
		/// The parts of a match join token that the room and the match socket use.
		/// </summary>
		public class JoinToken
		{
			public string matchKey;
			public string uri;
			public string token;
			public string key;
			public bool host;
			public string[] equipItems;
			public int matchType;
			public bool bossCooperation;
			public int stageNum;
		}

		private static SharedPVPJoinData _instance;

		public static SharedPVPJoinData instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SharedPVPJoinData();
				}
				return _instance;
			}
		}

		public PVPMode pvpMode;
		public JoinToken joinToken;
		public bool isContinue;
		public int slotNum;
		public string displayName;

		// 매치 서버
		public MMatchState MatchState;
		public STMatch Match;

		// match/start 응답
		public bool matchMode;
		public STPlayMap[] pvpPlaymap;
		public STBossStageInfo bossStageInfo;
		public STGoodsList[] equipedItem;
		public STGoodsList[] buffItem;
		public int timeFreezeSeconds;

		// 리그
		public MatchLeagueType CurMatchLeagueType;
		public int _entranceType;
		public int normalLeagueMaxCount;
		public int normalLeagueCurCount;
		public int premiumLeagueMaxCount;
		public int premiumLeagueCurCount;

		public SharedPVPJoinData()
		{
			clear();
		}

		public void clear()
		{
			pvpMode = PVPMode.NONE;
			joinToken = new JoinToken();
			isContinue = false;
			slotNum = 0;
			displayName = null;

			MatchState = null;
			Match = null;

			matchMode = false;
			pvpPlaymap = null;
			bossStageInfo = null;
			equipedItem = null;
			buffItem = null;
			timeFreezeSeconds = 0;

			CurMatchLeagueType = MatchLeagueType.NONE;
			_entranceType = 0;
		}
	}
}
