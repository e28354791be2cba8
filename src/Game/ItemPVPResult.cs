/*
 * Shows one player's row on the PVP result screen. Awake finds labels, character thumbnails and an
 * invite button by child path, and hides the button. The score label counts up in two chained
 * animations, first from 0 to the base score and then from the base to the bonus score. When the
 * second one ends, the shared PVP result state is set to WAIT.
 */
using UnityEngine;

namespace Game
{
	public class ItemPVPResult : MonoBehaviour
	{
		private UILabel _rankingNum;
		private UILabel _txtName;
		private UILabel _txtScore;
		private UILabel _txtBonusScore;
		private UILabel _txtWin;
		private UILabel _txtLose;
		
		private LabelAnimation _txtAniScore;
		
		private int _nBaseScore;
		private int _nBonusScore;
		
		private CharacterViewerThumbnail _spMainChar;
		private CharacterViewerThumbnail _spSubChar;
		
		public int nParentDepth;
		
		private Evrera.ButtonForNGUI _btnInvite;
		
		private void Awake()
		{
			_rankingNum = Finder.findChild<UILabel>(transform, "ProfileContainer/RankIcon/Label");
			_txtName = Finder.findChild<UILabel>(transform, "Data/Name");
			_txtScore = Finder.findChild<UILabel>(transform, "Data/Score");
			_txtBonusScore = Finder.findChild<UILabel>(transform, "Data/Mask/BonusScore");
			_txtWin = Finder.findChild<UILabel>(transform, "Data/Win");
			_txtLose = Finder.findChild<UILabel>(transform, "Data/Lose");
			
			// Same child object as _txtScore; this animation component drives that label.
			_txtAniScore = Finder.findChild<LabelAnimation>(transform, "Data/Score");
			
			_spMainChar = Finder.findChild<CharacterViewerThumbnail>(transform, "ProfileContainer/CharMain");
			_spSubChar = Finder.findChild<CharacterViewerThumbnail>(transform, "ProfileContainer/CharSub");
			
			_btnInvite = Finder.findChild<Evrera.ButtonForNGUI>(transform, "BtnFriend");
			_btnInvite.onMouseClick = _onBtnClick;
			_btnInvite.gameObject.SetActive(false);
		}
		
		private void _onBtnClick(Evrera.MouseEvent2D evt)
		{
			if(evt.target == _btnInvite)
			{
				WindowsManager.instance.beingDeveloped();
			}
		}
		
		
		
		private void _baseScoreAnimation()
		{
			_txtAniScore.aniSetting(_txtScore, 0, _nBaseScore);
			// Appended, so the bonus step starts when this run ends.
			_txtAniScore.aniEnd += _bonusScoreAnimation;
			StartCoroutine(_txtAniScore.aniPlay());
		}
		
		private void _bonusScoreAnimation()
		{
			_txtAniScore.aniSetting(_txtScore, _nBaseScore, _nBonusScore, 5.0f);
			// Assigned rather than appended, which drops the bonus handler added earlier, so the
			// chain stops here instead of restarting the bonus animation.
			_txtAniScore.aniEnd = _end;

            StartCoroutine(_txtAniScore.aniPlay());
        }

        private void _end()
        {
            SharedIngameData.instance.pvpResultState = PVPRESULT_STATE.WAIT;
        }
    } 
}
