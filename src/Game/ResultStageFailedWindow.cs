/*
 * Failure result window for a puzzle stage. On awake it wires its buttons, spawns the failure
 * animation and leaves the socket session. init then posts the result to game/save with a match
 * type code chosen from the game type. The response callback fills a ResultInfo with stage number,
 * scores, coins and rankings, and _setResultInfo then builds the mini ranking and poses the spine
 * character. Close and home end continuous play; retry stores "retry" under WindowsClose in param
 * before hiding.
 */
using UnityEngine;
using System;

namespace Game
{
	public class ResultStageFailedWindow : Evrera.MonoWindow
	{
		/// <summary>
		/// Filled from the save response; _stageNum and _sToDayMission are copied from it in
		/// _setResultInfo.
		/// </summary>
		private ResultInfo _resultInfo = new ResultInfo();
		private int _stageNum;
		private string _sToDayMission;

		private Evrera.ButtonForNGUI _btnExit;
		private Evrera.ButtonForNGUI _btnRetry;
		private Evrera.ButtonForNGUI _btnOK;

		private UIMiniRanking _ranking;

		private GameObject _failedAni;
        private GameObject _failedAni_Spine;
		private GameObject _heartEffect;

		protected override void _onAwake()
		{
			base._onAwake();

			_btnExit = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_0/Title/BtnClose");
			_btnRetry = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_1/Btns/BtnContinue");
			_btnOK= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_1/Btns/BtnHome");

			// Close and home share one handler, and each subscription is removed again in
			// _onDestroy.
			_btnExit.onMouseClick += _onClickCloseButton;
			_btnRetry.onMouseClick += _onClickRetryButton;
			_btnOK.onMouseClick += _onClickCloseButton;


			// The failure animation prefab comes from an asset bundle, is parented under
			// Container_0 and is raised 50 units.
			_failedAni = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_failedAni")) as GameObject;
			_failedAni.transform.parent = transform.Find("Container_0");
			_failedAni.transform.localScale = Vector3.one;
			_failedAni.transform.localPosition = Vector3.up * 50;
            _failedAni_Spine = Finder.findChild(transform, "Container_0/spine").gameObject;

            // The window leaves the socket session as soon as it wakes, before any result is sent.
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
		}

		protected override void _onDestroy()
		{
			base._onDestroy();

			_btnExit.onMouseClick -= _onClickCloseButton;
			_btnRetry.onMouseClick -= _onClickRetryButton;
			_btnOK.onMouseClick -= _onClickCloseButton;

			GameObject.Destroy(_heartEffect);
		}

		public override void init()
		{
			base.init();
            // Puts the spine mesh one sorting order above this panel so it draws over the window.
            _failedAni_Spine.GetComponent<MeshRenderer>().sortingOrder = GetComponent<UIPanel>().sortingOrder + 1;

			// Without a resultParam entry nothing is sent and the window closes at once.
			if (param == null || param["resultParam"] == null)
			{
				Debug.Log (" param or param[resultParam] is null ");
				hide();
			}
			else
			{
				Api.STReqGameResult _stReqGameResult = param["resultParam"] as Api.STReqGameResult;
				Evrera.Net.Http _param = new Evrera.Net.Http();


				// Match type by game type: StageMatch sends 8 and replaces stageNum with that of
				// the first PvP map, Normal and Boss send 0, and every other type sends 3.
				if(ScenePuzzle.Instance.GameType == GameType.StageMatch)
				{
					_stReqGameResult.stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
					_stReqGameResult.matchTypeCode = 8;
				}
				else if(ScenePuzzle.Instance.GameType == GameType.Normal || ScenePuzzle.Instance.GameType == GameType.Boss)
				{
					_stReqGameResult.matchTypeCode = 0;
				}
				else
				{
					_stReqGameResult.matchTypeCode = 3;
				}

				_stReqGameResult.aborted = false;
				
				_param.addParam(_stReqGameResult);
				// The reply arrives later in _onResponseResultData.
				_param.send("game/save", "post", 
							new Evrera.Net.Http.__CallBack(_onResponseResultData));
			}
		}

		public override void hide()
		{
			base.hide();
		}

		private void _labelInitialized()
		{
			UILabel _labelRetry = Finder.findChild<UILabel>(transform, "Container_1/Btns/BtnContinue/Label");
			UILabel _labelHome = Finder.findChild<UILabel>(transform, "Container_1/Btns/BtnHome/Label");

			_labelRetry.text = Languages.instance.find("INGAME_LABEL_PAUSE_RETRY");
			_labelHome.text = Languages.instance.find("INGAME_LABEL_PAUSE_HOME");
		}


