namespace Api {
	/// <summary>
	/// One row of a stage or star ranking; mine flags the local player's own row.
	/// </summary>
	public class STRanking : Evrera.Net.BaseModel {
		public STRanking() {}

		/** 순위 */
		public int rank { get; set; }

		/** 점수 */
		public int score { get; set; }

		public string mid { get; set; }
		public string displayName { get; set; }
		public string pictureUrl { get; set; }

		/** 대표 캐릭터 */
		public EnumCharacter character { get; set; }

		/** 클리어 등급 */
		public int clearGrade { get; set; }

		/** 리그 등급 */
		public int leagueGrade { get; set; }

		/** 나인지 여부 */
		public bool mine { get; set; }

		public STGameFriend gameFriend { get; set; }
	}
}
