/*
 * Runs the two-player cooperation waiting room: on awake it looks up its widgets and joins a web
 * socket at the URI in SharedPVPJoinData's join token, then handles every server message in
 * _onReceiveMessageClient. A message is checked for error codes, parsed into a match state
 * according to _playerState, and the state is stored in SharedPVPJoinData before it drives slot
 * updates, dialogs and the countdown. Leaving sends a leave message and hides the socket client,
 * either from the close button or on destroy, but only while the countdown has not started.
 */
using System;
using UnityEngine;
using Api;
using Evrera;
using Evrera.Net;
using CALROTRO.Model;
using JsonFx.Json;

namespace Game
{
    public class CooperationWindow : MonoWindow
    {
        /// <summary>
        /// Selects how the next message is read: JOIN expects a join reply, STAY expects renew
        /// updates, and START makes _onReceiveMessageGetMatchState return null, so later messages
        /// only get the error-code checks.
        /// </summary>
        private enum PlayerState
        {
            JOIN,
            STAY,
            START,
        }
        private PlayerState _playerState;
        private const int USER_STATE_ROOM = 3;
        private const int PLAYER_COUNT = 2;

        private ButtonForNGUI _btnClose;
        private UISprite _spTitle;
        /// <summary>
        /// Indexed by the player's position in matchState.players, not by who is local: slot 0
        /// always receives the first, host, player even when that is the other player.
        /// </summary>
        private CooperationSlot[] _playerSlot = new CooperationSlot[PLAYER_COUNT];
        private int _mySlotNum = 0;
        private CountDown _countDown;

        // harmony
        private Transform transContainerHarmony;
        private UILabel labelHarmony;
        private UILabel labelHarmonyDesc;


        protected override void _onAwake()
        {
            base._onAwake();

            LayerManager.ChangeLayers(transform, "UI");
            _setComponent();
        }


        public override void init()
        {
            base.init();

            _labelInitialized();

            if (param["isPrivateRoom"] != null)
            {
                _countDown.isPrivateRoom = Convert.ToBoolean(param["isPrivateRoom"]);
            }
        }

        private void _labelInitialized()
        {
            UILabel label = Finder.findChild<UILabel>(transform, "container_0/ContainerTitle/SptitleBG/Label");
            label.text = Languages.instance.find("COOPERATION_TITLE");

            UILabel labelAcceptance = Finder.findChild<UILabel>(transform, "container_0/ContainerTitle/TxtState");
            labelAcceptance.text = Languages.instance.find("STAGE_LABEL_PLAYOTHERS_ROOM_TEXT");
        }

        /// <summary>
        /// Destroying the window before the countdown starts counts as leaving the room; once it
        /// has started, no leave message is sent from here.
        /// </summary>
        protected override void _onDestroy()
        {
            if (!_countDown.getStartState())
            {
                _onLeave();
            }

            base._onDestroy();
        }


        /// <summary>
        /// Shared exit path that restores normal time scale before leaving; with bSceneChange true
        /// it also changes to the scene stored in SharedIngameData, which is what the server error
        /// dialogs use.
        /// </summary>
        private void _onLeave(bool bSceneChange = false)
        {
            Time.timeScale = 1;
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();

            if (bSceneChange)
            {
                SceneChanger.instance.change(SharedIngameData.instance.scene, true, false);
            }
        }
        /// <summary>
        /// _countDown is found first because the close handler queries its start state and
        /// _setSocketListener sets its heart effect depth from this window's UIPanel.
        /// </summary>
        private void _setComponent()
        {
            _countDown = Finder.findChild<CountDown>(transform, "container_0/ContainerCountDown");
            _countDown.roomType = CountDown.RoomType.COOPERATION;

            _playerSlot[0] = Finder.findChild<CooperationSlot>(transform, "container_0/ContainerCharacterSlot/ContainerSlotMe");
            _playerSlot[1] = Finder.findChild<CooperationSlot>(transform, "container_0/ContainerCharacterSlot/ContainerSlotOther");
            _playerSlot[0].setSlotNum(0);
            _playerSlot[1].setSlotNum(1);

            _spTitle = Finder.findChild<UISprite>(transform, "container_0/ContainerTitle/SpTitle");
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "container_0/BtnClose");
            _btnClose.onMouseClick = _onClickBtn;

