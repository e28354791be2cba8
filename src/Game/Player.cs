using System;
using System.Collections.Generic;
using Api;

namespace Game
{
	/// <summary>
	/// The signed-in user's state for the whole session. m is the user's record as the server
	/// sends it; the other members keep what the screens read between requests. Replies are stored
	/// by the callers that receive them, and onLoadServiceInfo takes the parts that every reply may
	/// carry.
	/// </summary>
	public class Player
	{
		public enum ContinuePlayType
		{
			NONE,
			NOMAL,
			COOERATION
		}

		public enum CharacterState
		{
			NONE,
			STAGE
		}

		public static Player _instance = new Player();

		public static Player instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Player();
				}
				return _instance;
			}
		}

		public STUser m;

		public STGoodsList[] ownGoods;
		public STUserCharacter[] ownCharacters;
		public string pictureUrl;
		public string userCode;
		public bool appInReview;
		public int TotalBuyAmount;
		public long g_LastUpdateDtm;

		public STSajuProfile profile;
		public STSajuToday today;
		public STCouple coupleInfo;

		// 스테이지 진행
		public int[] clearGrades;
		public int lastPlayedStageNum;
		public int LastFailedStageNum;
		public int ContinuousFailedCount;
		public bool isContinuousPlay;
		public ContinuePlayType isContinueType;
		public bool autoUIStgaeReady;
		public bool haveShownCoopInvitation;

		// 퀘스트 월드 보상
		public STPrize questReward;
		public bool questRewardReplaced;
		public STGoodsList stageClearReward;

		// 상품
		public STProduct destinyNormalGoods;
		public STProduct destinyPremiumGoods;
		public STProduct sajuProfileEditGoods;
		public STProduct postMessageGoods;
		public STProduct[] limitedSales;

		public Dictionary<string, STAssetProduceInfo> assetProduceInfo;

		// 캐릭터
		public CharacterState charState;
		Dictionary<string, int> _charNextLevelRequires;
		Dictionary<string, int> _charNextLevelCoinRequires;
		Dictionary<string, float> _characterSkillFactor;

		// 리그
		public STUserMatch LeagueMyWeeklyRanking;
		public int matchRankingScore;
		Dictionary<MatchLeagueType, int> _leagueWin;

		public Player()
		{
			_init();
		}

		/// <summary>
		/// Back to a signed-out state, as after a logout or withdrawal.
		/// </summary>
		public void Reset()
		{
			_init();
		}

		void _init()
		{
			m = new STUser();

			ownGoods = new STGoodsList[0];
			ownCharacters = new STUserCharacter[0];
			pictureUrl = string.Empty;
			userCode = string.Empty;
			appInReview = false;
			TotalBuyAmount = 0;
			g_LastUpdateDtm = 0;

			profile = null;
			today = null;
			coupleInfo = null;

			clearGrades = new int[0];
			// -1: no stage played since the last world entry.
			lastPlayedStageNum = -1;
			LastFailedStageNum = 0;
			ContinuousFailedCount = 0;
			isContinuousPlay = false;
			isContinueType = ContinuePlayType.NONE;
			autoUIStgaeReady = false;
			haveShownCoopInvitation = false;
			firstClear = false;

			questReward = null;
			questRewardReplaced = false;
			stageClearReward = null;

			destinyNormalGoods = null;
			destinyPremiumGoods = null;
			sajuProfileEditGoods = null;
			postMessageGoods = null;
			limitedSales = new STProduct[0];

			assetProduceInfo = new Dictionary<string, STAssetProduceInfo>();

			charState = CharacterState.NONE;
			_charNextLevelRequires = new Dictionary<string, int>();
			_charNextLevelCoinRequires = new Dictionary<string, int>();
			_characterSkillFactor = new Dictionary<string, float>();

			LeagueMyWeeklyRanking = null;
			matchRankingScore = 0;
			_leagueWin = new Dictionary<MatchLeagueType, int>();
			foreach (MatchLeagueType type in Enum.GetValues(typeof(MatchLeagueType)))
			{
				_leagueWin[type] = 0;
			}
		}

		/// <summary>
		/// Kept with the result windows' copy in SharedQuestMapData, so a clear stored there is what
		/// the world maps read here.
		/// </summary>
		public bool firstClear
		{
			get { return SharedQuestMapData.instance.firstClear; }
			set { SharedQuestMapData.instance.firstClear = value; }
		}

		/// <summary>
		/// The sign-in choice is kept in LocalCache, so it survives a restart.
		/// </summary>
		public LoginType loginType
		{
			get { return LocalCache.instance.m.loginType; }
			set { LocalCache.instance.m.loginType = value; }
		}

		/// <summary>
		/// Takes the parts of a reply that describe the user: the server time, the user's record,
		/// owned goods, the profile with today's fortune, the game's meta information and, after a
		/// game, the quest and stage clear rewards for the world map.
		/// </summary>
		public void onLoadServiceInfo(Api.Response res)
		{
			if (res == null)
			{
				return;
			}

			if (res.lastUpdateDtm > 0)
			{
				g_LastUpdateDtm = res.lastUpdateDtm;
			}

			Api.Result result = res.result;
			if (result == null)
			{
				return;
			}

			if (result.user != null)
			{
				m = result.user;
				userCode = m.userCode;
			}
			if (result.ownGoods != null)
			{
				ownGoods = result.ownGoods;
			}
			if (result.ownCharacters != null)
			{
				ownCharacters = result.ownCharacters;
			}
			if (result.assetProduceInfo != null)
			{
				assetProduceInfo = result.assetProduceInfo;
			}
			if (result.ringMetas != null)
			{
				GameMetaData.instance.ringMetas = result.ringMetas;
			}
			if (result.leagueMyWeeklyRanking != null)
			{
				matchRankingScore = result.leagueMyWeeklyRanking.matchRanking.score;
			}
			if (result.limitedSales != null)
			{
				limitedSales = result.limitedSales;
			}
			if (result.characterMetas != null)
			{
				CharacterInspector.instance.setCharacterMetas(result.characterMetas);
			}
			if (result.productsMap != null && result.productsMap.TIME_EXTENDER != null)
			{
				ProductInspector.instance.SetTimeExtendedProductInfo(result.productsMap.TIME_EXTENDER);
			}
			if (result.userProfile != null)
			{
				profile = result.userProfile;
			}
			if (result.sajuToday != null)
			{
				today = result.sajuToday;
			}
			if (result.characterSpinWeights != null)
			{
				MetaInfoInspector.Instance._characterSpinWeights = result.characterSpinWeights;
			}
			if (result.itemSpinWeights != null)
			{
				MetaInfoInspector.Instance._itemSpinWeights = result.itemSpinWeights;
			}
			if (result.reviewStageNum > 0)
			{
				MetaInfoInspector.Instance.reviewStageNum = result.reviewStageNum;
			}
			if (result.postMessageGoods != null)
			{
				postMessageGoods = result.postMessageGoods;
			}
			if (result.sajuProfileEditGoods != null)
			{
				sajuProfileEditGoods = result.sajuProfileEditGoods;
			}
			if (result.destinyNormalGoods != null)
			{
				destinyNormalGoods = result.destinyNormalGoods;
				destinyPremiumGoods = result.destinyPremiumGoods;
			}
			if (result.gameResult != null)
			{
				questReward = result.gameResult.questReward;
				questRewardReplaced = result.gameResult.questRewardReplaced;
				stageClearReward = result.gameResult.stageClearReward;
			}
		}

		#region 재화
		/// <summary>
		/// The owned entry of a goods type, or null when none is owned.
		/// </summary>
		public STGoodsList FindGoods(string goodsType)
		{
			if (ownGoods == null)
			{
				return null;
			}

			for (int i = 0; i < ownGoods.Length; ++i)
			{
				if (ownGoods[i] != null && ownGoods[i].goodsType == goodsType)
				{
					return ownGoods[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 0 when none is owned.
		/// </summary>
		public int getOwnGoodsAmount(string goodsType)
		{
			STGoodsList goods = FindGoods(goodsType);
			if (goods == null)
			{
				return 0;
			}
			return goods.amount;
		}

		/// <summary>
		/// The owned coupon of the kind, or null when there is none left. A kind whose goods type is
		/// not known here never counts as owned.
		/// </summary>
		public STGoodsList GetOwnCoupon(CouponItemType type)
		{
			string goodsType = _couponGoodsType(type);
			if (string.IsNullOrEmpty(goodsType))
			{
				return null;
			}

			STGoodsList goods = FindGoods(goodsType);
			if (goods == null || goods.amount <= 0)
			{
				return null;
			}
			return goods;
		}

		static string _couponGoodsType(CouponItemType type)
		{
			switch (type)
			{
				case CouponItemType.Coupon_PremiumGacha:
					// 무료 소환권
					return "IT8006";
				case CouponItemType.Coupon_NormalTimeExtend:
					return ItemCode.Coupon_NormalTimeExtend;
				case CouponItemType.Coupon_PremiumTimeExtend:
					return ItemCode.Coupon_PremiumTimeExtend;
				case CouponItemType.Coupon_NormalTurnExtend:
					return ItemCode.Coupon_NormalTurnExtend;
				case CouponItemType.Coupon_PremiumTurnExtend:
					return ItemCode.Coupon_PremiumTurnExtend;
			}
			return string.Empty;
		}
		#endregion

		#region 캐릭터
		/// <summary>
		/// The owned character that m.activeCharacter names, or null.
		/// </summary>
		public STUserCharacter GetActiveCharacter()
		{
			if (ownCharacters == null)
			{
				return null;
			}

			for (int i = 0; i < ownCharacters.Length; ++i)
			{
				if (ownCharacters[i] != null && ownCharacters[i].character == m.activeCharacter)
				{
					return ownCharacters[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Takes the enum name ("CHARACTER_5") or the number ("5"). Null when not owned.
		/// </summary>
		public STUserCharacter GetFindCharacter(string strCharacterCode)
		{
			if (ownCharacters == null || string.IsNullOrEmpty(strCharacterCode))
			{
				return null;
			}

			string key = _characterKey(strCharacterCode);
			for (int i = 0; i < ownCharacters.Length; ++i)
			{
				if (ownCharacters[i] != null && ((int)ownCharacters[i].character).ToString() == key)
				{
					return ownCharacters[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Single play uses one slot, the active character; any other slot is empty.
		/// </summary>
		public STUserCharacter getSingleCharacter(int nSlot)
		{
			if (nSlot != 0)
			{
				return null;
			}
			return GetActiveCharacter();
		}

		/// <summary>
		/// The server keys these tables by the character's number as a string ("5"). Codes given as
		/// the enum name are turned into that number.
		/// </summary>
		static string _characterKey(string strCharacterCode)
		{
			int nCharacter;
			if (int.TryParse(strCharacterCode, out nCharacter))
			{
				return strCharacterCode;
			}

			EnumCharacter eCharacter;
			if (Enum.TryParse<EnumCharacter>(strCharacterCode, out eCharacter))
			{
				return ((int)eCharacter).ToString();
			}
			return strCharacterCode;
		}

		public void SetCharNextLevelRequires(Dictionary<string, int> requires)
		{
			if (requires == null)
			{
				return;
			}
			foreach (KeyValuePair<string, int> pair in requires)
			{
				SetCharNextLevelRequires(pair.Key, pair.Value);
			}
		}

		public void SetCharNextLevelRequires(string strCharacterCode, int require)
		{
			_charNextLevelRequires[_characterKey(strCharacterCode)] = require;
		}

		/// <summary>
		/// -1 means there is no further level, and it is also what an unknown character gives.
		/// </summary>
		public int GetCharNextLevelRequires(string strCharacterCode)
		{
			int require;
			if (_charNextLevelRequires.TryGetValue(_characterKey(strCharacterCode), out require))
			{
				return require;
			}
			return -1;
		}

		public void SetCharNextLevelCoinRequires(Dictionary<string, int> requires)
		{
			if (requires == null)
			{
				return;
			}
			foreach (KeyValuePair<string, int> pair in requires)
			{
				SetCharNextLevelCoinRequires(pair.Key, pair.Value);
			}
		}

		public void SetCharNextLevelCoinRequires(string strCharacterCode, int require)
		{
			_charNextLevelCoinRequires[_characterKey(strCharacterCode)] = require;
		}

		/// <summary>
		/// -1 when the character's price is not known.
		/// </summary>
		public int GetCharnextLevelCoinRequires(string strCharacterCode)
		{
			int require;
			if (_charNextLevelCoinRequires.TryGetValue(_characterKey(strCharacterCode), out require))
			{
				return require;
			}
			return -1;
		}

		public void SetCharacterSkillFactor(Dictionary<string, float> factors)
		{
			if (factors == null)
			{
				return;
			}
			foreach (KeyValuePair<string, float> pair in factors)
			{
				SetCharacterSkillFactor(pair.Key, pair.Value);
			}
		}

		public void SetCharacterSkillFactor(string strCharacterCode, float factor)
		{
			_characterSkillFactor[_characterKey(strCharacterCode)] = factor;
		}

		/// <summary>
		/// 1 (no change) when the character's factor is not known.
		/// </summary>
		public float GetCharacterSkillFactor(string strCharacterCode)
		{
			float factor;
			if (_characterSkillFactor.TryGetValue(_characterKey(strCharacterCode), out factor))
			{
				return factor;
			}
			return 1.0f;
		}

		public float GetCharacterSkillFactor(EnumCharacter eCharacter)
		{
			return GetCharacterSkillFactor(((int)eCharacter).ToString());
		}
		#endregion

		#region 리그
		/// <summary>
		/// Wins this week by league type. Every league type is present.
		/// </summary>
		public Dictionary<MatchLeagueType, int> GetLeagueWin
		{
			get { return _leagueWin; }
		}

		public void SetLeagueWinCnt(MatchLeagueType type, int nWin)
		{
			_leagueWin[type] = nWin;
		}
		#endregion
	}
}
