namespace Api {
	/// <summary>
	/// Stage result sent back after a stage ends. Coins come as separate amounts (clear, grade,
	/// character, block count and last bonus), not one total. Unset reference members such as
	/// rankings, rewards and crmItem stay null and counters stay zero, so check before use.
	/// clearGrade is a grade number, not a coin amount.
	/// </summary>
	public class STGameResult : Evrera.Net.BaseModel {

		////////////////////////////////
		// 스테이지 결과 
		////////////////////////////////
		public STGameResult() {}

		/** 클리어 여부 */
		public bool cleared { get; set; }

		/** 점수 */
		public int score { get; set; }
		
		/** 캐릭터 점수 보너스 */
		public int characterScore { get; set; }

		/** 클리어 코인 */
		public int clearCoin { get; set; }

		/** 클리어 보너스 코인 */
		public int clearGradeCoin { get; set; }
		
		/** 캐릭터 정밀도 코인 */
		public int characterCoin { get; set; }

		/** 클리어 보너스 등급 */
		public int clearGrade { get; set; }

		/** 첫 클리어 여부 */
		public bool firstClear { get; set; }

		/** 월드 최초 클리어 보상 */
		public STPrize[] worldClearRewards { get; set; }

		/** 최고기록 랭킹 */
		public STRanking bestRanking { get; set; }

		/** 근처랭킹 */
		public STRanking[] friendRankings { get; set; }

		/** 기능 효과 적용 전의 캐릭터 목록 */
		public STUserCharacter[] beforeLevelUpCharacters { get; set; }

		/** 마지막 보너스 코인 지급량 */
		public int lastBonusCoin { get; set; }

		/** 부스터 점수량 */
		public int boosterScore { get; set; }

		/** 퀘스트 보상 */
		public STPrize questReward { get; set; }

		/** 퀘스트 보상 교체 여부 */
		public bool questRewardReplaced { get; set; }
		
		/** 스테이지 보상. **/
		public STStageReward stageClearReward { get; set; }

		/** 신규 1위등록 여부 */ 
		public bool becameTopRanker { get; set; }

		/** 랭킹 1등 보상 */
		public STPrize topRankPrize { get; set; }

		/** 캐릭터 정보 */
		public STUserCharacter activeCharacter { get; set; }

		/** 나의 랭킹 */
		public STRanking myRanking { get; set; }

		/** 추월한 랭킹 */
		public STRanking passedRanking { get; set; }

		/** 시간 아이템 보상 */
		public STGoodsList[] timeRewards { get; set; } 

		/** 스테이지 완료 시 주어지는 보물상자 인덱스 */
		public STGoodsList treasureRandomBox { get; set; } 

		/** 스테이지 완료 3성을 기준으로 LTV 증대를 위해 부여하는 상품 */
		public STProduct crmItem { get; set; }

		/** 캐릭터 블록 수 정밀도 보너스 **/
		public int characterBlockCountCoin { get; set; }
	}
}