            _setSocketListener();

            transContainerHarmony = Finder.findChild<Transform>(transform, "container_0/ContainerCharacterSlot/ContainerHarmony");
            labelHarmony = Finder.findChild<UILabel>(transform, "container_0/ContainerCharacterSlot/ContainerHarmony/SpBG/HarmonyLabel");
            labelHarmonyDesc = Finder.findChild<UILabel>(transform, "container_0/ContainerCharacterSlot/ContainerHarmony/StaticLabel");
            transContainerHarmony.gameObject.SetActive(false);
        }

        /// <summary>
        /// The close button works only before the countdown starts; later clicks fall through and
        /// do nothing.
        /// </summary>
        private void _onClickBtn(MouseEvent2D evt)
        {
            if (evt.target == _btnClose)
            {
                if (!_countDown.getStartState())
                {
                    _onLeave();
                    hide();
                    return;
                }
            }
        }

        // Client to Client Server
        private void _setSocketListener()
        {
            WebSocketClient.instance.joinWebSocket(SharedPVPJoinData.instance.joinToken.uri);
            WebSocketClient.instance.SetReceiveMsgListener(_onReceiveMessageClient);
            _countDown.setHeartEffectDepth(GetComponent<UIPanel>().depth);
        }


        private void _onNotDataClose(BaseModel m)
        {
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();


            hide();
        }

        #region [subscriber event]  client socket _onReceiveMessageClient(string _msg)
        void _onReceiveMessageClient(string _msg)
        {
            MonoConsole.log("[ Client Message(9001) ] ----- CLI <- SVR [LOG] : " + _msg);


            // The message is parsed twice: first as BaseWebSocketMessage just to read its error
            // code, then again in _onReceiveMessageGetMatchState as the reply type matching
            // _playerState.
            BaseWebSocketMessage objData = JsonReader.Deserialize<BaseWebSocketMessage>(_msg);
            if (objData == null)
            {
                WindowParam param = new WindowParam();
                param["msg"] = Languages.instance.find("PVP_ROOM_NOT_INFO");
                param.onClose = _onNotDataClose;
                param.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(param);

                return;
            }

            // Codes 10007 and 10006 both close through _onCloseBtn, which leaves and changes
            // scene; they differ only in the text key shown.
            if (objData.code == 10007)
            {
                WindowParam param = new WindowParam();
                param["msg"] = Languages.instance.find("MATCH_IS_FULL");
                param.onClose = _onCloseBtn;
                param.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(param);
                return;
            }
            else if (objData.code == 10006)
            {
                WindowParam param = new WindowParam();
                param["msg"] = Languages.instance.find("PVP_ROOM_NOT_INFO");
                param.onClose = _onCloseBtn;
                param.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(param);
                return;
            }

            MMatchState matchState = _onReceiveMessageGetMatchState(_msg);
            if (matchState == null) return;
            SharedPVPJoinData.instance.MatchState = matchState;

            // The code check must run first: code 3 sets _playerState to START there, and the slot
            // update checks that state to start the countdown in the same message.
            _onReceiveMessageCodeCheck(matchState.code);
            _onReceiveMessageSetDecrpytPlayerData(matchState);

            if (matchState.code == 3)
            {
                Debug.Log(" ===========  onMatchStateChange : " + MatchStateCode.READY0 + "    Harmony : " + matchState.harmony);

                if (matchState.harmony == 0)
                {
                    transContainerHarmony.gameObject.SetActive(false);
                }
                else
                {
                    transContainerHarmony.gameObject.SetActive(true);
                    labelHarmony.text = string.Format("{0}", matchState.harmony);

                    // Keeps the nickname of the player whose mid differs from the local one; with
                    // several such players the last wins, and with none it stays empty.
                    string nickName = string.Empty;
                    for (int i = 0; i < matchState.players.Length; ++i)
                    {
                        userInfo info = CryptUtility.Decrpyt(matchState.players[i].encryptedInfo, SharedPVPJoinData.instance.joinToken.key);
                        if (info.mid == Player.instance.m.mid) continue;

                        nickName = info.name;
                    }

                    // Bands include their upper bound: 30 picks MATCHRANGE_0, 45 or 60 picks
                    // MATCHRANGE_1, 61 picks MATCHRANGE_2; a negative harmony also lands in the
                    // first band.
                    if (matchState.harmony <= 30)
                    {
                        labelHarmonyDesc.text = string.Format(Languages.instance.find("MATCHRANGE_0"), nickName);
                    }
                    else if (matchState.harmony <= 60)
                    {
                        labelHarmonyDesc.text = string.Format(Languages.instance.find("MATCHRANGE_1"), nickName);
                    }
                    else
                    {
                        labelHarmonyDesc.text = string.Format(Languages.instance.find("MATCHRANGE_2"), nickName);
                    }
                }
            }
        }

