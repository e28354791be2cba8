using UnityEngine;

namespace Game
{
	/// <summary>
	/// Top panel for the one-on-one co-op type: the PvP panel plus both players' names and the
	/// share of the board's blocks that each has removed.
	/// </summary>
	public class PuzzleTopUI_OneOnOne : PuzzleTopPvPUI
	{
		public int g_nMyPossession;
		public int g_nEnemyPossession;

		private UILabel m_textMyName;
		private UILabel m_textEnemyName;
		private UILabel m_textMyPossession;
		private UILabel m_textEnemyPossession;
		private UIProgressBar m_progPossession;

		public override void Initialize()
		{
			base.Initialize();

			g_nMyPossession = 0;
			g_nEnemyPossession = 0;

			m_textMyName = Finder.findChild<UILabel>(transform, "Possession/txtMyName");
			m_textEnemyName = Finder.findChild<UILabel>(transform, "Possession/txtEnemyName");
			m_textMyPossession = Finder.findChild<UILabel>(transform, "Possession/txtMyPossession");
			m_textEnemyPossession = Finder.findChild<UILabel>(transform, "Possession/txtEnemyPossession");
			m_progPossession = Finder.findChild<UIProgressBar>(transform, "Possession/spPossessionBar");
			m_progPossession.value = 0.5f;
		}

		public void SetPlayersInfo(MPVPPlayer[] _playersInfo, string _tokenKey)
		{
			for (int i = 0; i < _playersInfo.Length; i++)
			{
				userInfo info = CryptUtility.Decrpyt(_playersInfo[i].encryptedInfo, _tokenKey);
				if (Player.instance.m.mid.Equals(info.mid))
				{
					m_textMyName.text = info.name;
				}
				else
				{
					m_textEnemyName.text = info.name;
				}
			}
		}

		/// <summary>
		/// The partner's share is what neither remains nor is mine: 40 blocks, 10 mine and 22 left
		/// give the partner 8.
		/// </summary>
		public void SetPossession(int nMyPoss, int nRemain, int nTotal)
		{
			g_nMyPossession = nMyPoss;
			g_nEnemyPossession = Mathf.Max(0, nTotal - nRemain - nMyPoss);

			m_textMyPossession.text = g_nMyPossession.ToString();
			m_textEnemyPossession.text = g_nEnemyPossession.ToString();

			int nRemoved = g_nMyPossession + g_nEnemyPossession;
			m_progPossession.value = (0 == nRemoved) ? 0.5f : (float)g_nMyPossession / nRemoved;
		}
	}
}
