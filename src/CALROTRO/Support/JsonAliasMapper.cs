/*
 * Turns compact JSON whose property names are short aliases into JSON with full property names,
 * then deserializes it with LitJson. The static constructor runs once, before the first use of any
 * member. It registers LitJson importers that turn integer values into DateTime and long fields,
 * and it fills a table that maps each quoted alias to its quoted full name. ToObject copies the
 * input into a StringBuilder, runs one textual Replace per table entry, and hands the rewritten
 * text to JsonMapper.ToObject. The remaining static helpers are conversion functions, three of
 * which back the registered importers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

namespace CALROTRO.Support
{
	/// <summary>
	/// Json alias mapper.
	/// </summary>
	public static class JsonAliasMapper
	{
		/// <summary>
		/// Keys and values both include the surrounding double quotes, so a replacement only hits a
		/// complete quoted token, never a fragment inside a longer name. The table is filled only
		/// by the static constructor and read only by ToObject.
		/// </summary>
		private static Dictionary<string, string> aliasDic;


		/// <summary>
		/// Runs once, before the first access to any member of this class, so the importers below
		/// are in place by the time ToObject first calls JsonMapper. Code that calls JsonMapper
		/// directly before this class is touched gets none of these conversions. If any Add below
		/// repeated a key, Dictionary.Add would throw ArgumentException, and every later use of the
		/// class would fail with a TypeInitializationException.
		/// </summary>
		static JsonAliasMapper()
		{
			
			// These are registered on LitJson's static JsonMapper, so they apply to every
			// deserialization through it, not only those started here. A JSON integer read into a
			// DateTime field is treated as a tick count.
			JsonMapper.RegisterImporter<int, DateTime>((ImporterFunc<int, DateTime>)JsonAliasMapper.intToDateTime );
			JsonMapper.RegisterImporter<long, DateTime>((ImporterFunc<long, DateTime>)JsonAliasMapper.longToDateTime );
			// Lets a JSON number that LitJson reads as an int be assigned to a long field.
			JsonMapper.RegisterImporter<int, long>(     (ImporterFunc<int, long>)JsonAliasMapper.intToLong );
			
			aliasDic = new Dictionary<string, string>();
			
			// Each entry maps an alias, quotes included, to the full name; for example {"amt":5}
			// becomes {"amount":5} after ToObject.
			aliasDic.Add( "\"adv\"", "\"adventureModeProfile\"" );
			aliasDic.Add( "\"amt\"", "\"amount\"" );
			aliasDic.Add( "\"anm\"", "\"atlasName\"" );
			aliasDic.Add( "\"asg\"", "\"activeStage\"" );
			aliasDic.Add( "\"atk\"", "\"accessToken\"" );
			aliasDic.Add( "\"atv\"", "\"active\"" );
			aliasDic.Add( "\"awd\"", "\"activeWorld\"" );
			aliasDic.Add( "\"avl\"", "\"available\"" );
			aliasDic.Add( "\"apt\"", "\"activePets\"" );
			aliasDic.Add( "\"bam\"", "\"bonusAmount\"" );
			aliasDic.Add( "\"bbt\"", "\"blackBombTime\"" );
			aliasDic.Add( "\"bga\"", "\"bundleGoodsAmount\"" );
			aliasDic.Add( "\"bgn\"", "\"begin\"" );
			aliasDic.Add( "\"bgt\"", "\"bundleGoodsType\"" );
			aliasDic.Add( "\"bft\"", "\"baseFactor\"" );
			aliasDic.Add( "\"bld\"", "\"blindItem\"" );
			aliasDic.Add( "\"bmg\"", "\"bonusStageHeartMileage\"" );
			aliasDic.Add( "\"bnm\"", "\"bundleName\"" );
			aliasDic.Add( "\"brk\"", "\"bestRanking\"" );
			aliasDic.Add( "\"brt\"", "\"bonusRate\"" );
			aliasDic.Add( "\"bsp\"", "\"bonusStagePlayable\"" );
			aliasDic.Add( "\"bsx\"", "\"bonusStageExpired\"" );
			aliasDic.Add( "\"btr\"", "\"becameTopRanker\"" );
			aliasDic.Add( "\"acq\"", "\"acqusitions\"" );
			aliasDic.Add( "\"ccn\"", "\"clearCoin\"" );
			aliasDic.Add( "\"cgc\"", "\"clearGradeCoin\"" );
			aliasDic.Add( "\"cgr\"", "\"clearGrade\"" );
			aliasDic.Add( "\"cgs\"", "\"clearGrades\"" );
			aliasDic.Add( "\"cks\"", "\"checksum\"" );
			aliasDic.Add( "\"cld\"", "\"continualLoginDays\"" );
			aliasDic.Add( "\"clr\"", "\"cleared\"" );
			aliasDic.Add( "\"cnm\"", "\"contentTextureName\"" );
			aliasDic.Add( "\"cpm\"", "\"couponPopupMessage\"" );
			aliasDic.Add( "\"tsp\"", "\"tutorialStep\"" );
			aliasDic.Add( "\"chn\"", "\"channel\"" );
			aliasDic.Add( "\"cnt\"", "\"count\"" );
			aliasDic.Add( "\"cod\"", "\"code\"" );
			aliasDic.Add( "\"col\"", "\"color\"" );
			aliasDic.Add( "\"cpb\"", "\"challengeWorldPlayableActiveStage\"" );
			aliasDic.Add( "\"cpn\"", "\"companion\"" );
			aliasDic.Add( "\"crc\"", "\"companionShareRewardCoin\"" );
			aliasDic.Add( "\"csr\"", "\"challengeStageClearReward\"" );
			aliasDic.Add( "\"ctt\"", "\"content\"" );
			aliasDic.Add( "\"cur\"", "\"currentParam\"" );
			aliasDic.Add( "\"cwr\"", "\"challengeWorldClearReward\"" );
			aliasDic.Add( "\"dmt\"", "\"dailyMissionType\"" );
			aliasDic.Add( "\"dnm\"", "\"displayName\"" );
			aliasDic.Add( "\"drt\"", "\"discountRate\"" );
			aliasDic.Add( "\"eac\"", "\"errorAction\"" );
			aliasDic.Add( "\"ehr\"", "\"enableHeartRequest\"" );
			aliasDic.Add( "\"ehs\"", "\"enableHeartSend\"" );
			aliasDic.Add( "\"ekr\"", "\"enableKeyRequest\"" );
			// Entries whose alias equals the full name, such as this one, leave the text
			// unchanged. No full name in the table equals a different alias, so the result does
			// not depend on the order in which the dictionary enumerates its entries.
			aliasDic.Add( "\"end\"", "\"end\"" );
			aliasDic.Add( "\"edm\"", "\"endDtm\"" );
			aliasDic.Add( "\"erb\"", "\"expRemovedBlocks\"" );
			aliasDic.Add( "\"etp\"", "\"eventType\"" );
			aliasDic.Add( "\"fcl\"", "\"firstClear\"" );
			aliasDic.Add( "\"fcn\"", "\"freeCoin\"" );
			aliasDic.Add( "\"fdm\"", "\"freeDiamond\"" );
			aliasDic.Add( "\"fht\"", "\"freeHeart\"" );
			aliasDic.Add( "\"fsp\"", "\"freeSpade\"" );
			aliasDic.Add( "\"frk\"", "\"friendRankings\"" );
			aliasDic.Add( "\"gep\"", "\"gainExp\"" );
			aliasDic.Add( "\"gfa\"", "\"goodsFreeAmount\"" );
			aliasDic.Add( "\"gfp\"", "\"gameFreezerPurchased\"" );
			aliasDic.Add( "\"gfr\"", "\"gameFriend\"" );
			aliasDic.Add( "\"gfs\"", "\"gameFriends\"" );
			aliasDic.Add( "\"glt\"", "\"goodsList\"" );
			aliasDic.Add( "\"gmk\"", "\"gameKey\"" );
			aliasDic.Add( "\"goa\"", "\"gateOpenAvailable\"" );
			aliasDic.Add( "\"gpa\"", "\"goodsPaidAmount\"" );
			aliasDic.Add( "\"gpb\"", "\"gainPetBonusExp\"" );
			aliasDic.Add( "\"gpc\"", "\"giftPostCount\"" );
			aliasDic.Add( "\"gtp\"", "\"giftPurchased\"" );
			aliasDic.Add( "\"gts\"", "\"gatheredStars\"" );
			aliasDic.Add( "\"gty\"", "\"goodsType\"" );
			aliasDic.Add( "\"grd\"", "\"grade\"" );
			aliasDic.Add( "\"hdr\"", "\"hasNewDailyQuestReward\"" );
			aliasDic.Add( "\"hfp\"", "\"heartFreePassPeriod\"" );
			aliasDic.Add( "\"hfs\"", "\"heartFreePassRemainSec\"" );
			aliasDic.Add( "\"hmm\"", "\"hammerItem\"" );
			aliasDic.Add( "\"hnt\"", "\"hintItem\"" );
			aliasDic.Add( "\"hrs\"", "\"heartGenRemainSeconds\"" );
			aliasDic.Add( "\"hxd\"", "\"heartExtended\"" );
			aliasDic.Add( "\"ipc\"", "\"iapCount\"" );
			aliasDic.Add( "\"ipi\"", "\"iapProductId\"" );
			aliasDic.Add( "\"itm\"", "\"itemProducts\"" );
			aliasDic.Add( "\"ivc\"", "\"inviteCount\"" );
			aliasDic.Add( "\"ivt\"", "\"invited\"" );
			aliasDic.Add( "\"lfr\"", "\"lineFriend\"" );
			aliasDic.Add( "\"lfs\"", "\"lineFriends\"" );
			aliasDic.Add( "\"lft\"", "\"levelFactor\"" );
			aliasDic.Add( "\"lms\"", "\"limitedSales\"" );
			aliasDic.Add( "\"lnk\"", "\"link\"" );
			aliasDic.Add( "\"los\"", "\"lose\"" );
			aliasDic.Add( "\"lpf\"", "\"lineProfile\"" );
			aliasDic.Add( "\"lst\"", "\"limitedSaleType\"" );
			aliasDic.Add( "\"lsw\"", "\"lastStageInWorld\"" );
			aliasDic.Add( "\"lup\"", "\"levelUp\"" );
			aliasDic.Add( "\"lvl\"", "\"level\"" );
			aliasDic.Add( "\"lxp\"", "\"levelExp\"" );
			aliasDic.Add( "\"mch\"", "\"matchMode\"" );
			aliasDic.Add( "\"mck\"", "\"matchKey\"" );
			aliasDic.Add( "\"mcs\"", "\"maxClearedStage\"" );
			aliasDic.Add( "\"mgr\"", "\"matchGrade\"" );
			aliasDic.Add( "\"mkl\"", "\"matchSkills\"" );
			aliasDic.Add( "\"mgt\"", "\"masterGift\"" );
			aliasDic.Add( "\"mpa\"", "\"multiPlayAp\"" );
			aliasDic.Add( "\"mtc\"", "\"matchModeProfile\"" );
			aliasDic.Add( "\"mwr\"", "\"multiPlayWinningRate\"" );
			aliasDic.Add( "\"mwc\"", "\"multiPlayWinCount\"" );
			aliasDic.Add( "\"mlc\"", "\"multiPlayLooseCount\"" );
			aliasDic.Add( "\"mxp\"", "\"multiPlayXp\"" );
			aliasDic.Add( "\"mid\"", "\"mid\"" );
			aliasDic.Add( "\"mld\"", "\"monthlyLoginDays\"" );
			aliasDic.Add( "\"mne\"", "\"mine\"" );
			aliasDic.Add( "\"mpb\"", "\"matchPlayableActiveStage\"" );
			aliasDic.Add( "\"mpr\"", "\"maxProgress\"" );
			aliasDic.Add( "\"mrb\"", "\"matchRemovableBlocks\"" );
			aliasDic.Add( "\"mrk\"", "\"matchRanking\"" );
			aliasDic.Add( "\"msg\"", "\"msg\"" );
			aliasDic.Add( "\"ngr\"", "\"nextGrade\"" );
			aliasDic.Add( "\"nld\"", "\"newUserLoginDays\"" );
			aliasDic.Add( "\"nlv\"", "\"nextLevel\"" );
			aliasDic.Add( "\"npa\"", "\"newPostArrived\"" );
			aliasDic.Add( "\"npp\"", "\"noticePop\"" );
			aliasDic.Add( "\"nsc\"", "\"normalPetSpinCoupon\"" );
			aliasDic.Add( "\"nso\"", "\"nextStageOpen\"" );
			aliasDic.Add( "\"odr\"", "\"orderId\"" );
			aliasDic.Add( "\"oga\"", "\"originalGoodsAmount\"" );
			aliasDic.Add( "\"opr\"", "\"originalPrice\"" );
			aliasDic.Add( "\"opy\"", "\"originalPriceYen\"" );
			// Matching includes the closing quote, so the shorter opy alias and this longer one do
			// not interfere: in {"opyIos":1} the quoted opy pattern finds no match because the
			// character after opy is I, not a quote.
			aliasDic.Add( "\"opyIos\"", "\"originalPriceYenIos\"" );
			aliasDic.Add( "\"opd\"", "\"originalPriceDollar\"" );
			aliasDic.Add( "\"opdIos\"", "\"originalPriceDollarIos\"" );
			aliasDic.Add( "\"opw\"", "\"originalPriceTwd\"" );
			aliasDic.Add( "\"opwIos\"", "\"originalPriceTwdIos\"" );
			aliasDic.Add( "\"opt\"", "\"ownPets\"" );
			aliasDic.Add( "\"ors\"", "\"gradeOneRequiredStars\"" );
			aliasDic.Add( "\"orw\"", "\"gradeOneRewards\"" );
			aliasDic.Add( "\"ost\"", "\"gradeOneRewardStatus\"" );
			aliasDic.Add( "\"pas\"", "\"postAttachments\"" );
			aliasDic.Add( "\"pad\"", "\"promotionApplied\"" );
			aliasDic.Add( "\"pat\"", "\"attachmentType\"" );
			aliasDic.Add( "\"pbt\"", "\"purpleBombTime\"" );
			aliasDic.Add( "\"pcd\"", "\"petCode\"" );
			aliasDic.Add( "\"pcn\"", "\"paidCoin\"" );
			aliasDic.Add( "\"pdm\"", "\"paidDiamond\"" );
			aliasDic.Add( "\"pet\"", "\"pet\"" );
			aliasDic.Add( "\"pgp\"", "\"productGroup\"" );
			aliasDic.Add( "\"pht\"", "\"paidHeart\"" );
			aliasDic.Add( "\"pid\"", "\"productId\"" );
			aliasDic.Add( "\"pis\"", "\"pruductIds\"" );
			aliasDic.Add( "\"plt\"", "\"probList\"" );
			aliasDic.Add( "\"pmd\"", "\"purchaseMethod\"" );
			aliasDic.Add( "\"pmf\"", "\"factor\"" );
			aliasDic.Add( "\"pod\"", "\"postId\"" );
			aliasDic.Add( "\"pop\"", "\"popupRequired\"" );
			aliasDic.Add( "\"prd\"", "\"product\"" );
			aliasDic.Add( "\"prg\"", "\"progress\"" );
			aliasDic.Add( "\"psc\"", "\"premiumPetSpinCoupon\"" );
			aliasDic.Add( "\"psn\"", "\"progressSplitCount\"" );
			aliasDic.Add( "\"psp\"", "\"paidSpade\"" );
			aliasDic.Add( "\"psr\"", "\"petScore\"" );
			aliasDic.Add( "\"pst\"", "\"pastParam\"" );
			aliasDic.Add( "\"ptc\"", "\"petCoin\"" );
			aliasDic.Add( "\"ptp\"", "\"promotionType\"" );
			aliasDic.Add( "\"ptt\"", "\"persistent\"" );
			aliasDic.Add( "\"pty\"", "\"postType\"" );
			aliasDic.Add( "\"qfc\"", "\"questWorldFirstCleared\"" );
			aliasDic.Add( "\"qmd\"", "\"questMapId\"" );
			aliasDic.Add( "\"qrt\"", "\"questWorldClearRewardType\"" );
			aliasDic.Add( "\"qga\"", "\"questWorldClearGoodsAmount\"" );
			aliasDic.Add( "\"qgt\"", "\"questWorldClearGoodsType\"" );
			aliasDic.Add( "\"qpb\"", "\"questWorldPlayableActiveStage\"" );
			aliasDic.Add( "\"rbl\"", "\"remainBlocks\"" );
			aliasDic.Add( "\"rbs\"", "\"removableBlocks\"" );
			aliasDic.Add( "\"rbt\"", "\"redBombTime\"" );
			aliasDic.Add( "\"rcv\"", "\"received\"" );
			aliasDic.Add( "\"rda\"", "\"rewardedAmount\"" );
			aliasDic.Add( "\"rde\"", "\"rewardExists\"" );
			aliasDic.Add( "\"rdm\"", "\"rewardAmount\"" );
			aliasDic.Add( "\"rdp\"", "\"rewardPet\"" );
			aliasDic.Add( "\"rdy\"", "\"ready\"" );
			aliasDic.Add( "\"rgd\"", "\"rewardGoodsType\"" );
			aliasDic.Add( "\"rgs\"", "\"randomGoods\"" );
			aliasDic.Add( "\"rgt\"", "\"rewardedGoodsType\"" );
			aliasDic.Add( "\"rkg\"", "\"ranking\"" );
			aliasDic.Add( "\"rkm\"", "\"receiveKakaoMsg\"" );
			aliasDic.Add( "\"rks\"", "\"rankings\"" );
			aliasDic.Add( "\"rku\"", "\"rankUp\"" );
			aliasDic.Add( "\"rlm\"", "\"recieveLineMsg\"" );
			aliasDic.Add( "\"rnk\"", "\"rank\"" );
			aliasDic.Add( "\"rte\"", "\"rate\"" );
			aliasDic.Add( "\"rpm\"", "\"recievePushMsg\"" );
			aliasDic.Add( "\"rrc\"", "\"rankupShareRewardCoin\"" );
			aliasDic.Add( "\"rsc\"", "\"remainSeconds\"" );
			aliasDic.Add( "\"rsn\"", "\"reason\"" );
			aliasDic.Add( "\"rst\"", "\"result\"" );
			aliasDic.Add( "\"rtp\"", "\"rewardType\"" );
			aliasDic.Add( "\"rwd\"", "\"levelUpRewards\"" );
			aliasDic.Add( "\"rxp\"", "\"relativeExp\"" );
			aliasDic.Add( "\"sad\"", "\"stageArriveReward\"" );
			aliasDic.Add( "\"sam\"", "\"subAmount\"" );
			aliasDic.Add( "\"sar\"", "\"stageArriveRewards\"" );
			aliasDic.Add( "\"scr\"", "\"score\"" );
			aliasDic.Add( "\"sdt\"", "\"sendDtm\"" );
			aliasDic.Add( "\"sfl\"", "\"shuffleItem\"" );
			aliasDic.Add( "\"sfp\"", "\"spadeFreePassPeriod\"" );
			aliasDic.Add( "\"sfs\"", "\"spadeFreePassRemainSec\"" );
			aliasDic.Add( "\"sgn\"", "\"stageNum\"" );
			aliasDic.Add( "\"sgt\"", "\"specialGift\"" );
			aliasDic.Add( "\"sgr\"", "\"spadeGenRemainSeconds\"" );
			aliasDic.Add( "\"sgs\"", "\"specialGifts\"" );
			aliasDic.Add( "\"sif\"", "\"stagesInfo\"" );
			aliasDic.Add( "\"skl\"", "\"skill\"" );
			aliasDic.Add( "\"skt\"", "\"skillType\"" );
			aliasDic.Add( "\"slh\"", "\"salesHour\"" );
			aliasDic.Add( "\"smg\"", "\"statusMessage\"" );
			aliasDic.Add( "\"snd\"", "\"sender\"" );
			aliasDic.Add( "\"snk\"", "\"sessionKey\"" );
			aliasDic.Add( "\"spf\"", "\"showProfile\"" );
			aliasDic.Add( "\"spr\"", "\"salePrice\"" );
			aliasDic.Add( "\"sps\"", "\"specialSales\"" );
			aliasDic.Add( "\"spy\"", "\"salePriceYen\"" );
			aliasDic.Add( "\"spd\"", "\"salePriceDollar\"" );
			aliasDic.Add( "\"spp\"", "\"secondPetSlotPurchased\"" );
			aliasDic.Add( "\"tpp\"", "\"thirdPetSlotPurchased\"" );
			aliasDic.Add( "\"spw\"", "\"salePriceTwd\"" );
			aliasDic.Add( "\"srs\"", "\"gradeThreeRequiredStars\"" );
			aliasDic.Add( "\"srt\"", "\"subRewardType\"" );
			aliasDic.Add( "\"srw\"", "\"gradeThreeRewards\"" );
			aliasDic.Add( "\"sst\"", "\"gradeThreeRewardStatus\"" );
			aliasDic.Add( "\"sta\"", "\"state\"" );
			aliasDic.Add( "\"sdm\"", "\"startDtm\"" );
			aliasDic.Add( "\"stp\"", "\"shopType\"" );
			aliasDic.Add( "\"str\"", "\"star\"" );
			aliasDic.Add( "\"stt\"", "\"start\"" );
			aliasDic.Add( "\"tag\"", "\"termsAgreed\"" );
			aliasDic.Add( "\"tbe\"", "\"timeBlockEnable\"" );
			aliasDic.Add( "\"tcn\"", "\"totalCoin\"" );
			aliasDic.Add( "\"tdm\"", "\"totalDiamond\"" );
			aliasDic.Add( "\"tga\"", "\"totalGoodsAmount\"" );
			aliasDic.Add( "\"tht\"", "\"totalHeart\"" );
			aliasDic.Add( "\"tit\"", "\"title\"" );
			aliasDic.Add( "\"tkn\"", "\"token\"" );
			aliasDic.Add( "\"tnm\"", "\"titleTextureName\"" );
			aliasDic.Add( "\"tot\"", "\"total\"" );
			aliasDic.Add( "\"trd\"", "\"topRankShareRewardDiamond\"" );
			aliasDic.Add( "\"typ\"", "\"type\"" );
			aliasDic.Add( "\"trs\"", "\"gradeTwoRequiredStars\"" );
			aliasDic.Add( "\"trw\"", "\"gradeTwoRewards\"" );
			aliasDic.Add( "\"tsd\"", "\"totalSpade\"" );
			aliasDic.Add( "\"tst\"", "\"gradeTwoRewardStatus\"" );
			aliasDic.Add( "\"tx1\"", "\"timeExtend10Coupon\"" );
			aliasDic.Add( "\"tx2\"", "\"timeExtend20Coupon\"" );
			aliasDic.Add( "\"umr\"", "\"userMatchRecords\"" );
			aliasDic.Add( "\"umt\"", "\"userMatch\"" );
			aliasDic.Add( "\"unm\"", "\"userNum\"" );
			aliasDic.Add( "\"upt\"", "\"userPet\"" );
			aliasDic.Add( "\"url\"", "\"pictureUrl\"" );
			aliasDic.Add( "\"vsn\"", "\"version\"" );
			aliasDic.Add( "\"win\"", "\"win\"" );
			aliasDic.Add( "\"wnm\"", "\"worldNum\"" );
			aliasDic.Add( "\"wnr\"", "\"winner\"" );
			aliasDic.Add( "\"woc\"", "\"worldOpenCoupon\"" );
			aliasDic.Add( "\"xpa\"", "\"expireAt\"" );
		}


		/// <summary>
		/// 해당데이터의 alias목록을 제거한 후 원형데이터로 맵핑한다.
		/// </summary>
		/// <typeparam name="T">데이터의 템플릿 형</typeparam>
		/// <param name="json">데이터</param>
		public static T ToObject<T>(string json)
		{
			// The rewrite works on a copy of the input text; a null json gives an empty builder
			// rather than an exception here.
			StringBuilder enAlias = new StringBuilder(json);

			// Each entry costs one full scan of the text, so the work grows with table size times
			// text length. The replacement is purely textual: any quoted string equal to an alias
			// is rewritten, whether it is a property name or a string value, e.g. {"typ":"amt"}
			// becomes {"type":"amount"}.
			foreach (KeyValuePair<string, string> kv in aliasDic)
			{
				enAlias.Replace(kv.Key, kv.Value);
			}
			// Deserialization sees full names for every alias in the table; names not in the table
			// reach LitJson unchanged.
			return JsonMapper.ToObject<T>(enAlias.ToString());
		}

		/// <summary>
		/// Importer for int values: widens the value to long and reuses the tick conversion. A JSON
		/// 10000000 becomes one second after DateTime.MinValue, since ticks are 100-nanosecond
		/// units, and int.MaxValue stays within about 214 seconds of it. A negative value makes the
		/// DateTime constructor throw ArgumentOutOfRangeException.
		/// </summary>
		public static DateTime intToDateTime( int value )
		{
			return longToDateTime( value );
		}

		/// <summary>
		/// Treats the value as a tick count from DateTime.MinValue with DateTimeKind.Unspecified,
		/// not as Unix seconds or milliseconds. Values below zero or above DateTime.MaxValue.Ticks
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public static DateTime longToDateTime( long value )
		{
			return new DateTime( value );
		}

		/// <summary>
		/// Parses an enum member name ignoring case, so "easy" and "EASY" give the same member.
		/// Enum.Parse also accepts numeric strings, returning that value even if no member declares
		/// it, and comma-separated names. Any failure, including null, an unknown name or a T that
		/// is not an enum, returns default(T). For an enum, that is the value 0.
		/// </summary>
		public static T StringToEnum<T> (string value)
		{
		    try
		    {
                return (T)Enum.Parse(typeof(T), value, true);
            }
            catch
		    {
		        // Callers cannot tell a failed parse from an input that names the zero-valued
		        // member.
		        return default(T);
		    }
		}

		/// <summary>
		/// Importer for int to long: the widening is implicit and cannot overflow.
		/// </summary>
		public static long intToLong( int value )
		{
			return value;
		}

		/// <summary>
		/// Any nonzero value, negatives included, gives true: -1 and 2 both map to true, and only 0
		/// maps to false. The static constructor does not register this as an importer.
		/// </summary>
		public static bool intToBool( int value )
		{
			return value == 0 ? false : true;
		}
	}
}
