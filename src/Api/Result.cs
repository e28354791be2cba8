/*
 * Holds, as get/set properties, every field that any server reply may carry, grouped by area under
 * section headings: user, meta data, characters, shop, stages, rewards, missions, post box,
 * friends, rankings, and match and league. No member depends on another, and nothing here checks
 * which members belong together. A route's reader therefore has to know which members its route
 * sends. Arrays, lists and dictionaries that were not sent are null, not empty, so a reader tests
 * them before it loops.
 */
using System.Collections.Generic;

namespace Api {
	/// <summary>
	/// Payload of a server reply (Response.result). Each route fills only the members it answers
	/// with; the others stay null or zero.
	/// </summary>
	public class Result : Evrera.Net.BaseModel {
		/// <summary>
		/// Parameterless and empty, so a deserializer can build the object and then set each
		/// property it finds in the reply.
		/// </summary>
		public Result() {}

		////////////////////////////////
		// 유저
		////////////////////////////////
		public STUser user { get; set; }
		public STSajuProfile userProfile { get; set; }
		public STSajuToday sajuToday { get; set; }
		/// <summary>
		/// Each entry pairs an item-table code in goodsType, such as "IT9002", with its amount.
		/// </summary>
		public STGoodsList[] ownGoods { get; set; }
		public STUserCharacter[] ownCharacters { get; set; }
		public STRingMeta[] ringMetas { get; set; }
		public STUserPart[] ownParts { get; set; }
		public STCouple couple { get; set; }
		public string[] clearTutorials { get; set; }
		/// <summary>
		/// An int reads 0 both when the reply sent 0 and when it sent nothing. The same holds for
		/// every int, long, float and bool member below, so only the route tells the two cases
		/// apart.
		/// </summary>
		public int availableMaxStage { get; set; }
		public int[] clearGrades { get; set; }
		public int iapBuyAmount { get; set; }

		////////////////////////////////
		// 메타 정보
		////////////////////////////////
		public List<STProbData<string>> characterSpinWeights { get; set; }
		public List<STPrizeProb> itemSpinWeights { get; set; }
		public int reviewStageNum { get; set; }

		////////////////////////////////
		// 캐릭터
		////////////////////////////////
		public Dictionary<string, STCharacterMeta> characterMetas { get; set; }
		public Dictionary<string, float> characterSkillFactor { get; set; }
		public Dictionary<string, int> characterNextLevelRequires { get; set; }
		public Dictionary<string, int> nextLevelCoinRequires { get; set; }
		public STUserCharacter levelUpCharacter { get; set; }
		public STUserCharacter[] spinCharacters { get; set; }
		public STGradeMaterial[] gradeMaterials { get; set; }
		public Dictionary<string, int[]> characterCollectionMetas { get; set; }
		public Dictionary<string, STGoodsList[]> characterCollectionRewards { get; set; }
		public STGoodsList[] characterCollectionRewarded { get; set; }
		public string[] rewardedCharacterCollections { get; set; }
		public STGoodsList[] produceGoods { get; set; }
		public Dictionary<string, STAssetProduceInfo> assetProduceInfo { get; set; }

		////////////////////////////////
		// 상점
		////////////////////////////////
		public STProductsMap productsMap { get; set; }
		/// <summary>
		/// These are flat arrays. productsMap above holds STProduct arrays split into named
		/// categories instead, with null for any category the reply left out.
		/// </summary>
		public STProduct[] products { get; set; }
		public STProduct[] giftProducts { get; set; }
		/// <summary>
		/// Each of these four is a single product rather than a list. Its price, discountedPrice
		/// and purchaseMethod (a Http.PURCHASE_METHODS value) give what one purchase of it costs
		/// and how it is paid.
		/// </summary>
		public STProduct postMessageGoods { get; set; }
		public STProduct sajuProfileEditGoods { get; set; }
		public STProduct destinyNormalGoods { get; set; }
		public STProduct destinyPremiumGoods { get; set; }
		public STSpecialSale[] specialSales { get; set; }
		public STProduct[] limitedSales { get; set; }
		public long dailyShopEndDtm { get; set; }
		public STPurchaseResults[] purchaseResults { get; set; }
		public string payStatus { get; set; }
		public string payId { get; set; }
		public string transactionId { get; set; }
		public STTreasureBoxInfo treasureBoxInfo { get; set; }
		/// <summary>
		/// An STPrize gives goodsType and amount. If its character is anything other than
		/// CHAR.CH1001 (EnumCharacter.NONE), the prize is that character instead.
		/// </summary>
		public STPrize treasureBoxReward { get; set; }

