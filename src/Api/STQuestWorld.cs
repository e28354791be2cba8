namespace Api {
	/// <summary>
	/// The quest world on now: its stage type, when it was made and when it ends (server
	/// milliseconds), the user's clear grade per stage and the rewards.
	/// </summary>
	public class STQuestWorld : Evrera.Net.IModel {
		public STQuestWorld() {}

		public EnumStageType stageType { get; set; }
		public long create { get; set; }
		public long end { get; set; }

		/** 스테이지별 클리어 등급 */
		public int[] clearGrades { get; set; }

		/** 퀘스트 보상 */
		public STPrize questReward { get; set; }

		/** 스테이지 클리어 보상 */
		public STStageReward[] stageClearRewards { get; set; }
	}
}
