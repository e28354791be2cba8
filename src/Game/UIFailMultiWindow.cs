/*
 * Shows the popup after a failed multiplayer game and lets the player retry the same stage as a
 * cooperative match. init reads the game type and stage number from the window param. The multi
 * button leaves the current socket session and then sends one of two matchmaking requests: a boss
 * match or a normal cooperative match. Each response writes the match join token into
 * SharedPVPJoinData. In a normal match, a host player converts the stage map and posts it to
 * match/stage/init before the cooperation room opens, while a guest opens the room at once.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Api;
using JsonFx.Json;
using Evrera;
using Evrera.Net;
using Character;
using Random = UnityEngine.Random;

/*
 * 멀티 게임 실패 팝업
 */

namespace Game
{
    public class UIFailMultiWindow : MonoWindow
    {
        Evrera.ButtonForNGUI _btnClose;
        Evrera.ButtonForNGUI _btnMulti;

        /** UI Label **/
        UILabel _txtDesc;

        /// <summary>
        /// Compared against "boss" to pick the boss path; any other value, including null when the
        /// param had no "Type", takes the normal cooperative path.
        /// </summary>
        string _strGameType;
        /// <summary>
        /// Stays 0 when the param has no "StageNum", and is then sent as stage 0.
        /// </summary>
        int _nStageNum;

        #region [Base Action]
        public UIFailMultiWindow() { }

        override protected void _onAwake()
        {
            base._onAwake();

            _btnClose = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_0/ContainerTopUI/BtnClose");

            // Each click handler checks evt.target itself, so a stray event from another object is
            // ignored.
            _btnClose.onMouseClick = new Evrera.ButtonForNGUI.__onMouseEvent(_onClickBtnClose);

            _btnMulti = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_0/btnMulti");

            _btnMulti.onMouseClick = new Evrera.ButtonForNGUI.__onMouseEvent(_onClickBtnMulti);

            _txtDesc = Finder.findChild<UILabel>(transform, "Container_0/txt_Label");
            _txtDesc.text = string.Empty;
        }

        public override void init()
        {
            base.init();

            // Both keys are optional, so a missing key leaves the field at its default.
            if (param["Type"] != null)
            {
                _strGameType = param["Type"].ToString();
            }

            if (param["StageNum"] != null)
            {
                _nStageNum = Convert.ToInt32(param["StageNum"]);
            }

            _txtDesc.text = Languages.instance.find("MSG_DESC_FAILMULTI");

            _initialized = true;
        }

		public override void hide ()
		{
			base.hide ();

			// Every way out of this popup goes through hide, including _createCooperationWindow,
			// so the failure counters are cleared even when the player moves on into a room.
			Player.instance.LastFailedStageNum = 0;
			Player.instance.ContinuousFailedCount = 0;
		}
		#endregion

		#region [Callback]
		void _onClickBtnClose(MouseEvent2D evt)
        {
            if(evt.target != _btnClose)
                return;

            hide();
        }

        void _onClickBtnMulti(MouseEvent2D evt)
        {
            if (evt.target != _btnMulti)
                return;

            // Exact, case-sensitive string match; "Boss" would take the normal path.
            if (_strGameType == "boss")
            {
                _cooperationMakingBoss();
            }else {
                _reqCooperationMaking();
            }
        }

        #endregion

        private void _reqCooperationMaking() {

            // The old socket session is left and hidden before the new match request, so the
            // response can set up a fresh join token.
            WebSocketClient.instance.sendLeave();

            WebSocketClient.instance.hide();

            Http h = new Http();
            STCoopMaking coop = new STCoopMaking();

            coop.stageNum = _nStageNum;
            coop.mode = 2;
            coop.seq = (int)1;
            coop.usedGoods = null;

            h.addParam(coop);
            h.send("match/cooperationMaking", "get", _onLoadCooperationMaking);
        }

        private void _cooperationMakingBoss() {
            // The boss path records the stage before the request, while the normal path records it
            // in _onLoadCooperationMaking after the response.
            Player.instance.lastPlayedStageNum = _nStageNum;

            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();

            Http h = new Http();
            STBossCooper coop = new STBossCooper();
            coop.stageNum = _nStageNum;
            coop.mode = 2;
            coop.seq = (int)1;
            coop.usedGoods = null;
            // Boss retries always request the EASY difficulty.
            coop.difficulty = "EASY";

            h.addParam(coop);
            h.send("match/matchMaking", "get", _onLoadCooperationMakingBoss);
        }