		private void _onResponseResultData(Api.Response _response)
		{
			// Any message other than SUCCESS leaves the window as it is, with no ranking, result
			// data or character pose set up.
			if (_response.msg == "SUCCESS")
			{
				int stageNum = 0;

				BaseSingleton<CRMInspector>.Instance.Show(_response.result.gameResult.crmItem);
				// Picks the stage number and the button to hide. Normal and Boss hide home and
				// keep retry, while the shared modes hide retry. In the shared modes a stage
				// number of 0 falls back to the join token, so a pvpPlaymap[0].stageNum of 0
				// becomes joinToken.stageNum. Any other type keeps stageNum at 0.
				switch (ScenePuzzle.Instance.GameType) {
				case GameType.Normal:
					stageNum = SharedIngameData.instance.playmap.stageNum;
					_btnOK.gameObject.SetActive(false);
					break;
				case GameType.Boss:
					stageNum = SharedIngameData.instance.bossStageInfo.stageNum;
					_btnOK.gameObject.SetActive(false);
					break;
				case GameType.StageMatch:
					stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
					if(stageNum == 0)
					{
						stageNum = SharedPVPJoinData.instance.joinToken.stageNum;
					}
					_btnRetry.gameObject.SetActive(false);
					break;
				case GameType.CooperationNormal:
					stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
					if(stageNum == 0)
					{
						stageNum = SharedPVPJoinData.instance.joinToken.stageNum;
					}
					_btnRetry.gameObject.SetActive(false);
					break;
				case GameType.CooperationBoss:
					stageNum = SharedIngameData.instance.bossStageInfo.stageNum;
					if(stageNum == 0)
					{
						stageNum = SharedPVPJoinData.instance.joinToken.stageNum;
					}
					_btnRetry.gameObject.SetActive(false);
					break;
				}

				_resultInfo.stRank = new STRankInfo ();
				_resultInfo.stageNum = stageNum;
				_resultInfo.ratingCount = _response.result.gameResult.clearGrade;
				_resultInfo.scoreNum = _response.result.gameResult.score;
				_resultInfo.characterScoreNum = _response.result.gameResult.characterScore;
				_resultInfo.coinNum = _response.result.gameResult.clearCoin;
				_resultInfo.gradeCoinNum = _response.result.gameResult.clearGradeCoin;
				_resultInfo.characterCoinNum = _response.result.gameResult.characterCoin;
				
				// clearTime must be in param; Convert.ToSingle gives 0 for null and throws for
				// text that is not a number.
				_resultInfo.clearTime = Convert.ToSingle(param["clearTime"]);

				// 캐릭터 레벨업
				_resultInfo.beforeLevelUpCharacters = _response.result.gameResult.beforeLevelUpCharacters;
				// 퍼스트 클리어(베스트 스코어, 친구 스코어)
				SharedQuestMapData.instance.firstClear = _response.result.gameResult.firstClear;

				if (_response.result.gameResult.bestRanking != null)
				{
					_resultInfo.stRank.best = RankingDataUtil.adapterRankingData(_response.result.gameResult.bestRanking);
					_resultInfo.stRank.best.itemType = "BEST";
				}

				// Each friend entry is adapted, tagged FRIEND and has invited cleared; a null list
				// leaves stRank.friend null.
				if (_response.result.gameResult.friendRankings != null)
				{
					int count = _response.result.gameResult.friendRankings.Length;
					_resultInfo.stRank.friend = new RankingData[count];

					for (int i = 0; i < count; i++)
					{
						_resultInfo.stRank.friend[i] = RankingDataUtil.adapterRankingData(_response.result.gameResult.friendRankings[i]);
						_resultInfo.stRank.friend[i].itemType = "FRIEND";
						_resultInfo.stRank.friend[i].gameFriend.invited = false;
					}
				}

				_setResultInfo(_response);
			}
		}

		private void _setResultInfo(Api.Response _response)
		{
			
			SoundManager.instance.play ("se_3", 0, 1, 1, -1);
			_stageNum 		= _resultInfo.stageNum;

			// _sToDayMission keeps its previous value when the result carries no mission.
			if( _resultInfo.mission != null )
			{
				_sToDayMission	= _resultInfo.mission;
			}

			// Centres the retry button horizontally and keeps its height and depth.
			_btnRetry.transform.localPosition = new Vector3(0, _btnRetry.transform.localPosition.y, _btnRetry.transform.localPosition.z);

			// Stage numbers 10001 to 14000 get no mini ranking. Every other number, 0 included,
			// creates one at y -425 that draws one order above this panel and lists the friend
			// rankings.
			if (10000 < _stageNum && _stageNum < 14001)
			{

			}
			else
			{
				_ranking = (GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_miniRanking")) as GameObject).AddComponent<UIMiniRanking>();
				_ranking.transform.parent = transform;
				_ranking.localY = -425;
				_ranking.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder + 1;
				_ranking.transform.localScale = Vector3.one;
				_ranking.init(_response.result.gameResult.friendRankings);
			}

            // Applies the player's character parts to the spine object with the "lose" label.
            Character.AvatarSystem.instance.equipMyCharacterParts (_failedAni_Spine, null, "lose", true, 1.0f);

			// Marks the window initialized only after a successful response has been applied.
			_initialized = true;
		}

		
		
		private void _onClickCloseButton(Evrera.MouseEvent2D _event )
		{
			// Leaves the session again and resets continuous play before hiding.
			WebSocketClient.instance.sendLeave();
			WebSocketClient.instance.hide();

			Player.instance.isContinuousPlay = false;
			hide ();
		}
		

		private void _onClickRetryButton ( Evrera.MouseEvent2D _event )
		{
			// Retry leaves a marker in param for whatever handles the hide, and it does not leave
			// the session or reset continuous play.
			param["WindowsClose"] = "retry";
			hide();
		}

		private void _onClickMissionRewardButton ( Evrera.MouseEvent2D _event )
		{
			WindowsManager.instance.beingDeveloped();
		}

	}
}