		////////////////////////////////
		// 스테이지
		////////////////////////////////
		public STPlayMap playMap { get; set; }
		/// <summary>
		/// Same type as playMap. convertBlocks is filled by the client from blocks and pairs, so it
		/// is not part of what the reply sets.
		/// </summary>
		public STPlayMap stageInfo { get; set; }
		public List<STPlayMap> stageInfos { get; set; }
		public STBossStageInfo bossPlayMap { get; set; }
		public STBossStageInfo bossStageInfo { get; set; }
		public STStageStatus stageStatus { get; set; }
		public STGameStartResult gameStartResult { get; set; }
		public STGameResult gameResult { get; set; }
		/// <summary>
		/// Its create and end are server milliseconds, so the time left is end minus the current
		/// server time. For example, an end 90,000 ms past now leaves 90 seconds.
		/// </summary>
		public STQuestWorld questWorld { get; set; }
		public STStageReward[] stageClearRewards { get; set; }
		public Dictionary<string, STGameFriend[]> friendsLocations { get; set; }
		public STEveryDayWorld[] everyDayWorlds { get; set; }
		public int bingoEntranceCoin { get; set; }
		public STMatchRankingReward[] bingoRewards { get; set; }
		public STCompetitionResult bingoResult { get; set; }

		////////////////////////////////
		// 보상
		////////////////////////////////
		public STPrize adReward { get; set; }
		public int adMaxCount { get; set; }
		public int adTodayCount { get; set; }
		/// <summary>
		/// Each prize in these lists reads by the same character rule as treasureBoxReward.
		/// </summary>
		public List<STPrize> itemSpinPrize { get; set; }
		public List<STPrize> itemSpinPrize2 { get; set; }
		public STGoodsList[] facebookLinkRewards { get; set; }
		public int referCount { get; set; }
		public int lastRecvReferCount { get; set; }
		public STReferReward[] referRewards { get; set; }
		public STGoodsList[] referRewarded { get; set; }

		////////////////////////////////
		// 미션
		////////////////////////////////
		public STAchieve[] achieveList { get; set; }
		public STAchieve achieveAllClear { get; set; }
		public Dictionary<string, STGoodsList[]> achieveRewards { get; set; }
		public STGoodsList[] achieveRewarded { get; set; }
		public int lastRewardedAchieveProgress { get; set; }
		public STDailyQuest[] dailyQuests { get; set; }
		public STDailyQuest dailyQuestAllClear { get; set; }
		public long dailyQuestResetRemainSeconds { get; set; }

		////////////////////////////////
		// 우편함
		////////////////////////////////
		public STPost[] posts { get; set; }
		/// <summary>
		/// Same STPrize shape, so a post reward can be either goods or a character by that rule.
		/// </summary>
		public STPrize[] postRewards { get; set; }

		////////////////////////////////
		// 친구
		////////////////////////////////
		public STGameFriend[] gameFriends { get; set; }
		public STGameFriend gameFriendProfile { get; set; }
		public STGameFriend findUser { get; set; }
		public STGameFriend acceptedGameFriend { get; set; }
		public STGameFriend destiny { get; set; }
		public STGameFriend[] friendRequestedUsers { get; set; }
		public STGameFriend[] recommendFriends { get; set; }
		public STGameFriend[] recommendPopular { get; set; }
		public STRingRequest[] ringRequests { get; set; }

		////////////////////////////////
		// 랭킹
		////////////////////////////////
		public STRanking[] starRanking { get; set; }
		public STRanking[] globalStarRanking { get; set; }
		public STRanking globalMyRanking { get; set; }
		public long nextRewardTimestamp { get; set; }
		public long nextRewardRemainSec { get; set; }

		////////////////////////////////
		// 매치 / 리그
		////////////////////////////////
		public STMatchJoinToken matchJoinToken { get; set; }
		/// <summary>
		/// As with every other member, a match route that sends only some of these leaves the rest
		/// at null or 0. For example, a reply with leagueWin but no leagueWinRewards still reads
		/// leagueWinRewards as null.
		/// </summary>
		public STMatchStartResult matchStartResult { get; set; }
		public STMatchResult matchResult { get; set; }
		public STFriendUserMatch[] matchFriendRankings { get; set; }
		public int leagueWin { get; set; }
		public STLeagueWinReward[] leagueWinRewards { get; set; }
		public STLeagueWinReward leagueWinRewarded { get; set; }
		public STMatchRankingReward[] leagueWeeklyRewards { get; set; }
		public int leagueWinScore { get; set; }
		public int leagueLoseScore { get; set; }
		public long nextLeagueRemainSec { get; set; }
		public STUserMatch leagueMyWeeklyRanking { get; set; }
		public STMatchRanking leagueMyRanking { get; set; }
		public STUserMatch[] leagueScoreRankings { get; set; }
		public STUserMatch leagueScoreMyRanking { get; set; }
		public STUserMatch[] normalLeagueRankings { get; set; }
		public STUserMatch normalLeagueMyRanking { get; set; }
		public STUserMatch[] premiumLeagueRankings { get; set; }
		public STUserMatch premiumLeagueMyRanking { get; set; }
		public STEvent normalLeagueEvent { get; set; }
		public int leagueStartCoin { get; set; }
		public int leagueStartHeart { get; set; }
		public int leagueNormalStartCoin { get; set; }
		public int leaguePremiumStartHeart { get; set; }
		public int heartMatch { get; set; }
		public int todayLeagueCount { get; set; }
		public int maxTodayLeagueCount { get; set; }
		public int todayLeagueNormalCount { get; set; }
		public int maxTodayLeagueNormalCount { get; set; }
		public int todayLeaguePremiumCount { get; set; }
		public int maxTodayLeaguePremiumCount { get; set; }
	}
}