        void _onLoadCooperationMaking(Response res)
        {
            Player.instance.lastPlayedStageNum = _nStageNum;

            SharedPVPJoinData.instance.pvpMode = (SharedPVPJoinData.PVPMode)SharedPVPJoinData.PVPMode.COOPERATION_NORMAL;

            // This must run before the host check below, because joinToken.host is read from the
            // token written here.
            _setMatchData(res.result.matchJoinToken);

            STPlayMap playmap = (STPlayMap)res.result.stageInfo;

            if (SharedPVPJoinData.instance.joinToken.host)
            {
                // Only the host converts the raw blocks and pairs into puzzle data and uploads the
                // serialized one-element map array, keyed by matchKey.
                playmap.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(playmap.blocks, playmap.pairs);
                STPlayMap[] listPlayMap = new STPlayMap[] { playmap };

                SharedPVPJoinData.instance.pvpPlaymap = listPlayMap;

                string str = (string)JsonWriter.Serialize(listPlayMap);

                Http http = new Http();
                STCoopStageInit initMap = new STCoopStageInit();
                initMap.matchKey = SharedPVPJoinData.instance.joinToken.matchKey;
                initMap.stageInfos = str;

                http.addParam(initMap);
                http.send("match/stage/init", "post", _onResponseCoopInitStage);
            }
            else {
                // A guest stores the map without filling convertBlocks and skips the stage upload.
                STPlayMap[] listPlayMap = new STPlayMap[] { playmap };

                SharedPVPJoinData.instance.pvpPlaymap = listPlayMap;

                _createCooperationWindow();
            }
        }

        private void _createCooperationWindow() {

            // The list is set to null just before it is passed as "equipItem", so the room always
            // receives null from this popup.
            SharedIngameData.instance.usedEquipItemList = null;

            WindowParam w = new WindowParam();
            // Closing the room clears the shared match data through _onCooperationCancel.
            w.onClose = _onCooperationCancel;
            w["equipItem"] = SharedIngameData.instance.usedEquipItemList;
            w.aniType = WindowAniType.THREAD_DROP;

            // The cancel key is turned off for the room, so only the room's own controls close it.
            w.autoCloseViaCancelKey = false;
            
            WindowsManager.instance.show<CooperationWindow>("ui/ui_roomCooperationWindow", w);

            // This popup hides after the room is shown, which also resets the failure counters.
            hide();
        }

        void _onCooperationCancel(BaseModel m) {
            SharedPVPJoinData.instance.clear();
        }

        void _onLoadCooperationMakingBoss(Response res)
        {
            SharedPVPJoinData.instance.pvpMode = (SharedPVPJoinData.PVPMode)SharedPVPJoinData.PVPMode.COOPERATION_BOSS;

            _setMatchData(res.result.matchJoinToken);

            _createCooperationWindow();
        }

        void _onResponseCoopInitStage(Response res)
        {
            // The room opens only when the code is 200 and the message is "SUCCESS"; any other
            // response clears the shared match data and leaves this popup open.
            if (res.code == 200)
            {
                if (res.msg == "SUCCESS")
                {
                    //방에 들어감
                    _createCooperationWindow();
                }
                else {
                    _resetCooperationMakingData();
                }
            }
            else {
                _resetCooperationMakingData();
            }
        }

        void _resetCooperationMakingData() { 
            //멀티게임 정보 제거
            SharedPVPJoinData.instance.clear();
        }

        /// <summary>
        /// Copies each field into the existing joinToken instead of replacing the object, so any
        /// other references to that token see the new values.
        /// </summary>
        void _setMatchData(STMatchJoinToken matchData) {
            SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
            SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
            SharedPVPJoinData.instance.joinToken.token = matchData.token;
            SharedPVPJoinData.instance.joinToken.key = matchData.key;
            SharedPVPJoinData.instance.joinToken.host = matchData.host;
            SharedPVPJoinData.instance.joinToken.matchType = matchData.matchType;
            SharedPVPJoinData.instance.joinToken.bossCooperation = matchData.bossCooperation;
            SharedPVPJoinData.instance.joinToken.stageNum = matchData.stageNum;
        }
    }
}
