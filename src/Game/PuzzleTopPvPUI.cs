/*
 * Drives the top panel shared by the match types. Initialize finds the tile labels, the time bar,
 * the clock icon and the time label, which every other method uses, so it must run first. The
 * panel slides in and out by tweening its local y. SetTime, which subclasses override, fills the
 * bar and the seconds label.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// Top panel for the PvP, team, co-op team and stage match types: tile counts and the time bar.
	/// </summary>
	public class PuzzleTopPvPUI : PuzzleTopBaseUI
	{
		protected const float constUI_POS_START = 860f;
		protected const float constUI_POS_END = 540f;
		protected const float constUI_ANI_TIME = 0.3f;

		protected UILabel m_textRemainTileCount;
		protected UILabel m_textPairedTilesCount;
		protected UILabel m_textRemainTime;

		protected UISpriteObject m_spriteTimeBar;
		protected UISpriteObject m_spriteClockIcon;

		public override void Initialize()
		{
			base.Initialize();

			m_textRemainTileCount = Finder.findChild<UILabel>(transform, "textRemainTile");
			m_textPairedTilesCount = Finder.findChild<UILabel>(transform, "textPairedTiles");

			m_spriteTimeBar = Finder.findChild<UISpriteObject>(transform, "spTimeBar");
			m_spriteClockIcon = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spClockIcon");
			m_textRemainTime = Finder.findChild<UILabel>(m_spriteTimeBar.transform, "textRemainTime");
		}

		public Vector3 GetClockIconPos()
		{
			return transform.localPosition + m_spriteTimeBar.transform.localPosition + m_spriteClockIcon.transform.localPosition;
		}

		public void OpenTopPVPUI()
		{
			// Tweens the panel's local y to 540 over 0.3 s; closing tweens it back to 860.
			transform.DOLocalMoveY(constUI_POS_END, constUI_ANI_TIME);
		}

		public void CloseTopPVPUI()
		{
			transform.DOLocalMoveY(constUI_POS_START, constUI_ANI_TIME);
		}

		public void SetRemainTileCount(int _count)
		{
			string countText = string.Format("/{0:00}", _count);

			Vector3 pos = m_textRemainTileCount.transform.localPosition;
			// Places the remaining-count label to the right of the paired-count label, with half
			// of each label's width plus 5 between their centres; the text is set after, e.g. 7 as
			// "/07".
			pos.x = m_textPairedTilesCount.transform.localPosition.x + m_textPairedTilesCount.width / 2 + m_textRemainTileCount.width / 2 + 5;
			m_textRemainTileCount.transform.localPosition = pos;

			m_textRemainTileCount.text = countText;
		}

		public void SetPairedTilesCount(int _count)
		{
			m_textPairedTilesCount.text = _count.ToString();
		}

		public virtual void SetTime(float _currentTime, float _limitTime, bool _useProgressBar = true)
		{
			if (_useProgressBar == true)
			{
				// The time is clamped to the limit before dividing, so the bar stays between 0 and
				// 1: 75 of 60 fills it.
				float nowRate = Mathf.Clamp(_currentTime, 0f, _limitTime) / _limitTime;
				m_spriteTimeBar.GetComponent<UIProgressBar>().value = nowRate;
			}

			string strTime = Mathf.FloorToInt(_currentTime).ToString();

			// Seconds are floored, so 12.7 shows as 12, and the label is written only when that
			// number changes.
			if (m_textRemainTime.text.Equals(strTime) == false)
			{
				m_textRemainTime.text = strTime;
			}
		}
	}
}
