using UnityEngine;
using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// One player's row of the match result: picture, name, score, blocks left and a win or lose
	/// label. The player's own row is marked. The picture sits in its own clipping panel (pMask)
	/// so that it draws above the window.
	/// </summary>
	public class UIBattleBestPlayerItem : ButtonForNGUI
	{
		public bool bWinner;

		[SerializeField]
		private UIPanel _pMask;
		private UITexture _picProfile;
		private UILabel _txtName;
		private UILabel _txtScore;
		private UILabel _txtRemainBlocks;
		private UISprite _spResultType;
		private GameObject _objMySlot;

		private STUserMatchRecord _userMatchRecord;

		protected override void _onAwake()
		{
			base._onAwake();

			_pMask = Finder.findChild<UIPanel>(transform, "mask");
			_picProfile = Finder.findChild<UITexture>(transform, "mask/picProfile");
			_txtName = Finder.findChild<UILabel>(transform, "txtName");
			_txtScore = Finder.findChild<UILabel>(transform, "txtScore");
			_txtRemainBlocks = Finder.findChild<UILabel>(transform, "txtRemainBlocks");
			_spResultType = Finder.findChild<UISprite>(transform, "spResultType");
			_objMySlot = Finder.findChild(transform, "mySlot").gameObject;
			_objMySlot.SetActive(false);
		}

		public UIPanel pMask
		{
			get { return _pMask; }
		}

		public void _setMyslot()
		{
			_objMySlot.SetActive(true);
		}

		public void setLabelResultType()
		{
			_spResultType.spriteName = bWinner ? "txt_win" : "txt_lose";
		}

		/// <summary>
		/// Setting the record draws the row; a record without a ranking leaves it blank.
		/// </summary>
		public STUserMatchRecord userMatchRecord
		{
			get { return _userMatchRecord; }
			set
			{
				_userMatchRecord = value;
				_display();
			}
		}

		private void _display()
		{
			if (null == _userMatchRecord || null == _userMatchRecord.userMatch || null == _userMatchRecord.userMatch.matchRanking)
			{
				return;
			}

			STMatchRanking ranking = _userMatchRecord.userMatch.matchRanking;
			_txtScore.text = ranking.score.ToString("N0");
			_txtRemainBlocks.text = _userMatchRecord.remainBlocks.ToString();

			if (null != ranking.gameFriend)
			{
				_txtName.text = ranking.gameFriend.displayName;
				ProfileLoaderManager.instance.load(ranking.gameFriend.mid, ranking.gameFriend.pictureUrl, _picProfile);
			}
		}
	}
}