        private void _onCloseBtn(BaseModel m)
        {
            _onLeave(true);
        }

        private MMatchState _onReceiveMessageGetMatchState(string _msg)
        {
            MMatchState matchState = null;

            if (_playerState == PlayerState.JOIN)
            {
                MRoomJoin objData = JsonReader.Deserialize<MRoomJoin>(_msg);
                // A join reply carrying msg moves the player to STAY and sets _initialized even
                // when result is null, so the next message is read as a renew update.
                if (objData.msg != null)
                {
                    _playerState = PlayerState.STAY;
                    if (objData.result != null)
                    {
                        matchState = objData.result.matchState;

                        if (objData.result.match != null)
                        {
                            SharedPVPJoinData.instance.Match = objData.result.match;
                        }
                    }
                    _initialized = true;
                }
            }
            else if (_playerState == PlayerState.STAY)
            {
                MRoomRenew param = JsonReader.Deserialize<MRoomRenew>(_msg);
                if (param.param != null)
                {
                    matchState = param.param.matchState;
                }
            }

            return matchState;
        }

        /// <summary>
        /// Code 2 clears both slots and restarts the wait timer, 3 enters START and disables
        /// closing, 11 shows the room-destroyed dialog; any other code changes nothing here.
        /// </summary>
        private void _onReceiveMessageCodeCheck(int code)
        {
            switch (code)
            {
                case 2:
                    for(int i = 0; i < PLAYER_COUNT; ++i)
                        _playerSlot[i]._onInit();
                    
                    _countDown.waitTimeReset();
                    break;

                case 3:
                    _playerState = PlayerState.START;
                    _btnClose.enable = false;
                    break;

                case 11:
                    WindowParam param = new WindowParam();
                    param["msg"] = Languages.instance.find("PVP_ROOM_DESTROY");
                    param.onClose = _onCloseBtn;
                    param.aniType = WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(param);
                    break;
            }
        }

        /// <summary>
        /// Each decrypted player goes into the slot with the same index; slot 0 is marked host and
        /// the countdown learns whether the local player is that host, while the local player's
        /// slot also gets setSlotMe and its index in _mySlotNum.
        /// </summary>
        private void _onReceiveMessageSetDecrpytPlayerData(MMatchState matchState)
        {
            for (int i = 0; i < matchState.players.Length; i++)
            {
                userInfo info = CryptUtility.Decrpyt(matchState.players[i].encryptedInfo, SharedPVPJoinData.instance.joinToken.key);

                // 1명 생성시 카운트다운 초기화
                if (matchState.players.Length != PLAYER_COUNT)
                {
                    _countDown.waitTimeReset();
                }

                if (i == 0)
                {
                    _playerSlot[i].bHost = true;
                    _countDown._setHost(info.mid == Player.instance.m.mid);
                }

                // 자기자신이 아닐때
                if (info.mid != Player.instance.m.mid)
                {
                    _playerSlot[i].setUserInfo(info);

                    continue;
                }

                _playerSlot[i].setUserInfo(info);
                _mySlotNum = i;
                _playerSlot[i].setSlotMe();
            }

            // START was set by code 3 earlier in this same message, so the countdown coroutine
            // starts now and the close button is taken out of view.
            if (_playerState == PlayerState.START)
            {
                StartCoroutine(_countDown._countDown(1.0f));
                _btnClose.enable = false;
                _btnClose.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
