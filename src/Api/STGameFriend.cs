namespace Api {
	/// <summary>
	/// Another user as friend lists, rankings and profiles show them: the social profile plus
	/// the user's character and progress.
	/// </summary>
	public class STGameFriend : STSnsFriend {
		public STGameFriend() {}

		public string facebookId { get; set; }

		/** 대표 캐릭터 */
		public STUserCharacter userCharacter { get; set; }

		/** 진행 스테이지 */
		public int activeStage { get; set; }
		public int star { get; set; }
		public int score { get; set; }

		/** 리그 등급 */
		public int leagueGrade { get; set; }

		/** likes received */
		public int popularity { get; set; }

		public bool enableHeartSend { get; set; }
		public bool enableHeartRequest { get; set; }
		public bool invited { get; set; }
	}
}
