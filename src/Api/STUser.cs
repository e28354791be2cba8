namespace Api {
	/// <summary>
	/// The user's own record: who the user is, where the user is on the world map, the goods
	/// totals and what is new for the user.
	/// </summary>
	public class STUser : Evrera.Net.BaseModel {
		public STUser() {}

		public string mid { get; set; }
		public string displayName { get; set; }
		public string facebookId { get; set; }
		public string userCode { get; set; }

		/** 대표 캐릭터 */
		public EnumCharacter activeCharacter { get; set; }

		/** 착용 스킨, 보유 스킨 (재화 타입) */
		public string activeSkin { get; set; }
		public string[] ownSkins { get; set; }

		/** 진행 스테이지, 월드 */
		public int activeStage { get; set; }
		public int activeWorld { get; set; }

		/** 클리어한 최고 스테이지 */
		public int maxClearedStage { get; set; }

		/** 별, 다음 보상까지 필요한 별 */
		public int star { get; set; }
		public int starRequireNum { get; set; }

		/** 리그 등급 */
		public int leagueGrade { get; set; }

		/** 재화 */
		public int totalCoin { get; set; }
		public int totalHeart { get; set; }
		public int totalDiamond { get; set; }

		/** 다음 무료 아이템 뽑기 시각 */
		public long nextFreeItemSpinAt { get; set; }

		public bool freePostMessage { get; set; }
		public bool freePostCouple { get; set; }

		public bool newPostArrived { get; set; }
		public bool newGift { get; set; }
		public bool newHeart { get; set; }
		public bool newMessage { get; set; }
		public bool hasNewDailyQuestReward { get; set; }
		public bool hasNewAchievementReward { get; set; }
	}
}
