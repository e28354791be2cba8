namespace Api {
	/// <summary>
	/// Social friend profile; lastAttendedAt holds the latest attendance time as a long.
	/// </summary>
	public class STSnsFriend {
		public STSnsFriend() {}

		public string mid {get; set;}

		/** 라인 프로필 표시 여부 */
		public bool showProfile {get; set;}
		
		/** 표시 이름 */
		public string displayName {get; set;}

		/** 사진 URL */
		public string pictureUrl {get; set;}
		
		/** 상태메시지 */
		public string statusMessage {get; set;}

		/** 최근 출석 일시 */
		public long lastAttendedAt {get; set;}
	}
}
