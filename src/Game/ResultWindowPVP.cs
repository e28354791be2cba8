/*
 * Shows the end-of-match result screen for PVP and cooperative modes and starts the next match
 * from it. On awake it builds one ItemUser row per player slot from a template child, then leaves
 * the match socket. On init it posts the final game data to "match/save". The save response fills
 * each row with that player's reward and match record, highlights the local player's row and
 * win/lose title, and reorders rows so winners sit above losers. The Retry and Another Match
 * buttons check hearts, then request a new match over HTTP or through APIDelegator; the success
 * handlers copy the join token into SharedPVPJoinData and change scene to BATTLEWORLD.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class ResultWindowPVP : Evrera.MonoWindow
    {
        #region Declares default
        /// <summary>
        /// Game key read from the init param and sent as gamekey in the save request.
        /// </summary>
        private string _sGameKey;
        /// <summary>
        /// Goods passed in through the init param; attached to the save request only when the list
        /// is non-empty.
        /// </summary>
        private List<Api.STGoodsList> _usedGoods;
        /// <summary>
        /// Remaining seconds from the init param; sent to the server as a string.
        /// </summary>
        private float _fRemainSeconds;
        private bool _cleared;

        /// <summary>
        /// The three buttons are found in _onAwake and all use _onClickBtn, which tells them apart
        /// by the event target.
        /// </summary>
        private Evrera.ButtonForNGUI _btnClose;
        private Evrera.ButtonForNGUI _btnRetry;
        private Evrera.ButtonForNGUI _btnAnotherMatch;
        /// <summary>
        /// Win and lose light containers; _onResponseResult activates one of them and hides the
        /// other.
        /// </summary>
        private Transform transLight;
        private Transform transLight_lose;

        //game result
        private UISprite _spResultType;
        /// <summary>
        /// Number of player rows: 2 for ONE and COOPERATION_ONEONONE, 4 for FOUR, TEAM and
        /// COOPERATION_TEAM. It stays 0 for any other mode, which leaves _items empty.
        /// </summary>
        private int _slotCount;
        //game result items
        private ItemUser[] _items;
        //game result data
        private Api.STMatchResult _matchResult;
        /// <summary>
        /// Set by _newGameMatch (RETRY) or _newGameCreate (ANOTHERMATCH); _setMatchData reads it to
        /// decide whether to copy the server slot position.
        /// </summary>
        private State _state;
        #endregion

        public ResultWindowPVP()
        {
        }

        #region Overrides default
        /// <summary>
        /// The steps run in order: the buttons are looked up, _slotCount is chosen from the mode,
        /// the row array is built, and then the socket is left.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();

            _btnClose = Finder.findChild<Evrera.ButtonForNGUI>(transform, "container_0/btnClose");
            _btnRetry = Finder.findChild<Evrera.ButtonForNGUI>(transform, "container_1/btnRetry");
            _btnAnotherMatch = Finder.findChild<Evrera.ButtonForNGUI>(transform, "container_1/btnAnotherMatch");
            transLight = Finder.findChild<Transform>(transform, "container_0/ContainerLight");
            transLight_lose = Finder.findChild<Transform>(transform, "container_0/ContainerLightLose");


            // One handler for all three buttons; _onDestroy removes the same delegate from each.
            _btnClose.onMouseClick = _onClickBtn;
            _btnRetry.onMouseClick = _onClickBtn;
            _btnAnotherMatch.onMouseClick = _onClickBtn;

            _spResultType = Finder.findChild<UISprite>(transform, "container_0/spResultType");

            // Set player count depends on PVP mode.
            switch (SharedPVPJoinData.instance.pvpMode)
            {
                case SharedPVPJoinData.PVPMode.ONE:
                    _slotCount = 2;
                    break;
                case SharedPVPJoinData.PVPMode.FOUR:
                    _slotCount = 4;
                    break;
                case SharedPVPJoinData.PVPMode.TEAM:
                    _slotCount = 4;
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
                    _slotCount = 4;
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
                    _slotCount = 2;
                    break;
            }

            // The array is sized first because _generateItems writes each row into it in place.
            _items = new ItemUser[_slotCount];
            // Builds the rows; for example, FOUR mode gives four rows.
            _generateItems(_items.Length);

            // Marks the result phase; ItemUser._end switches it to WAIT once a row's score
            // animation finishes.
            SharedIngameData.instance.pvpResultState = PVPRESULT_STATE.RSULT;

            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
        }

        /// <summary>
        /// Detaches every click handler added in _onAwake. Each row is checked for a non-null
        /// onMouseClick before its handler is removed.
        /// </summary>
        protected override void _onDestroy()
        {
            base._onDestroy();
            for (int i = 0; i < _items.Length; i++)
            {
                if (_items[i].onMouseClick != null)
                {
                    _items[i].onMouseClick -= _onClickItem;
                }
            }
            _btnClose.onMouseClick -= _onClickBtn;
            _btnRetry.onMouseClick -= _onClickBtn;
            _btnAnotherMatch.onMouseClick -= _onClickBtn;
        }

        /// <summary>
        /// Sets the Another Match button caption from the BATTLE_LABEL_BATTLERESULT_FINDROOM
        /// language key.
        /// </summary>
        private void _labelInitialized()
        {
            UILabel label;

            label = Finder.findChild<UILabel>(transform, "container_1/btnAnotherMatch/Label");
            label.text = Languages.instance.find("BATTLE_LABEL_BATTLERESULT_FINDROOM");
        }

        /// <summary>
        /// Close callback of the invite-wait window. It re-enables both buttons, then shows the
        /// invite-cancel message, and closing that message leads to _onRematchFailed.
        /// </summary>
        private void _onInviteMessage(Evrera.Net.BaseModel m)
        {
            _btnRetry.enable =
            _btnAnotherMatch.enable = true;

            Evrera.WindowParam param = new Evrera.WindowParam();
            param["msg"] = Languages.instance.find("PVP_RESULT_INVITE_CANCEL");
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            param.onClose = _onRematchFailed;
            WindowsManager.instance.ShowMsgDialog(param);
        }

        /// <summary>
        /// Common exit path: leaves and hides the socket, clears isContinue (the success handlers
        /// set it to true), and changes scene to BATTLEWORLD. The model argument is not read, so
        /// callers may pass null.
        /// </summary>
        private void _onRematchFailed(Evrera.Net.BaseModel m)
        {
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            SharedPVPJoinData.instance.isContinue = false;
            SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
        }
        #endregion

        #region Mouse event
        /// <summary>
        /// Routes a click by comparing evt.target with each stored button reference.
        /// </summary>
        private void _onClickBtn(Evrera.MouseEvent2D evt)
        {
            if (_btnClose == evt.target)
            {
                // Close clears continuous play, then reuses the exit path with a null argument.
                Player.instance.isContinuousPlay = false;
                this._onRematchFailed(null);
            }
            else if (_btnRetry == evt.target)
            {
                // Both buttons are disabled while a request or dialog is pending. They are
                // re-enabled by _onInviteMessage, _paramClose or a successful new-match response.
                _btnRetry.enable =
                _btnAnotherMatch.enable = false;
                // Send rematch request to the same room.
                if (Player.instance.m.totalHeart >= 1)
                {
                    // The rematch request goes over the websocket to the same room, and the wait
                    // window opens; closing it calls _onInviteMessage.
                    WebSocketClient.instance.sendRematch();

                    Evrera.WindowParam param = new Evrera.WindowParam();
                    param["msg"] = Languages.instance.find("PVP_RESULT_INVITE_WAIT");
                    param.onClose = _onInviteMessage;
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    WindowsManager.instance.dialogue<PVPResultInviteWaitWindow>("ui/ui_pvpResultInviteWaitWindow", param, true);
                }
                else
                {
                    Evrera.WindowParam param = new Evrera.WindowParam();
                    param["msg"] = Languages.instance.find("LACK_OF_HEART");
                    // Closing the lack-of-heart dialog re-enables the buttons and leaves to
                    // BATTLEWORLD.
                    param.onClose = _paramClose;
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(param);
                }

            }
            else if (_btnAnotherMatch == evt.target)
            {
                _btnRetry.enable =
                _btnAnotherMatch.enable = false;

                //Request to create new match.
                if (Player.instance.m.totalHeart >= 1)
                {
                    // Player count uses the same mapping as _slotCount: 2 for ONE and
                    // COOPERATION_ONEONONE, 4 for FOUR, TEAM and COOPERATION_TEAM. It remains 0
                    // for an unmatched mode.
                    int num = 0;
                    if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.ONE)
                    {
                        num = 2;
                    }
                    else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR)
                    {
                        num = 4;
                    }
                    else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.TEAM)
                    {
                        num = 4;
                    }
                    else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_TEAM)
                    {
                        num = 4;
                    }
                    else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE)
                    {
                        num = 2;
                    }

                    // Another Match goes through the matchmaking path (_newGameMatch), which sets
                    // _state to RETRY.
                    this._newGameMatch(num);
                }
                else
                {
                    Evrera.WindowParam param = new Evrera.WindowParam();
                    param["msg"] = Languages.instance.find("LACK_OF_HEART");
                    param.onClose = _paramClose;
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(param);
                }
            }
        }

        private void _paramClose(Evrera.Net.BaseModel m)
        {
            _btnRetry.enable = true;
            _btnAnotherMatch.enable = true;
            SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
        }

        /// <summary>
        /// Create-room request. ONE and FOUR send "match/create" with the STPvpMatch parameter. The
        /// two team modes pass true as the first APIDelegator argument, where _newGameMatch passes
        /// false. The player counts are fixed at 4 or 2.
        /// </summary>
        private void _newGameCreate(int num)
        {
            _state = State.ANOTHERMATCH;

            Evrera.Net.Http http = new Evrera.Net.Http();
            // The HTTP parameter is built for every mode but is sent only in the ONE and FOUR
            // branches. Difficulty is fixed to "EASY" and mode carries the player count.
            http.addParam(new Api.STPvpMatch { difficulty = "EASY", mode = num });

            switch (SharedPVPJoinData.instance.pvpMode)
            {
                case SharedPVPJoinData.PVPMode.ONE:
                    http.send("match/create", "get", _onNewGameResponse);
                    break;
                case SharedPVPJoinData.PVPMode.FOUR:
                    http.send("match/create", "get", _onNewGameResponse);
                    break;
                case SharedPVPJoinData.PVPMode.TEAM:
                    APIDelegator.RequestTeamCreateOrMaking(true, 4, _onNewGameResponse);
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
                    APIDelegator.RequestTeamCooperationCreateOrMaking(true, 4, _onPVPTeamCooperationResponse);
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
                    APIDelegator.RequestOneOnOneCooperationCreateOrMaking(false, 2, _onPVPOneOnOneCooperationResponse);
                    break;
            }
        }

        /// <summary>
        /// Matchmaking request. It matches _newGameCreate except that it uses "match/matchMaking"
        /// and passes false to the team delegators. Setting RETRY makes _setMatchData copy the
        /// assigned slot position.
        /// </summary>
        private void _newGameMatch(int num)
        {
            _state = State.RETRY;
            Evrera.Net.Http http = new Evrera.Net.Http();
            http.addParam(new Api.STPvpMatch { difficulty = "EASY", mode = num });

            switch (SharedPVPJoinData.instance.pvpMode)
            {
                case SharedPVPJoinData.PVPMode.ONE:
                    http.send("match/matchMaking", "get", _onNewGameResponse);
                    break;
                case SharedPVPJoinData.PVPMode.FOUR:
                    http.send("match/matchMaking", "get", _onNewGameResponse);
                    break;
                case SharedPVPJoinData.PVPMode.TEAM:
                    APIDelegator.RequestTeamCreateOrMaking(false, 4, _onNewGameResponse);
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
                    APIDelegator.RequestTeamCooperationCreateOrMaking(false, 4, _onPVPTeamCooperationResponse);
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
                    APIDelegator.RequestOneOnOneCooperationCreateOrMaking(false, 2, _onPVPOneOnOneCooperationResponse);
                    break;
            }
        }

        /// <summary>
        /// Handles ONE, FOUR and TEAM responses. Only msg "SUCCESS" is acted on; any other response
        /// changes nothing, and the buttons stay as they were.
        /// </summary>
        private void _onNewGameResponse(Api.Response res)
        {
            if (res.msg == "SUCCESS")
            {

                // The join token is copied into SharedPVPJoinData before the socket is left and
                // the scene change is requested.
                _setMatchData(res.result.matchJoinToken);
                SharedPVPJoinData.instance.isContinue = true;
                SharedIngameData.instance.scene = SCENE.BATTLEWORLD;
                SharedIngameData.instance.gameType = COOPCHECK.COOP;
                WebSocketClient.instance.sendLeave();
                WebSocketClient.instance.hide();

                SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);

                _btnRetry.enable = true;
                _btnAnotherMatch.enable = true;
            }
        }

        /// <summary>
        /// Team-cooperation response; it needs code 200 and msg "SUCCESS". When stage infos come
        /// back, each map is converted and the server is asked to initialise the stages, and the
        /// scene change waits for _onResponseCoopInitStage. With no stage infos, it goes straight
        /// to BATTLEWORLD.
        /// </summary>
        private void _onPVPTeamCooperationResponse(Api.Response res)
        {
            if (res.code == 200 && res.msg == "SUCCESS")
            {
                if (res.result.stageInfos != null)
                {
                    List<Api.STPlayMap> Temp = res.result.stageInfos;
                    Api.STPlayMap[] stageInfo = new Api.STPlayMap[Temp.Count];

                    // The shared play-map array is replaced with one of the same length as the
                    // response list; for example, 3 stage infos give 3 entries.
                    SharedPVPJoinData.instance.pvpPlaymap = new Api.STPlayMap[Temp.Count];

                    for (int i = 0; i < Temp.Count; i++)
                    {
                        Api.STPlayMap playMap = Temp[i];
                        // Converts each map's raw blocks and pairs into puzzle data. The converted
                        // map is then written into both the request array and the shared array, so
                        // each holds convertBlocks.
                        playMap.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(playMap.blocks, playMap.pairs);
                        stageInfo[i] = playMap;
                        SharedPVPJoinData.instance.pvpPlaymap[i] = playMap;
                    }

                    // Stage init is keyed by the new match key. Its callback changes scene and
                    // re-enables the buttons.
                    APIDelegator.RequestMatchStageInit(res.result.matchJoinToken.matchKey, stageInfo, _onResponseCoopInitStage);
                    _setMatchData(res.result.matchJoinToken);
                }
                else
                {
                    // Without stage infos, the scene and coop game type are set directly; this
                    // branch does not leave the socket or set isContinue.
                    _setMatchData(res.result.matchJoinToken);
                    SharedIngameData.instance.scene = SCENE.BATTLEWORLD;
                    SharedIngameData.instance.gameType = COOPCHECK.COOP;
                    SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
                }
            }
        }

        /// <summary>
        /// Same flow as _onPVPTeamCooperationResponse, used for the one-on-one cooperation mode.
        /// </summary>
        private void _onPVPOneOnOneCooperationResponse(Api.Response res)
        {
            if (res.code == 200 && res.msg == "SUCCESS")
            {
                if (res.result.stageInfos != null)
                {
                    List<Api.STPlayMap> Temp = res.result.stageInfos;
                    Api.STPlayMap[] stageInfo = new Api.STPlayMap[Temp.Count];

                    SharedPVPJoinData.instance.pvpPlaymap = new Api.STPlayMap[Temp.Count];

                    for (int i = 0; i < Temp.Count; i++)
                    {
                        Api.STPlayMap playMap = Temp[i];
                        // The map conversion and dual storage are the same as in the team handler.
                        playMap.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(playMap.blocks, playMap.pairs);
                        stageInfo[i] = playMap;
                        SharedPVPJoinData.instance.pvpPlaymap[i] = playMap;
                    }

                    APIDelegator.RequestMatchStageInit(res.result.matchJoinToken.matchKey, stageInfo, _onResponseCoopInitStage);
                    _setMatchData(res.result.matchJoinToken);
                }
                else
                {
                    _setMatchData(res.result.matchJoinToken);
                    SharedIngameData.instance.scene = SCENE.BATTLEWORLD;
                    SharedIngameData.instance.gameType = COOPCHECK.COOP;
                    SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
                }
            }
        }

        /// <summary>
        /// Finishes a cooperative start after stage init succeeds (code 200 and "SUCCESS"). It
        /// marks the session as continuing, leaves the socket, sets coop type, changes scene and
        /// re-enables the buttons.
        /// </summary>
        private void _onResponseCoopInitStage(Api.Response res)
        {
            if (res.code == 200 && res.msg == "SUCCESS")
            {
                SharedPVPJoinData.instance.isContinue = true;
                WebSocketClient.instance.sendLeave();
                WebSocketClient.instance.hide();

                SharedIngameData.instance.gameType = COOPCHECK.COOP;
                SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);

                _btnRetry.enable = true;
                _btnAnotherMatch.enable = true;
            }
        }

        /// <summary>
        /// Copies each connection field of the server join token into the shared join token.
        /// </summary>
        private void _setMatchData(Api.STMatchJoinToken matchData)
        {
            SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
            SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
            SharedPVPJoinData.instance.joinToken.token = matchData.token;
            SharedPVPJoinData.instance.joinToken.key = matchData.key;
            SharedPVPJoinData.instance.joinToken.host = matchData.host;
            SharedPVPJoinData.instance.joinToken.equipItems = matchData.itemSlots;
            // The slot position is copied only after _newGameMatch; after _newGameCreate the
            // previous slotNum is kept.
            if (_state == State.RETRY)
            {
                SharedPVPJoinData.instance.slotNum = matchData.position;
            }
        }
        #endregion

        /// <summary>
        /// Without a param or gamekey it returns before any request, so _onResponseResult does not
        /// run and the rows are not filled.
        /// </summary>
        public override void init()
        {
            base.init();

            if (param == null || param["gamekey"] == null) return;

            _sGameKey = param["gamekey"].ToString();
            _usedGoods = param["usedGoods"] as List<Api.STGoodsList>;
            _fRemainSeconds = Convert.ToSingle(param["remainSeconds"]);
            _cleared = Convert.ToBoolean(param["cleared"]);

            // Most save fields are fixed to zero or false. Only the game key, remaining time,
            // cleared flag, combo counts and non-empty used goods carry real data.
            Api.STPvpEnd stGamekey = new Api.STPvpEnd();
            stGamekey.stageNUm = 0;
            stGamekey.gamekey = _sGameKey;
            // Sent as text, for example 12.5f becomes "12.5" using the current culture's format.
            stGamekey.remainSeconds = _fRemainSeconds.ToString();
            stGamekey.cleared = _cleared;
            stGamekey.timeExtendItem10Used = false;
            stGamekey.timeExtendItem20Used = false;
            stGamekey.usedItemsStr = string.Empty;
            // Combo counts are read from the puzzle scene singleton, so that instance must exist
            // when init runs.
            stGamekey.fiveComboCount = ScenePuzzle.Instance.FiveComboCount;
            stGamekey.tenComboCount = ScenePuzzle.Instance.TenComboCount;
            stGamekey.clearedBlockPairCount = 0;
            stGamekey.clearedMatchExpPairCount = 0;
            stGamekey.timeExtend2Item10Used = false;
            stGamekey.timeExtend2Item20Used = false;
            // An empty or null goods list leaves usedGoods at the field's default.
            if (_usedGoods != null && 0 < _usedGoods.Count)
                stGamekey.usedGoods = _usedGoods;
            stGamekey.npcClearBlocks = 0;

            Evrera.Net.Http http = new Evrera.Net.Http();
            http.addParam(stGamekey);

            if (param == null || param["gamekey"] == null) return;

            // Posts the save; _onResponseResult fills the rows from the returned match result.
            http.send("match/save", "post", _onResponseResult);
        }

        /// <summary>
        /// A null response is logged and returns before _initialized is set or the cancel listener
        /// is added.
        /// </summary>
        private void _onResponseResult(Api.Response res)
        {
            if (null == res)
            {
                MonoConsole.log("Api Response is null");

                return;
            }

            if ("SUCCESS" == res.msg)
            {
                _matchResult = res.result.matchResult;

                if (null != _matchResult && null != _matchResult.userMatchRecords)
                {
                    // Index i addresses records, rows and rewards together. A response with more
                    // records than _slotCount, or fewer rewards than records, would throw
                    // IndexOutOfRangeException.
                    for (int i = 0; i < _matchResult.userMatchRecords.Length; i++)
                    {
                        // The local player's row is the record whose gameFriend mid equals the
                        // player's mid. That row sets the title sprite, lights and sound.
                        if (null != _matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend
                        && _matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend.mid == Player.instance.m.mid)
                        {
                            #region #Comments        
                            if (_matchResult.userMatchRecords[i].winner)
                            {
                                _spResultType.spriteName = PVPResultSpritePath.PATH_TITLE_WIN;
                                transLight.gameObject.SetActive(true);
                                transLight_lose.gameObject.SetActive(false);
                                SoundManager.instance.play("se_0");

                                // The clear effect prefab is loaded, parented under the window and
                                // named "clearEffect" so the Finder lookup can find its
                                // ParticleSystem and play it.
                                GameObject GO = UnityEngine.Object.Instantiate(
                                    AssetBundleManager.instance.loadFromFile<GameObject>("ui/clearEffect")) as GameObject;
                                GO.transform.parent = transform;
                                GO.name = "clearEffect";

                                ParticleSystem soruce = Finder.findChild<ParticleSystem>(transform, "clearEffect");

                                soruce.Play();

                            }
                            else
                            {
                                _spResultType.spriteName = PVPResultSpritePath.PATH_TITLE_LOSE;
                                transLight.gameObject.SetActive(false);
                                transLight_lose.gameObject.SetActive(true);
                                SoundManager.instance.play("se_3");
                            }
                            #endregion

                            // Resizes the title sprite to the chosen sprite's native pixel size.
                            _spResultType.MakePixelPerfect();
                            // Colours the local player's row background.
                            _items[i]._setMyslot();

                        }
                        // Copies the winner flag before setLabelResultType, which reads it. This
                        // runs before userMatchRecord is assigned, so team modes already have
                        // their label text when the record setter activates it.
                        if (_matchResult.userMatchRecords[i].winner == true)
                        {
                            _items[i].bWinner = _matchResult.userMatchRecords[i].winner;
                            _items[i].setLabelResultType();
                        }
                        else if (_matchResult.userMatchRecords[i].winner == false)
                        {
                            _items[i].bWinner = _matchResult.userMatchRecords[i].winner;
                            _items[i].setLabelResultType();
                        }

                        // The reward is assigned before the record. The record setter then drives
                        // the same score label, so its value is what stays shown.
                        _items[i].userReward = _matchResult.rewards[i];
                        _items[i].userMatchRecord = _matchResult.userMatchRecords[i];
                    }
                }
            }

            // The record count picks the layout; 4 gives the four-row spacing and any other count
            // gives the two-row spacing.
            if (null != _matchResult && null != _matchResult.userMatchRecords)
                slotSorting(_matchResult.userMatchRecords.Length);



            // Reached even when msg is not SUCCESS, so the window still counts as initialised and
            // listens for "cancel".
            _initialized = true;

            SocketPassage.Instance.AddEventListener("cancel", onEventSocketPassage);
        }

        /// <summary>
        /// Re-stacks rows top-down, winners first and then losers, each keeping its x and z. With
        /// four records the start is 280 and the step 160; for example, winners item_1 and item_3
        /// go to 280 and 120, and losers item_0 and item_2 to -40 and -200. Otherwise the start is
        /// 160 and the step 220, so the winner sits at 160 and the loser at -60.
        /// </summary>
        private void slotSorting(int nLength)
        {
            int nWinCount = 0;

            if (nLength == 4)       // For four member.
            {
                float fStartY = 280f;
                float fUnitY = 160f;
                // The loops run over _items.Length, so every row is placed even if nLength differs
                // from the slot count.
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].getIsWinner() == true)
                    {
                        _items[i].transform.localPosition = new Vector3(_items[i].transform.localPosition.x, fStartY - fUnitY * nWinCount++, _items[i].transform.localPosition.z);
                    }
                }
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].getIsWinner() == false)
                    {
                        _items[i].transform.localPosition = new Vector3(_items[i].transform.localPosition.x, fStartY - fUnitY * nWinCount++, _items[i].transform.localPosition.z);
                    }
                }
            }
            else        // For two member.
            {
                float fStartY = 160f;
                float fUnitY = 220f;
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].getIsWinner() == true)
                    {
                        _items[i].transform.localPosition = new Vector3(_items[i].transform.localPosition.x, fStartY - fUnitY * nWinCount++, _items[i].transform.localPosition.z);
                    }
                }
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].getIsWinner() == false)
                    {
                        _items[i].transform.localPosition = new Vector3(_items[i].transform.localPosition.x, fStartY - fUnitY * nWinCount++, _items[i].transform.localPosition.z);
                    }
                }
            }

        }

        /// <summary>
        /// Handles the socket "cancel" event once: it removes itself from the dispatching target,
        /// hides Retry and centres Another Match horizontally at x 0.
        /// </summary>
        private void onEventSocketPassage(IEvent _event)
        {
            if (_event == null)
                return;

            Debug.Log(" EventSocket Massage ");

            IEventDispatcher target = _event.GetTarget() as IEventDispatcher;
            target.RemoveEventListener(_event.GetEventType(), onEventSocketPassage);

            _btnRetry.gameObject.SetActive(false);
            _btnAnotherMatch.transform.localPosition = new Vector2(0f, _btnAnotherMatch.transform.localPosition.y);
        }

        #region Items
        #region Declares items
        /// <summary>
        /// Tracks which new-match request path was taken last; NONE is the initial value.
        /// </summary>
        private enum State
        {
            NONE = 0,
            RETRY,
            ANOTHERMATCH
        }
        #endregion

        #region Overrides items
        /// <summary>
        /// Row 0 is the template child "container_0/itemOrigin", and the other rows are Instantiate
        /// clones of it placed under the same parent. With a length of 4, rows are spaced 160 apart
        /// from the template, for example y 100, -60, -220, -380. A length of 0 creates nothing.
        /// </summary>
        private void _generateItems(int lenth = 0)
        {
            if (lenth == 4)
            {
                for (int i = 0; i < lenth; i++)
                {
                    if (i == 0)
                    {
                        _items[i] = Finder.findChild<ItemUser>(transform, "container_0/itemOrigin");
                    }
                    else
                    {
                        _items[i] = Instantiate(_items[0]) as ItemUser;
                    }
                    _items[i].transform.parent = _items[0].transform.parent;
                    _items[i].transform.localPosition = new Vector3(_items[0].transform.localPosition.x, _items[0].transform.localPosition.y - 160f * i, _items[0].transform.localPosition.z);
                    _items[i].transform.localScale = Vector3.one;
                    _items[i].name = "item_" + i;
                    _items[i].index = i;
                    _items[i].onMouseClick = _onClickItem;
                    _items[i].effect = Evrera.BUTTON_EFFECT.NONE;
                    // Each row's mask panel depth sits above the window panel; for example, window
                    // depth 10 gives mask depths 11, 12, 13 and 14.
                    _items[i].pMask.depth = transform.GetComponent<UIPanel>().depth + i + 1;
                    // Clones take the template's layer so they render with the same camera.
                    LayerManager.ChangeLayers(_items[i].transform, _items[0].gameObject.layer);
                }
            }
            else
            {

                // Two-row layout: the template is first moved 120 down, then clones are spaced 220
                // below it. For example, a template at y 0 gives rows at -120 and -340. The clone
                // is made from the already moved template.
                for (int i = 0; i < lenth; i++)
                {
                    if (i == 0)
                    {
                        _items[i] = Finder.findChild<ItemUser>(transform, "container_0/itemOrigin");
                        _items[i].transform.localPosition = new Vector3(_items[0].transform.localPosition.x, _items[0].transform.localPosition.y - 120f, _items[0].transform.localPosition.z);
                    }
                    else
                    {
                        _items[i] = Instantiate(_items[0]) as ItemUser;
                    }
                    _items[i].transform.parent = _items[0].transform.parent;
                    // For row 0 the offset is 0, so the template keeps its shifted position.
                    _items[i].transform.localPosition = new Vector3(_items[0].transform.localPosition.x, _items[0].transform.localPosition.y - 220f * i, _items[0].transform.localPosition.z);
                    _items[i].transform.localScale = Vector3.one;
                    _items[i].name = "item_" + i;
                    _items[i].index = i;
                    _items[i].onMouseClick = _onClickItem;
                    _items[i].effect = Evrera.BUTTON_EFFECT.NONE;
                    _items[i].pMask.depth = transform.GetComponent<UIPanel>().depth + i + 1;
                    LayerManager.ChangeLayers(_items[i].transform, _items[0].gameObject.layer);
                }

            }
        }
        #endregion

        #region Items Events
        /// <summary>
        /// Ignores clicks whose target is not an ItemUser. Otherwise it logs that row and calls
        /// WindowsManager.beingDeveloped.
        /// </summary>
        private void _onClickItem(Evrera.MouseEvent2D evt)
        {
            ItemUser btn = evt.target as ItemUser;
            if (null == btn)
            {
                return;
            }
            MonoConsole.log(_items[btn.index]);
            WindowsManager.instance.beingDeveloped();
        }
        #endregion
        #endregion

        /// <summary>
        /// One player's result row: a button that holds the profile, character, rank, name, reward
        /// and score widgets found by child path in _onAwake.
        /// </summary>
        private class ItemUser : Evrera.ButtonForNGUI
        {
            private const string PROFILE_URL = "https://graph.facebook.com/";
            public int index;
            public UIPanel pMask;
            private UITexture _textureProfile;
            private UITexture _spCharacterMain;
            private UISprite _spRankIcon;
            private UILabel _labelRank;
            private UILabel _labelName;
            private UISprite _spRewardIcon;
            private UILabel _labelScore;
            private UILabel _labelBonusScore;
            private UISprite _spBG;
            /// <summary>
            /// Set by the window from the match record; getIsWinner returns it for slotSorting.
            /// </summary>
            public bool bWinner;
            private LabelAnimation _aniScore;
            /// <summary>
            /// Target value of the score count-up animation.
            /// </summary>
            private int _nBaseScore;
            private Api.STUserMatchRecord _userMatchRecord;
            private Api.STGoodsList _rewardItem;
            /// <summary>
            /// Size of the character texture widget as found at awake.
            /// </summary>
            private Vector2 _characterSize;

            #region Overrides
            /// <summary>
            /// Sets the static win/lose captions, then looks up every child widget by path; the
            /// property setters later rely on these references.
            /// </summary>
            protected override void _onAwake()
            {
                base._onAwake();
                _labelInitialized();
                pMask = Finder.findChild<UIPanel>(transform, "pMask");
                _textureProfile = Finder.findChild<UITexture>(transform, "textureProfile");
                _spCharacterMain = Finder.findChild<UITexture>(transform, "characterMain");
                _spRankIcon = Finder.findChild<UISprite>(transform, "spRankIcon");
                _labelRank = Finder.findChild<UILabel>(transform, "labelRank");
                _labelName = Finder.findChild<UILabel>(transform, "labelName");
                _spRewardIcon = Finder.findChild<UISprite>(transform, "spIconScore");
                _labelScore = Finder.findChild<UILabel>(transform, "labelScore");
                _labelBonusScore = Finder.findChild<UILabel>(transform, "pMask/labelBonusScore");
                _spBG = Finder.findChild<UISprite>(transform, "bg");

                _aniScore = Finder.findChild<LabelAnimation>(transform, "labelScore");
                _characterSize = _spCharacterMain.localSize;
            }

            /// <summary>
            /// Unsubscribes _end from the animation's end event so a destroyed row no longer reacts
            /// to it.
            /// </summary>
            protected override void _onDestroy()
            {
                base._onDestroy();
                _aniScore.aniEnd -= _end;

                StopCoroutine(_aniScore.aniPlay());
            }

            private void _labelInitialized()
            {
                UILabel labelOne, labelFour;

                labelOne = Finder.findChild<UILabel>(transform, "labelStaticWin");
                labelFour = Finder.findChild<UILabel>(transform, "labelStaticLose");

                labelOne.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_WIN");
                labelFour.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_LOSE");
            }
            #endregion

            #region Properties
            /// <summary>
            /// Setting a reward picks the icon from the goods type and formats the amount with
            /// "N0", for example 12345 as "12,345" in an English culture. The record setter later
            /// writes the same score label.
            /// </summary>
            public Api.STGoodsList userReward
            {
                get
                {
                    return _rewardItem;
                }
                set
                {
                    _rewardItem = value;
                    _spRewardIcon.spriteName = ProductInspector.instance.ItemIcon(_rewardItem.goodsType);
                    _labelScore.text = _rewardItem.amount.ToString("N0");
                }
            }

            /// <summary>
            /// Returns early if the record, userMatch or matchRanking is null, leaving the row's
            /// previous widgets unchanged. Otherwise it fills the character, profile, name and rank
            /// display, then starts the score animation.
            /// </summary>
            public Api.STUserMatchRecord userMatchRecord
            {
                set
                {
                    _userMatchRecord = value;

                    if (null == _userMatchRecord || null == _userMatchRecord.userMatch || null == _userMatchRecord.userMatch.matchRanking)
                    {
                        return;
                    }

                    Api.STUserCharacter info = null;
                    MCharacter data = null;
                    MCharacter sub = null;
                    info = _userMatchRecord.userMatch.matchRanking.character;
                    // The character texture is looked up by the character value's string form.
                    _spCharacterMain.mainTexture = CharacterInspector.instance.getTexture(info.character.ToString());
                    string[] tempMid = _userMatchRecord.userMatch.matchRanking.gameFriend != null ? _userMatchRecord.userMatch.matchRanking.gameFriend.mid.Split(':') : null;

                    // The placeholder "common_profile_none" texture is used when there is no
                    // friend or the picture URL is empty or null. Otherwise the profile image is
                    // loaded by mid and URL into the texture.
                    if (_userMatchRecord.userMatch.matchRanking.gameFriend == null || _userMatchRecord.userMatch.matchRanking.gameFriend.pictureUrl == string.Empty || _userMatchRecord.userMatch.matchRanking.gameFriend.pictureUrl == null)
                    {
                        _textureProfile.mainTexture = Resources.Load<Texture>("common_profile_none");
                    }
                    else
                    {
                        ProfileLoaderManager.instance.load(_userMatchRecord.userMatch.matchRanking.gameFriend.mid, _userMatchRecord.userMatch.matchRanking.gameFriend.pictureUrl, _textureProfile);
                    }

                    if (_userMatchRecord.userMatch.matchRanking.gameFriend != null)
                        _labelName.text = _userMatchRecord.userMatch.matchRanking.gameFriend.displayName;
                    else
                        _labelName.text = string.Empty;

                    if (_userMatchRecord.userMatch.matchRanking != null)
                    {
                        // In ONE and FOUR, ranking 0 hides both rank widgets, 1 to 3 show a medal
                        // sprite (PATH_MEDAL_RANK plus the number), and any other rank shows the
                        // number as text, for example 5 as "5".
                        if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.ONE || SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR)
                        {
                            switch (_userMatchRecord.userMatch.matchRanking.ranking)
                            {
                                case 0:
                                    _spRankIcon.gameObject.SetActive(false);
                                    _labelRank.gameObject.SetActive(false);
                                    break;
                                case 1:
                                    _spRankIcon.spriteName = PVPResultSpritePath.PATH_MEDAL_RANK + 1;
                                    _spRankIcon.gameObject.SetActive(true);
                                    _labelRank.gameObject.SetActive(false);
                                    break;
                                case 2:
                                    _spRankIcon.spriteName = PVPResultSpritePath.PATH_MEDAL_RANK + 2;
                                    _spRankIcon.gameObject.SetActive(true);
                                    _labelRank.gameObject.SetActive(false);
                                    break;
                                case 3:
                                    _spRankIcon.spriteName = PVPResultSpritePath.PATH_MEDAL_RANK + 3;
                                    _spRankIcon.gameObject.SetActive(true);
                                    _labelRank.gameObject.SetActive(false);
                                    break;
                                default:
                                    _labelRank.text = _userMatchRecord.userMatch.matchRanking.ranking.ToString();
                                    _spRankIcon.gameObject.SetActive(false);
                                    _labelRank.gameObject.SetActive(true);
                                    break;
                            }
                        }
                        else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.TEAM || SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_TEAM)
                        {
                            // Team modes only show the rank label, whose win/lose text was set
                            // earlier by setLabelResultType.
                            _spRankIcon.gameObject.SetActive(false);
                            _labelRank.gameObject.SetActive(true);
                        }
                        else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE)
                        {
                            _spRankIcon.gameObject.SetActive(false);
                            _labelRank.gameObject.SetActive(true);
                        }

                        _nBaseScore = _userMatchRecord.userMatch.matchRanking.score;
                        string sTemp = _resultBonusScore(sub);
                        if (!string.IsNullOrEmpty(sTemp))
                        {
                            _labelBonusScore.text = sTemp;
                            // DOTween moves the bonus label's local Y to 0 over 2 seconds without
                            // snapping. The sound is stopped before it is played so it restarts.
                            _labelBonusScore.transform.DOLocalMoveY(0, 2, false);
                            SoundManager.instance.stop("se_31");
                            SoundManager.instance.play("se_31");
                        }

                        // Runs after _nBaseScore is stored, since the animation reads it.
                        _baseScoreAnimation();
                    }
                }
            }
            #endregion

            #region Functions
            /// <summary>
            /// Marks this row as the local player's by tinting the background.
            /// </summary>
            public void _setMyslot()
            {
                _spBG.color = battleAtlasPath.SP_PATH_COLOR_ME;
            }

            /// <summary>
            /// A zero score has nothing to count, so it writes "0" and calls _end at once.
            /// Otherwise the label counts from 0 up to the score and _end runs when the animation
            /// reports its end.
            /// </summary>
            private void _baseScoreAnimation()
            {
                if (_nBaseScore == 0)
                {
                    _labelScore.text = _nBaseScore.ToString();
                    this._end();

                    return;
                }

                _aniScore.aniSetting(_labelScore, 0, _nBaseScore);
                // The end handler is attached before the coroutine starts so the end event is not
                // missed.
                _aniScore.aniEnd += this._end;
                StartCoroutine(_aniScore.aniPlay());
            }

            /// <summary>
            /// Any row that finishes moves the shared result state from RSULT to WAIT; later rows
            /// set the same value again.
            /// </summary>
            private void _end()
            {
                SharedIngameData.instance.pvpResultState = PVPRESULT_STATE.WAIT;
            }

            public bool getIsWinner()
            {
                return this.bWinner;
            }

            /// <summary>
            /// Only TEAM and COOPERATION_TEAM write text here, the localised win or lose caption
            /// chosen by bWinner. The other modes leave the rank label text unchanged.
            /// </summary>
            public void setLabelResultType()
            {
                if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.ONE || SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR)
                {
                }
                else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.TEAM || SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_TEAM)
                {
                    if (bWinner == true)
                    {
                        _labelRank.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_WIN");
                    }
                    else
                    {
                        _labelRank.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_LOSE");
                    }
                }
                else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE)
                {
                }
            }

            /// <summary>
            /// Returns null for a null character. Otherwise it looks up the character's skill, and
            /// only the two listed skill codes can produce a "+N%" string; every other skill
            /// returns null.
            /// </summary>
            private string _resultBonusScore(MCharacter characterData)
            {
                string result = null;

                if (null == characterData)
                {
                    return null;
                }

                MSkill skillData = CharacterInspector.instance.findSkill(characterData.code);

                if ("SK007" == skillData.code || "SK009" == skillData.code)
                {
                    float raridonFirstBaseSpeed1 = 0.0f;
                    float raridonFirstBaseSpeed2 = 0.0f;
                    int meagPlusScore = 0;
                    float result3 = (int)raridonFirstBaseSpeed1 + (int)raridonFirstBaseSpeed2 + meagPlusScore;
                    if (result3 > 0f)
                    {
                        result = string.Format("+{0}%", raridonFirstBaseSpeed1 + raridonFirstBaseSpeed2);
                    }
                }
                return result;
            }
            #endregion
        }
    }
}
