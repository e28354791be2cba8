/*
 * Shows the end-of-match screen for a two-player cooperative match and lets the player leave, ask
 * for a rematch or start another match. _onAwake finds every child widget and binds the two
 * ItemUser rows. init then posts a match-save request built from the window parameters and
 * puzzle-scene counters. _onResponseResult uses the server's match result to fill the rows, the
 * title sprite, the lights, the sounds and the contribution panels. It then orders the rows and
 * starts listening for a socket "cancel" event. The button handlers pass join tokens, stage maps
 * and continue flags to later scenes through the SharedPVPJoinData and SharedIngameData
 * singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Api;
using Evrera;
using Evrera.Net;


using DG.Tweening;
namespace Game
{
public class ResultWindowCoopDestroy : MonoWindow
{
	/// <summary>
	/// Only _newGameMatch assigns a value (RETRY), and _setMatchData copies the server slot
	/// position only in that state; otherwise the state stays NONE.
	/// </summary>
	private enum State
	{
		NONE,
		RETRY,
		ANOTHERMATCH
	}
	
	/// <summary>
	/// One result row: the player's character texture, profile picture, name, rank text and a score
	/// that counts up. It derives from a button so the window can receive clicks on the row.
	/// </summary>
	public class ItemUser : ButtonForNGUI
	{
		public enum ResultState
		{
			NONE,
			WIN,
			LOSE,
			DRAW
		}
		
		private const string PROFILE_URL = "https://graph.facebook.com/";
		
		
		/// <summary>
		/// The window sets this through setResultState before it assigns the record, and
		/// slotSorting reads it to decide the row's vertical position.
		/// </summary>
		private ResultState _resultState;
		/// <summary>
		/// _onClickItem in the window uses this as an index into its _items array.
		/// </summary>
		public int index;
		/// <summary>
		/// Holds the bonus-score label; _generateItems gives each row's panel a depth above the
		/// window panel.
		/// </summary>
		public UIPanel pMask;

		private UITexture _textureProfile;
		private UITexture _spCharacterMain;
		private UILabel _labelRank;
		private UILabel _labelName;
		private UILabel _labelScore;
		private UILabel _labelBonusScore;

		private UISprite _spBG;
		
		private LabelAnimation _aniScore;
		
		/// <summary>
		/// The value the score label counts up to; zero skips the animation entirely.
		/// </summary>
		private int _nBaseScore;
		private STUserMatchRecord _userMatchRecord;

		private Vector2 _characterSize;
		
		protected override void _onAwake()
		{
			base._onAwake();
			
			_labelInitialized();
		}

		/// <summary>
		/// Detaches _end so a score animation that finishes later no longer writes the shared
		/// result state through this row.
		/// </summary>
		protected override void _onDestroy()
		{
			base._onDestroy();
			
			_aniScore.aniEnd -= _end;
			StopCoroutine(_aniScore.aniPlay());
		}
		
		/// <summary>
		/// Public because the window calls it again from _generateItems. It resolves every child by
		/// path so the setters can use them without null checks, and it resets the result state to
		/// NONE. The "labelScore" child must carry both a UILabel and a LabelAnimation.
		/// </summary>
		public void _labelInitialized()
		{
			pMask = Finder.findChild< UIPanel > (transform, "pMask");
			_textureProfile = Finder.findChild< UITexture > (transform, "textureProfile");
			_spCharacterMain = Finder.findChild< UITexture> (transform, "characterMain");
			
			_labelRank = Finder.findChild< UILabel > (transform, "labelRank");
			_labelName = Finder.findChild< UILabel > (transform, "labelName");
			_labelScore = Finder.findChild< UILabel > (transform, "labelScore");
			_labelBonusScore = Finder.findChild< UILabel> (transform, "pMask/labelBonusScore");
	
			_spBG = Finder.findChild< UISprite > (transform, "bg");
				
			_aniScore = Finder.findChild< LabelAnimation> (transform, "labelScore");
			_characterSize = _spCharacterMain.localSize;

			_resultState = ResultState.NONE;
		}

		/// <summary>
		/// Write-only; assigning a record fills the whole row. If the record, its userMatch or its
		/// matchRanking is null, it returns before touching any widget, so no animation runs and
		/// _end is not called.
		/// </summary>
		public STUserMatchRecord userMatchRecord
		{
			set
			{
				_userMatchRecord = value;
				
				
				if(_userMatchRecord == null || _userMatchRecord.userMatch == null || _userMatchRecord.userMatch.matchRanking == null)
				{
					
					return;
				}
					
				STUserCharacter _userCharacterData = null;
				MCharacter _characterData = null;
				
				_userCharacterData = _userMatchRecord.userMatch.matchRanking.character;
				// The character code is turned into a string to serve as the CharacterInspector
				// texture key.
				_spCharacterMain.mainTexture = CharacterInspector.instance.getTexture(_userCharacterData.character.ToString());
					

				string[] strId = _userMatchRecord.userMatch.matchRanking.gameFriend != null ? _userMatchRecord.userMatch.matchRanking.gameFriend.mid.Split(':') : null;


				

				// With no friend entry, or an empty or null picture URL, the bundled placeholder
				// texture is loaded from Resources; otherwise ProfileLoaderManager fills the
				// texture, keyed by the friend's mid.
				if(_userMatchRecord.userMatch.matchRanking.gameFriend == null ||
				   _userMatchRecord.userMatch.matchRanking.gameFriend.pictureUrl == string.Empty || 
				   _userMatchRecord.userMatch.matchRanking.gameFriend.pictureUrl == null)
				{
					_textureProfile.mainTexture = Resources.Load("common_profile_none") as Texture;
				}
				else
				{
					ProfileLoaderManager.instance.load(_userMatchRecord.userMatch.matchRanking.gameFriend.mid, _userMatchRecord.userMatch.matchRanking.gameFriend.pictureUrl, _textureProfile);
				}

				if(_userMatchRecord.userMatch.matchRanking.gameFriend != null)
				{
					_labelName.text = _userMatchRecord.userMatch.matchRanking.gameFriend.displayName;;
				}
				else
				{
					_labelName.text = string.Empty;
				}
				
				if(_userMatchRecord.userMatch.matchRanking != null)
				{
					_nBaseScore = _userMatchRecord.userMatch.matchRanking.score;
					
					// If _resultBonusScore returns null or empty, the bonus label keeps its
					// current text and the sound does not play.
					string strOut = _resultBonusScore(_characterData);
					
					if(string.IsNullOrEmpty(strOut) == false)
					{
						_labelBonusScore.text = strOut;
						
						// A DOTween tween slides the label's local Y to 0 over 2 seconds.
						_labelBonusScore.transform.DOLocalMoveY(0f, 2f);
						
						SoundManager.instance.stop("se_31");
						SoundManager.instance.play("se_31", 0.0f, 1, 1, -1);
					}
				}
				// Runs for every valid record, with or without a bonus; it ends with _end marking
				// the shared result state WAIT.
				_baseScoreAnimation();
			}
		}
		
		/// <summary>
		/// The window calls this only for the record whose friend mid matches the local player,
		/// tinting that row's background.
		/// </summary>
		public void _setMyslot()
		{
			_spBG.color = battleAtlasPath.SP_PATH_COLOR_ME;
		}
		
		/// <summary>
		/// A zero score writes "0" at once and calls _end directly. Otherwise LabelAnimation counts
		/// the label from 0 up to the score as a coroutine on this row, and _end is subscribed to
		/// run when it finishes.
		/// </summary>
		private void _baseScoreAnimation()
		{
			if(_nBaseScore == 0)
			{
				_labelScore.text = _nBaseScore.ToString();
				_end();
				return;
			}
			
			_aniScore.aniSetting(_labelScore, 0, _nBaseScore);
			_aniScore.aniEnd += _end;
			StartCoroutine(_aniScore.aniPlay());
		}
		
		
		
		/// <summary>
		/// Every row that completes writes the same WAIT value, so the order in which the rows
		/// finish does not matter.
		/// </summary>
		private void _end()
		{
			SharedIngameData.instance.pvpResultState = PVPRESULT_STATE.WAIT;
		}
		/// <summary>
		/// Stores the state and rewrites the rank label at once.
		/// </summary>
		public void setResultState(ResultState state)
		{
			_resultState = state;
			
			setLabelResultType();
		}
		public ResultState getResultState()
		{
			return _resultState;
		}
		private void setLabelResultType()
		{
			// NONE falls to the default case, so the label keeps whatever text it had.
			switch(_resultState)
			{
			case ResultState.WIN:
				_labelRank.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_WIN"); //"승리";
				break;
			case ResultState.LOSE:
				_labelRank.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_LOSE"); //"패배";
				break;
			case ResultState.DRAW:
				_labelRank.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_DRAW"); //"무승부";
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Returns null for a null character. Otherwise it looks up the skill by character code,
		/// and only the codes SK007 and SK009 can produce a "+N%" string, and only when the summed
		/// total is positive.
		/// </summary>
		private string _resultBonusScore(MCharacter characterData)
		{
			string strOut = null;
			
			if(characterData == null)
				return null;
			
			MSkill skillData = CharacterInspector.instance.findSkill(characterData.code);
			
			
		     if(skillData.code == "SK007" || skillData.code == "SK009")
			
			{
				float skill3BonusScore = 0;
				float skill5BonusScore = 0;
				int countBonusScore = 0;
				
				int nTotal = (int)skill3BonusScore + (int)skill5BonusScore + countBonusScore;
				
				if(nTotal > 0)
				{
					strOut = string.Format("+{0}%", skill3BonusScore + skill5BonusScore);
				}
			}
			return strOut;
		}
	}


	/// <summary>
	/// Sizes _items; _generateItems fills exactly two rows.
	/// </summary>
	private const int _slotCount = 2;

	/// <summary>
	/// The key, used goods, remaining time and cleared flag come from the window parameters and are
	/// passed on to the match-save message.
	/// </summary>
	private string _sGameKey;
	private List<STGoodsList> _usedGoods;
	private float _fRemainSeconds;
	private bool _cleared;
	
	private ButtonForNGUI _btnClose;
	private ButtonForNGUI _btnRetry;
	private ButtonForNGUI _btnAnotherMatch;

	private Transform transLight;
	private Transform transLight_lose;
	
	private UISprite _spResultType;


	/// <summary>
	/// Index 0 shows the contribution from the local player's side and index 1 from the partner's
	/// side; they are found as Player_0 and Player_1.
	/// </summary>
	private ResultContributionPlayer[] _contributionResultPlayer = new ResultContributionPlayer[2];

	/// <summary>
	/// Slot i shows userMatchRecords[i], so rows follow the server's record order until slotSorting
	/// moves them.
	/// </summary>
	private ItemUser[] _items;


	private STMatchResult _matchResult;

	private Transform tranContributeSign;

	private State _state;
    
	public ResultWindowCoopDestroy()
	{
		
	}

	/// <summary>
	/// All three buttons share _onClickBtn, which tells them apart by evt.target. The rows are
	/// bound here so they exist before init's response arrives.
	/// </summary>
	protected override void _onAwake ()
	{
		base._onAwake ();
		_labelInitialized();

		_btnClose = Finder.findChild< ButtonForNGUI > (transform, "container_0/btnClose");
		_btnRetry = Finder.findChild< ButtonForNGUI > (transform, "container_1/btnRetry");
		_btnAnotherMatch = Finder.findChild< ButtonForNGUI > (transform, "container_1/btnAnotherMatch");

		transLight = Finder.findChild<Transform> (transform, "container_0/ContainerLight");
		transLight_lose = Finder.findChild<Transform>(transform, "container_0/ContainerLightLose");

		tranContributeSign = Finder.findChild<Transform> (transform, "container_0/image1");
		
		_btnClose.onMouseClick = _onClickBtn;
		_btnRetry.onMouseClick = _onClickBtn;
		_btnAnotherMatch.onMouseClick = _onClickBtn;

		for(int i = 0; i < _contributionResultPlayer.Length; i++)
		{
			_contributionResultPlayer[i] = Finder.findChild<ResultContributionPlayer>(transform, "container_0/contributionInfo/Player_" + i);
		}

		_spResultType = Finder.findChild< UISprite > (transform, "container_0/spResultType");

		_items = new ItemUser[_slotCount];
		_generateItems(_items.Length);
	}

	/// <summary>
	/// Returns before sending anything if there is no parameter set or no gamekey, which leaves the
	/// window unfilled. Otherwise it posts the STPvpEnd message to "match/save" with
	/// _onResponseResult as the callback, then leaves and hides the websocket.
	/// </summary>
	public override void init()
	{
		base.init();
		
		if(param == null || param["gamekey"] == null)
		{
			return;
		}
		
		_sGameKey = param["gamekey"].ToString();
		_usedGoods = param["usedGoods"] as List<STGoodsList>;
		// For a missing entry, Convert with a null object gives 0 for the time and false for the
		// cleared flag.
		_fRemainSeconds = Convert.ToSingle(param["remainSeconds"]);
		_cleared = Convert.ToBoolean(param["cleared"]);
		
		STPvpEnd msg = new STPvpEnd();
		// The stage number, the time-extend flags, the item string and the block-pair counts are
		// sent as fixed zero, false or empty values; only the combo counts come from the running
		// ScenePuzzle.
		msg.stageNUm = 0;
		msg.gamekey = _sGameKey;
		msg.remainSeconds = _fRemainSeconds.ToString();
		msg.cleared = _cleared;

		msg.timeExtendItem10Used = false;
		msg.timeExtendItem20Used = false;
		msg.usedItemsStr = string.Empty;
		msg.fiveComboCount = ScenePuzzle.Instance.FiveComboCount; 
		msg.tenComboCount = ScenePuzzle.Instance.TenComboCount;
		msg.clearedBlockPairCount = 0;
		msg.clearedMatchExpPairCount = 0;
		msg.timeExtend2Item10Used = false;
		msg.timeExtend2Item20Used = false;

		// The used goods are attached only when the list has at least one entry.
		if (_usedGoods != null && _usedGoods.Count > 0)
		{
			msg.usedGoods = _usedGoods;
		}

		int npcClearBlocks = 0;

		bool isNPCMatch = false;

		// A single NPC among the joined players marks an NPC match, and only then is the NPC's
		// removed-block count from SocketPassage reported; otherwise 0 is sent.
		for (int i=0; i<SharedPVPJoinData.instance.MatchState.players.Length; i++)
		{
			if (SharedPVPJoinData.instance.MatchState.players[i].npc == true)
			{
				isNPCMatch = true;
				break;
			}
		}

		if (isNPCMatch)
		{
			npcClearBlocks = SocketPassage.Instance.NPCRemoveBlocks;
		}

		msg.npcClearBlocks = npcClearBlocks;


		Http http = new Http();
		// The match key sent is the same string as the game key.
		msg.matchKey = msg.gamekey;
		http.addParam(msg);

		if(param == null || param["gamekey"] == null)
		{
			return;
		}
		
		http.send("match/save", "post", _onResponseResult);
		WebSocketClient.instance.sendLeave();
		WebSocketClient.instance.hide();

	}

	private void _labelInitialized()
	{
		UILabel _labelTitle = Finder.findChild< UILabel > (transform, "container_0/contributionInfo/LabelTitle");

		_labelTitle.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_RESULTCONTRIBUTION");
	}
	 
	/// <summary>
	/// Close turns off continuous play and reuses _onRematchFailed to leave. Retry and
	/// another-match disable both buttons first so a second press cannot send a second request.
	/// Both need at least one heart; without one, a message dialog appears and its close handler
	/// re-enables the buttons and returns to the battle world.
	/// </summary>
	private void _onClickBtn(MouseEvent2D evt)
	{
		if(_btnClose == evt.target)
		{
			Player.instance.isContinuousPlay = false;
			_onRematchFailed(null);
		}
		else if(_btnRetry == evt.target)
		{
			_btnRetry.enable = false;
			_btnAnotherMatch.enable = false;

			if (Player.instance.m.totalHeart >= 1)
			{
				WebSocketClient.instance.sendRematch();

				WindowParam windowParam = new WindowParam();
				windowParam["msg"] = Languages.instance.find("PVP_RESULT_INVITE_WAIT");
				windowParam.onClose = _onInviteMessage;
				
				// Sets the animation type on the window's own param, not on windowParam; the
				// invite-wait dialog opens with windowParam.
				param.aniType = WindowAniType.THREAD_DROP;	
				WindowsManager.instance.dialogue< PVPResultInviteWaitWindow > ("ui/ui_pvpResultInviteWaitWindow", windowParam, true);
			}
			else
			{
				WindowParam windowParam = new WindowParam();
				windowParam["msg"] = Languages.instance.find("LACK_OF_HEART");
				windowParam.onClose = _paramClose;
				
				windowParam.aniType = WindowAniType.THREAD_DROP;	
				WindowsManager.instance.ShowMsgDialog(windowParam);
			}
		}
		else if(_btnAnotherMatch == evt.target)
		{
			_btnRetry.enable = false;
			_btnAnotherMatch.enable = false;

			if (Player.instance.m.totalHeart >= 1)
			{
				// Mode 2 is passed on to _newGameMatch.
				int mode = 2;

				_newGameMatch(mode);

			}
			else
			{
				WindowParam windowParam = new WindowParam();
				windowParam["msg"] = Languages.instance.find("LACK_OF_HEART");
				windowParam.onClose = _paramClose;
				
				windowParam.aniType = WindowAniType.THREAD_DROP;	
				WindowsManager.instance.ShowMsgDialog(windowParam);
			}
		}
	}

	/// <summary>
	/// The argument is ignored, so this can serve as a dialog close callback. It clears isContinue,
	/// which _onResponseCoopInitStage sets to true after a successful new match.
	/// </summary>
	private void _onRematchFailed(BaseModel m)
	{
		WebSocketClient.instance.sendLeave();
		WebSocketClient.instance.hide();
		
		SharedPVPJoinData.instance.isContinue = false;
		
		SceneChanger.instance.change(SCENE.BATTLEWORLD, true);
	}

	/// <summary>
	/// Closing the invite-wait dialog counts as no rematch: the buttons come back and a cancel
	/// notice appears, whose close leads to _onRematchFailed.
	/// </summary>
	private void _onInviteMessage(BaseModel m)
	{
		_btnRetry.enable = true;
		_btnAnotherMatch.enable = true;

		WindowParam windowParam = new WindowParam();
		windowParam["msg"] = Languages.instance.find("PVP_RESULT_INVITE_CANCEL");
			
		windowParam.aniType = WindowAniType.THREAD_DROP;	
		windowParam.onClose = _onRematchFailed;
		WindowsManager.instance.ShowMsgDialog(windowParam);
	}

	private void _paramClose(BaseModel m)
	{
		_btnRetry.enable = true;
		_btnAnotherMatch.enable = true;

		SceneChanger.instance.change(SCENE.BATTLEWORLD, true);

	}

	/// <summary>
	/// Sets RETRY so _setMatchData stores the new slot position. Only the one-on-one cooperation
	/// mode requests a match; any other mode logs the mode and returns to the battle world.
	/// </summary>
	private void _newGameMatch(int num)
	{
		_state = State.RETRY;

		Http http = new Http();
		STPvpMatch param = new STPvpMatch();
		param.difficulty = "EASY";
		param.mode = num;
		
		http.addParam(param);   
		switch(SharedPVPJoinData.instance.pvpMode)
		{
		case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
			// The request goes through APIDelegator with the fixed arguments false and 2; the
			// response arrives at _onCooperationDestroyResponse.
			APIDelegator.RequestOneOnOneCooperationCreateOrMaking(false,
			                                                      2,
			                                                      _onCooperationDestroyResponse);
			break;
		default:
			Debug.LogError("pvpMode : " + SharedPVPJoinData.instance.pvpMode);
			SceneChanger.instance.change(SCENE.BATTLEWORLD, true);
			break;
		}
	}

	/// <summary>
	/// Acts only on code 200 with the message "SUCCESS"; any other response is ignored. With stage
	/// infos, it converts each map to puzzle data, stores it and requests stage init before
	/// switching scenes. Without them, it stores the join token and switches to the battle world as
	/// a cooperative game at once.
	/// </summary>
	private void _onCooperationDestroyResponse(Api.Response res)
	{
		if (res.code == 200 && res.msg == "SUCCESS")
		{
			if (res.result.stageInfos != null)
			{
				List<Api.STPlayMap> infolist = res.result.stageInfos;

				// The local array and SharedPVPJoinData.pvpPlaymap are filled with the same
				// element objects, in the server's order.
				Api.STPlayMap[] pvpPlaymaps = new Api.STPlayMap[infolist.Count];
				SharedPVPJoinData.instance.pvpPlaymap = new Api.STPlayMap[infolist.Count];

				for (int i = 0; i < infolist.Count; ++i)
				{
					Api.STPlayMap element = infolist[i];
					element.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(element.blocks, element.pairs);

					pvpPlaymaps[i] = element;
					SharedPVPJoinData.instance.pvpPlaymap[i] = element;
				}

				APIDelegator.RequestMatchStageInit(res.result.matchJoinToken.matchKey,
				                           pvpPlaymaps,
				                           _onResponseCoopInitStage);

				_setMatchData(res.result.matchJoinToken);
			}
			else
			{
				_setMatchData(res.result.matchJoinToken);

				SharedIngameData.instance.scene = SCENE.BATTLEWORLD;
				SharedIngameData.instance.gameType = COOPCHECK.COOP;
				SceneChanger.instance.change(SCENE.BATTLEWORLD, true);
			}
		}
	}

	/// <summary>
	/// On success, it marks the next match as a continuation, leaves the socket, flags the game as
	/// cooperative, changes scene and re-enables both buttons.
	/// </summary>
	private void _onResponseCoopInitStage(Api.Response res)
	{
		if (res.code == 200 && res.msg == "SUCCESS")
		{
			
			SharedPVPJoinData.instance.isContinue = true;

			WebSocketClient.instance.sendLeave();
			WebSocketClient.instance.hide();
			
			SharedIngameData.instance.gameType = COOPCHECK.COOP;

			SceneChanger.instance.change(SCENE.BATTLEWORLD, true);

			_btnRetry.enable = true;
			_btnAnotherMatch.enable = true;
		}
	}

	/// <summary>
	/// Copies the server join token into the shared join data that the next scene reads; slotNum
	/// changes only on the RETRY path.
	/// </summary>
	private void _setMatchData(STMatchJoinToken matchData)
	{
		SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
		
		SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
		SharedPVPJoinData.instance.joinToken.token = matchData.token;
		
		SharedPVPJoinData.instance.joinToken.key = matchData.key;
		SharedPVPJoinData.instance.joinToken.host = matchData.host;

		SharedPVPJoinData.instance.joinToken.equipItems = matchData.itemSlots;
		
		if(_state == State.RETRY)
		{
			SharedPVPJoinData.instance.slotNum = matchData.position;
		}

		SharedPVPJoinData.instance.joinToken.stageNum = matchData.stageNum;
	}

	/// <summary>
	/// A null response logs and returns early, which skips row ordering, _initialized and the
	/// cancel listener. A response that is not "SUCCESS" still runs all three; every row is still
	/// NONE, so slotSorting moves none of them.
	/// </summary>
	private void _onResponseResult(Api.Response res)
	{
		if(res == null)
		{
			//Api Response is null
			MonoConsole.log("Api Response is null");
			return;
		}
		
		if("SUCCESS" == res.msg)
		{
			_matchResult = res.result.matchResult;

			if(_matchResult != null && _matchResult.userMatchRecords != null)
			{
				// The record index is used directly as the row index, so there must be no more
				// records than the two rows.
				for(int i = 0; i < _matchResult.userMatchRecords.Length; i++)
				{
					if(_matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend != null && 
					   _matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend.mid == Player.instance.m.mid)
					{
						// A draw hides the contribution sign. A win shows it at normal scale,
						// plays se_0 and spawns the clearEffect asset under the window, then plays
						// the particle system found by that name. A loss mirrors the sign by
						// setting its x scale to -1.
						if(_matchResult.userMatchRecords[i].draw == true)
						{
							_spResultType.spriteName = PVPResultSpritePath.PATH_TITLE_DRAW;
							transLight.gameObject.SetActive(true);
							transLight_lose.gameObject.SetActive(false);
							tranContributeSign.gameObject.SetActive(false);
						}
						else
						{
							tranContributeSign.gameObject.SetActive(true);

							if(_matchResult.userMatchRecords[i].winner == true)
							{
								_spResultType.spriteName = PVPResultSpritePath.PATH_TITLE_WIN;
								transLight.gameObject.SetActive(true);
								transLight_lose.gameObject.SetActive(false);
								tranContributeSign.localScale = new Vector3(1f, 1f, 1f);
								
								SoundManager.instance.play("se_0", 0.0f, 1, 1, -1);
								
								GameObject _gameObject = GameObject.Instantiate(
									AssetBundleManager.instance.loadFromFile<GameObject> (
										"ui/clearEffect")) as GameObject;
								
								_gameObject.transform.parent = transform;
								_gameObject.name = "clearEffect";
								
								ParticleSystem particleEffect = Finder.findChild<ParticleSystem> (transform, "clearEffect");
								
								particleEffect.Play();							
							}
							else
							{
								_spResultType.spriteName = PVPResultSpritePath.PATH_TITLE_LOSE;
								tranContributeSign.localScale = new Vector3(-1f, 1f, 1f);
								transLight.gameObject.SetActive(false);
								transLight_lose.gameObject.SetActive(true);
								
								SoundManager.instance.play("se_3", 0.0f, 1, 1, -1);
							}
						}
						
						// Resizes the title sprite to the native size of the sprite just chosen.
						_spResultType.MakePixelPerfect ();
						
						_items[i]._setMyslot();				
					}

					
					// The row state follows the record flags, with draw checked before winner;
					// slotSorting reads it later.
					if(_matchResult.userMatchRecords[i].draw == true)
					{
						_items[i].setResultState(ItemUser.ResultState.DRAW);
					}
					else if(_matchResult.userMatchRecords[i].winner == true)
					{
						_items[i].setResultState(ItemUser.ResultState.WIN);
					}
					else
					{
						_items[i].setResultState(ItemUser.ResultState.LOSE);
					}
					
					_items[i].userMatchRecord = _matchResult.userMatchRecords[i];


					if(_matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend != null &&
					   _matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend.mid == Player.instance.m.mid)
					{
						ContributionData data = new ContributionData();
						data.displayName = SharedIngameData.instance.playerProfile.displayName;
						data.profilePath = SharedIngameData.instance.playerProfile.ProfileURL;
						data.mid = SharedIngameData.instance.playerProfile.mid;
						
						// The share is the contribution rate times 100, rounded, with negatives
						// raised to 0; the partner gets the rest. Example: a rate of 0.634 gives
						// 63 for the player and 37 for the partner.
						data.myRemovedBlock = (int)Math.Round(_matchResult.userMatchRecords[i].contributionRate * 100.0f);
						if(data.myRemovedBlock < 0)
						{
							data.myRemovedBlock = 0;
						}
						
						data.otherRemovedBlock = 100 - data.myRemovedBlock ;
						
						_contributionResultPlayer[0].contributionData = data;
						
						// The second panel is given the same data object, now carrying the
						// partner's profile and the swapped shares, so 63/37 becomes 37/63.
						data.displayName = SharedIngameData.instance.anotherPlayerProfile.displayName;
						data.profilePath = SharedIngameData.instance.anotherPlayerProfile.ProfileURL;
						data.mid = SharedIngameData.instance.anotherPlayerProfile.mid;
						
						int temp = data.myRemovedBlock;
						data.myRemovedBlock = data.otherRemovedBlock;
						data.otherRemovedBlock = temp;
						
						_contributionResultPlayer[1].contributionData = data;
					}
				}
			}
		}
		
		slotSorting();

		_initialized = true;

		SocketPassage.Instance.AddEventListener("cancel", onEventSocketPassage);
	}

	/// <summary>
	/// A WIN row goes to y 35 and a LOSE row to 35 − 165 = −130. DRAW rows stack downward in array
	/// order: 35, then −130. NONE rows are not moved.
	/// </summary>
	void slotSorting()
	{
		int nDrawOffsetID = 0;
		
		float fInitialPosition = 35.0f;
		float fSlotPostionGap = 165.0f;
		
		//무승부 슬롯 다음으로 승리자  패배자 슬롯 순
		for(int n=0; n < _items.Length; n++)
		{
			switch(_items[n].getResultState())
			{
			case ItemUser.ResultState.DRAW:
				_items[n].transform.localPosition = new Vector3(
					_items[n].transform.localPosition.x,
					fInitialPosition - (fSlotPostionGap*nDrawOffsetID++),
					_items[n].transform.localPosition.z
					);
				break;
			case ItemUser.ResultState.WIN:
				_items[n].transform.localPosition = new Vector3(
					_items[n].transform.localPosition.x,
					fInitialPosition,
					_items[n].transform.localPosition.z
					);
				break;
			case ItemUser.ResultState.LOSE:
				_items[n].transform.localPosition = new Vector3(
					_items[n].transform.localPosition.x,
					fInitialPosition - (fSlotPostionGap*1),
					_items[n].transform.localPosition.z
					);
				break;
			}
		}
	}

	/// <summary>
	/// Runs for the "cancel" event registered in _onResponseResult and removes itself from the
	/// dispatcher, so it acts once. It hides the retry button and moves another-match to x 0.
	/// </summary>
	private void onEventSocketPassage(IEvent _event)
	{
		if (_event == null) return;
		//cancel message
		Debug.Log(" EventSocket Massage ");
		
		IEventDispatcher eventDispatcher = _event.GetTarget() as IEventDispatcher;
		eventDispatcher.RemoveEventListener(_event.GetEventType(), onEventSocketPassage);
		_btnRetry.gameObject.SetActive(false);
		_btnAnotherMatch.transform.localPosition = new Vector2(0, _btnAnotherMatch.transform.localPosition.y);
	}
		
	/// <summary>
	/// The parameter is ignored and both rows are bound by fixed paths. Row masks get the window
	/// panel depth plus 1 and plus 2, so the second row's mask draws above the first.
	/// </summary>
	private void _generateItems(int lenth = 0)
	{
		_items[0] = Finder.findChild<ItemUser>(transform, "container_0/itemOrigin_1");
		_items[0]._labelInitialized();
		_items[0].transform.parent = _items[0].transform.parent;
		_items[0].transform.localScale = Vector3.one;
		_items[0].onMouseClick = _onClickItem;
		_items[0].effect = BUTTON_EFFECT.NONE;
		_items[0].pMask.depth = transform.GetComponent<UIPanel>().depth + 1;

		
		_items[1] = Finder.findChild<ItemUser>(transform, "container_0/itemOrigin_2");
		_items[1]._labelInitialized();
		_items[1].transform.parent = _items[0].transform.parent;
		_items[1].transform.localScale = Vector3.one;
		_items[1].onMouseClick = _onClickItem;
		_items[1].effect = BUTTON_EFFECT.NONE;
		_items[1].pMask.depth = transform.GetComponent<UIPanel>().depth + 2;
	}

	/// <summary>
	/// Ignores targets that are not an ItemUser; otherwise it logs the row at item.index and shows
	/// the not-yet-available notice.
	/// </summary>
	private void _onClickItem ( MouseEvent2D evt )
	{
		ItemUser item = evt.target as ItemUser;

		if(null == item)
		{
			return;
		}

		MonoConsole.log(_items[item.index]);

		WindowsManager.instance.beingDeveloped();
	}
}

/// <summary>
/// Sprite names for the result title; this window reads the win, lose and draw entries.
/// </summary>
public class PVPResultSpritePath
{
	public static string PATH_TITLE_WIN = "txt_win";
	public static string PATH_TITLE_LOSE = "txt_lose";
	public static string PATH_TITLE_DRAW = "txt_draw";
	public static string PATH_MEDAL_RANK = "ic_rank_";
}




}
