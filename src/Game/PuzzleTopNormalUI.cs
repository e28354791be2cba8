/*
 * Extends the PvP top panel with star hurdles on the time bar, a rope mission board, a
 * remaining-tries counter and a remaining-user counter. Initialize must run first: it finds every
 * child, hides the optional parts and resets the star state, and it reads the time bar that the
 * base Initialize has just found. SetHurdles then places three hurdles along the bar and stores
 * their times. Each SetTime call compares the remaining time with those times and greys the stars
 * that can no longer be earned.
 */
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Top panel for normal stages and the types that share it (co-op normal, competition): the
	/// PvP panel's tile counts and time bar, plus the bar's three star hurdles, the rope mission,
	/// the remaining tries of the infinity-time stages and the remaining users of a competition.
	/// </summary>
	public class PuzzleTopNormalUI : PuzzleTopPvPUI
	{
		private const string SPRITE_NAME_STAR_GOLD = "ic_star_level";
		private const string SPRITE_NAME_STAR_GRAY = "ic_star_level_g";

		private UILabel m_textRemainUser;
		private UILabel m_textRemainCount;

		private UISpriteObject m_spriteRemainTimeProgress;

		private UISpriteObject m_spriteHurdle1;
		private UISpriteObject m_spriteHurdle2;
		private UISpriteObject m_spriteHurdle3;

		private UISprite m_spriteStar1;
		private UISprite m_spriteStar2;
		private UISprite m_spriteStar3;

		private Transform m_tnsRemainUser;
		private Transform m_tnsInfinityTime;
		private CompoRopeMission m_ropeMission;

		/// <summary>
		/// Set once a star has been greyed, so each star turns grey at most once per Initialize.
		/// </summary>
		private bool m_isUnderHurdle1 = false;
		private bool m_isUnderHurdle2 = false;
		private bool m_isUnderHurdle3 = false;

		/// <summary>
		/// Remaining-time thresholds in seconds below which star 1, 2 or 3 is lost; all zero means
		/// the stage has no hurdles.
		/// </summary>
		private float m_rating1 = 0f;
		private float m_rating2 = 0f;
		private float m_rating3 = 0f;

		public override void Initialize()
		{
			// Runs first because m_spriteTimeBar, which the searches below start from, is found by
			// the base class.
			base.Initialize();

			m_isUnderHurdle1 = false;
			m_isUnderHurdle2 = false;
			m_isUnderHurdle3 = false;

			m_rating1 = 0f;
			m_rating2 = 0f;
			m_rating3 = 0f;

			m_spriteRemainTimeProgress = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spRemainTimeProgress");

			m_spriteHurdle1 = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spHurdle1");
			m_spriteHurdle2 = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spHurdle2");
			m_spriteHurdle3 = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spHurdle3");

			m_spriteStar1 = Finder.findChild<UISprite>(m_spriteHurdle1.transform, "spStar");
			m_spriteStar2 = Finder.findChild<UISprite>(m_spriteHurdle2.transform, "spStar");
			m_spriteStar3 = Finder.findChild<UISprite>(m_spriteHurdle3.transform, "spStar");

			// Every star starts gold; SetTime only ever turns them grey.
			m_spriteStar1.spriteName = SPRITE_NAME_STAR_GOLD;
			m_spriteStar2.spriteName = SPRITE_NAME_STAR_GOLD;
			m_spriteStar3.spriteName = SPRITE_NAME_STAR_GOLD;

			m_tnsRemainUser = Finder.findChild<Transform>(transform, "RemainUser");
			m_textRemainUser = Finder.findChild<UILabel>(m_tnsRemainUser, "textRemainUser");
			// The optional parts start hidden; SetGameTypeUI or SetRemainUserCount shows the ones
			// the stage needs.
			m_tnsRemainUser.gameObject.SetActive(false);

			m_tnsInfinityTime = Finder.findChild<Transform>(transform, "InfinityTime");
			m_textRemainCount = Finder.findChild<UILabel>(m_tnsInfinityTime, "textRemainCount");
			m_tnsInfinityTime.gameObject.SetActive(false);

			m_ropeMission = Finder.findChild<CompoRopeMission>(transform, "RopeMission/spMission");
			m_ropeMission.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the parts that belong to the sub type: the rope mission board for the rope stages
		/// and the remaining tries for the infinity-time stages. Competition shows the user count.
		/// </summary>
		public void SetGameTypeUI(GameType _type, StageIngameType _subType)
		{
			// Only Competition shows the user count; any other type hides it, even if it was shown
			// before.
			m_tnsRemainUser.gameObject.SetActive(_type == GameType.Competition);

			switch (_subType)
			{
				case StageIngameType.Type_GetRope:
					m_ropeMission.gameObject.SetActive(true);
					m_ropeMission.InitMissionSlot(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetMissionRopeBlock(), 60f);
					break;
				case StageIngameType.Type_InfinityTime:
					m_tnsInfinityTime.gameObject.SetActive(true);
					// The counter starts at the scene's total of allowed fails.
					SetInfinityTimeGameRemainCount(SingletonMonoDispatchObject<ScenePuzzle>.Instance.TotalFailAllowedNum);
					break;
				default:
					break;
			}
		}

		public void OpenTopNormalUI()
		{
			OpenTopPVPUI();
		}

		public void CloseTopNormalUI()
		{
			CloseTopPVPUI();
		}

		public void BreakRopeBlock(int nBlockID)
		{
			m_ropeMission.SetClearMissionBlock(nBlockID);
		}

		public void SetInfinityTimeGameRemainCount(int nRemainCount)
		{
			// Negative counts show as 0.
			m_textRemainCount.text = Mathf.Max(0, nRemainCount).ToString();
		}

		public void SetRemainUserCount(int _remainUserCount, int _totalUserCount, bool _visible)
		{
			// The visible flag is applied on every call, so passing false hides the counter while
			// its text is still updated.
			m_tnsRemainUser.gameObject.SetActive(_visible);
			m_textRemainUser.text = string.Format("{0}/{1}", _remainUserCount, _totalUserCount);
		}

		public override void SetTime(float _currentTime, float _limitTime, bool _useProgressBar = true)
		{
			// The base class fills the bar and the seconds label before the stars are checked.
			base.SetTime(_currentTime, _limitTime, _useProgressBar);

			// The else-if chain greys at most one star per call and checks star 3 first, whose
			// threshold is the highest when _starPos3 is smaller than _starPos2. With thresholds
			// 50, 40 and 0.1, a call at 35 s greys star 3 and the next call greys star 2.
			if (m_isUnderHurdle3.Equals(false) && (_currentTime < m_rating3))
			{
				m_isUnderHurdle3 = true;
				m_spriteStar3.spriteName = SPRITE_NAME_STAR_GRAY;
			}
			else if (m_isUnderHurdle2.Equals(false) && (_currentTime < m_rating2))
			{
				m_isUnderHurdle2 = true;
				m_spriteStar2.spriteName = SPRITE_NAME_STAR_GRAY;
			}
			else if (m_isUnderHurdle1.Equals(false) && (_currentTime < m_rating1))
			{
				m_isUnderHurdle1 = true;
				m_spriteStar1.spriteName = SPRITE_NAME_STAR_GRAY;
			}
		}

		public void SetHurdles(float _timeLimit, float _starPos2 = 0f, float _starPos3 = 0f)
		{
			// Both star positions at zero mean no hurdles: the thresholds become zero, which
			// SetTime's checks never pass for a non-negative time, and all three hurdles are
			// hidden.
			if (_starPos2.Equals(0f) && _starPos3.Equals(0f))
			{
				m_rating1 = 0f;
				m_rating2 = 0f;
				m_rating3 = 0f;

				m_spriteHurdle1.visible = false;
				m_spriteHurdle2.visible = false;
				m_spriteHurdle3.visible = false;
			}
			else
			{
				// Star 1 is lost only when the time is nearly out, below 0.1 s. Stars 2 and 3 are
				// lost once more seconds than their positions have passed: a 60 s limit with
				// positions 20 and 10 gives thresholds 40 and 50.
				m_rating1 = 0.1f;
				m_rating2 = _timeLimit - _starPos2;
				m_rating3 = _timeLimit - _starPos3;

				// Each threshold as a fraction of the limit: 40 of 60 gives about 0.667.
				float nRate1 = m_rating1 / _timeLimit;
				float nRate2 = m_rating2 / _timeLimit;
				float nRate3 = m_rating3 / _timeLimit;

				Vector3 hurde1Pos = m_spriteHurdle1.transform.localPosition;
				// A hurdle's x is the progress sprite's x plus that fraction of its width, so with
				// a width of 300 a fraction of 0.667 puts it 200 along the bar; y and z are kept.
				hurde1Pos.x = m_spriteRemainTimeProgress.transform.localPosition.x + m_spriteRemainTimeProgress.Width * nRate1;

				Vector3 hurde2Pos = m_spriteHurdle2.transform.localPosition;
				hurde2Pos.x = m_spriteRemainTimeProgress.transform.localPosition.x + m_spriteRemainTimeProgress.Width * nRate2;

				Vector3 hurde3Pos = m_spriteHurdle3.transform.localPosition;
				hurde3Pos.x = m_spriteRemainTimeProgress.transform.localPosition.x + m_spriteRemainTimeProgress.Width * nRate3;

				m_spriteHurdle1.transform.localPosition = hurde1Pos;
				m_spriteHurdle2.transform.localPosition = hurde2Pos;
				m_spriteHurdle3.transform.localPosition = hurde3Pos;
			}
		}
	}
}
