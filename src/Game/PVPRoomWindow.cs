/*
 * Runs the PVP waiting room, from the checks before joining a match to the start of the countdown.
 * On awake it finds its UI, hides the player slots, and chains callbacks in order: the heart check
 * over HTTP, then the product map, then character metadata if it is not yet loaded, and finally
 * the match WebSocket join. Each socket message is parsed according to `_playerState` (JOIN, then
 * STAY, then START). The message's match state is stored in `SharedPVPJoinData` and its status
 * code is handled. The encrypted player entries are then decrypted and fill the slots, with NPCs
 * appearing one after another on random delays. When the state reaches START, the countdown runs
 * after the longest of those delays.
 */
using UnityEngine;
using System.Collections;
using Evrera;

using JsonFx.Json;
using Evrera.Net;

using System;
using System.Collections.Generic;

namespace Game
{
    public class PVPRoomWindow : MonoWindow
    {
        /// <summary>
        /// Room phase that picks how the next socket message is parsed: JOIN until the first join
        /// reply carrying `msg`, STAY for later renew messages, START once status code 3 arrives.
        /// </summary>
        private enum PlayerState
        { JOIN, STAY, START }

        
        private PlayerState _playerState;

        /// <summary>
        /// Fixed slot count; it sizes `_playerSlot` and the delay array from `randumTime`, so a
        /// match state with more players than this would index past both.
        /// </summary>
        private const int PLAYER_SLOT = 4;
        private const int FONT_ICON_VS = 3;
        private const float SEQUENTIALLY_TIME = 1;
        private const string containerName = "container_0";

        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnStart;
        
        private bool _isActiveBtnStart;
        /// <summary>
        /// Taken from `match.numUser` in the join reply. It bounds the slot resets and is compared
        /// with the player count to decide host handling. It stays 0 until a join reply carries a
        /// match.
        /// </summary>
        private int _nMaxSlot; //  room setting
        private int _nMySlotNum;
        /// <summary>
        /// Reset to 0 on awake, then overwritten by `randumTime` on every message with the largest
        /// NPC join delay, so `_start` fires only after the last delayed slot fills.
        /// </summary>
        private float _fStartDelay;

        private PVPRoomPlayerSlot[] _playerSlot = new PVPRoomPlayerSlot[PLAYER_SLOT];
        private UISprite[] _spFontVS = new UISprite[FONT_ICON_VS];

        private CountDown _countDown;
        
        private UILabel _txtState;
        private GameObject _objMiniLoader;
        
        protected override void _onAwake()
        {
            base._onAwake();
            // Device input stays disabled while the room is open and is re-enabled in
            // `_onDestroy`.
            DeviceInputManager.instance.enable = false;
            LayerManager.ChangeLayers(this.transform, "UI");
            SharedPVPJoinData.instance.isContinue = false;  // 컨티뉴 이벤트에서 사용중 사용그 후 리셋
            _fStartDelay = 0f;

            // Starts the whole callback chain; no socket listener exists until the heart, product
            // and meta steps finish.
            _setComponent();
        }

        public override void init()
        {
            base.init();

            _labelInitialized();
        }

        private void _labelInitialized()
        {
            UILabel lbState = Finder.findChild<UILabel>(this.transform, containerName + "/ContainerTitle/TxtState");
        }

        private void _onloadCharacterMeta(Api.Response res)
        {
            // Last step of the meta branch taken by `_getProductData`: it stores the metas and
            // next-level requirements, then finally opens the socket.
            CharacterInspector.instance.setCharacterMetas(res.result.characterMetas);

            // The product callback has already done its job by this point, so it is cleared to
            // stop a later product result from re-entering this window.
            ProductInspector.instance.onProductNomalResult = null;
            // 레벨 다음달성 정보 조회
            Dictionary<string, int> characterNextLevelRequires = res.result.characterNextLevelRequires;
            Dictionary<string, int> nextLevelCoinRequires = res.result.nextLevelCoinRequires;

            Player.instance.SetCharNextLevelRequires(characterNextLevelRequires);
            Player.instance.SetCharNextLevelCoinRequires(nextLevelCoinRequires);

            _setSocketListener();
        }

        protected override void _onDestroy()
        {
            base._onDestroy();
            Time.timeScale = 1f;

            // Stops any pending `_SequentiallyJoinPlayer` coroutines so they cannot touch slots
            // after destruction.
            StopAllCoroutines();

            _btnStart.onMouseClick -= new ButtonForNGUI.__onMouseEvent(_btnClick);
            
            // Once the countdown has started the match is underway, so the socket is left open;
            // otherwise leaving the window also leaves the room.
            if (!_countDown.getStartState())
            {
                _onLeave();
            }

            // Clears the product callback in case the window closes before `_getProductData` ran.
            ProductInspector.instance.onProductNomalResult = null;
            DeviceInputManager.instance.enable = true;
        }

        private void _onLeave(bool bSceneChange = false)
        {
            Time.timeScale = 1f;
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
        }

        private void _setComponent()
        {
            _btnStart = Finder.findChild<ButtonForNGUI>(this.transform, containerName + "/BtnStart");
            _btnStart.onMouseClick += new ButtonForNGUI.__onMouseEvent(_btnClick);
            // The start button stays hidden until a match state message sets its visibility.
            _btnStart.gameObject.SetActive(false);

            _countDown = Finder.findChild<CountDown>(this.transform, containerName + "/ContainerCountDown");
            _countDown.roomType = CountDown.RoomType.PVP;
            
            _txtState = Finder.findChild<UILabel>(transform, "container_0/foundation/frame/spWindowTitle/spBg/Label_Title");

            // Looks up the three VS icons (`Spicon0` to `Spicon2`) and hides them;
            // `_setActivePlayslot` later shows the ones the mode needs.
            for (int nSlot = 0; nSlot < FONT_ICON_VS; nSlot++)
            {
                _spFontVS[nSlot] = Finder.findChild<UISprite>(this.transform, containerName + "/ContainerVSImg/Spicon" + nSlot);
                _spFontVS[nSlot].gameObject.SetActive(false);
            }



            _setPlayerSlot();

            Http http = new Http();

            // The reply is handled by `_getPlayerInfo`, the first link in the chain that ends in
            // `_setSocketListener`.
            http.send("service/heart", "get", new Http.__CallBack(_getPlayerInfo)); 
        }

        private void _getPlayerInfo(Api.Response res)
        {
            // A lack-of-heart dialog is shown only when all three hold: the entrance type is not
            // 1, a league type is set, and the player has zero or fewer hearts. Its close handler
            // reads the `battleTuto` value to send the player back to the story world.
            if (SharedPVPJoinData.instance._entranceType != 1 && SharedPVPJoinData.instance.CurMatchLeagueType != MatchLeagueType.NONE && Player.instance.m.totalHeart <= 0)
            {
                WindowParam windowParam = new WindowParam();
                windowParam["msg"] = Languages.instance.find("LACK_OF_HEART");
                windowParam.onClose = _onCloseBtn;
                windowParam.aniType = WindowAniType.THREAD_DROP;
                windowParam["battleTuto"] = "noHeart";
                WindowsManager.instance.ShowMsgDialog(windowParam);
            }

            // The product map is requested even when the heart dialog was shown, so the chain
            // continues underneath that dialog.
            ProductInspector.instance.onProductNomalResult = new ProductInspector.__OnProductResult(_getProductData);
            ProductInspector.instance.getProductsMap();
        }

        /// <summary>
        /// pvp room에서 플레이어 슬롯 * 4 초기 셋팅
        /// </summary>
        private void _setPlayerSlot()
        {
            for (int nSlot = 0; nSlot < PLAYER_SLOT; nSlot++)
            {
                // Slot objects are found by index in their names (`PlayerSlot_0` to
                // `PlayerSlot_3`), and each slot is told its own index.
                _playerSlot[nSlot] = Finder.findChild<PVPRoomPlayerSlot>(this.transform, containerName + "/ContainerPlayer/PlayerSlot_" + nSlot);
                _playerSlot[nSlot].setSlotNum(nSlot);
                _playerSlot[nSlot].gameObject.SetActive(false);
            }
        }

        private void _setSocketListener()
        {
            MonoConsole.log("*** joinToken.uri ***  + " + SharedPVPJoinData.instance.joinToken.uri);

            // `joinToken` must already be filled in `SharedPVPJoinData` before this window opens;
            // its `key` is also used later to decrypt player info.
            WebSocketClient.instance.joinWebSocket(SharedPVPJoinData.instance.joinToken.uri);

            WebSocketClient.instance.SetReceiveMsgListener(_onReceiveMessageClient);
        }

        private void _getProductData(Api.STProductsMap productsMapNomal)
        {
            // Skips the `character/meta` request when skill metas are already cached and joins the
            // socket right away.
            if (CharacterInspector.instance.hasSkillMetas() == true)
            {
                _setSocketListener();
            }
            else
            {
                Http http = new Http();
                http.send("character/meta", "get", new Http.__CallBack(_onloadCharacterMeta));
            }
        }

        /// <summary>
        /// 메시지 받는 부분만 따로 가져옴
        /// </summary>
        private void _onReceiveMessageClient(string _msg)
        {
            MonoConsole.log("[pvp room socket]-----", _msg);
            // The first parse reads only the shared fields such as `code`; the full message is
            // parsed again as a join or renew type further down.
            BaseWebSocketMessage baseMessage = JsonReader.Deserialize<BaseWebSocketMessage>(_msg);

            // A message that cannot be read as a base message shows a no-info dialog whose close
            // handler leaves the room and returns to the story world.
            if (baseMessage == null)
            {
                WindowParam windowParam = new WindowParam();
                windowParam["msg"] = Languages.instance.find("PVP_ROOM_NOT_INFO");
                windowParam.onClose = _onNotDataClose;
                windowParam.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(windowParam);
                return;
            }

            // Codes 10007 and 10010 show the `MATCH_IS_FULL` text, and 10006 shows
            // `PVP_ROOM_NOT_INFO`. All three close through `_onCloseBtn` and stop processing here.
            if (baseMessage.code == 10007)
            {
                WindowParam windowParam_FULL = new WindowParam();
                windowParam_FULL["msg"] = Languages.instance.find("MATCH_IS_FULL");
                windowParam_FULL.onClose = _onCloseBtn;
                windowParam_FULL.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(windowParam_FULL);
                return;
            }
            else if (baseMessage.code == 10006)
            {
                WindowParam windowParam = new WindowParam();
                windowParam["msg"] = Languages.instance.find("PVP_ROOM_NOT_INFO");
                windowParam.onClose = _onCloseBtn;
                windowParam.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(windowParam);
                return;
            }
            else if (baseMessage.code == 10010)
            {
                WindowParam windowParam_FRIEND_FULL = new WindowParam();
                windowParam_FRIEND_FULL["msg"] = Languages.instance.find("MATCH_IS_FULL");
                windowParam_FRIEND_FULL.onClose = _onCloseBtn;
                windowParam_FRIEND_FULL.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(windowParam_FRIEND_FULL);
                return;
            }

                MMatchState matchState = _onReceiveMessageGetMatchState(_msg); 

            // This is null when a join reply has no `msg` or no result, when a renew message has
            // no `param`, or when the state is already START. Such messages are ignored.
            if(matchState == null)
            {
                return;
            }

            SharedPVPJoinData.instance.MatchState = matchState;

            // The code is handled before the players are processed, so code 3 sets START in time
            // for the start check at the end of `_onReceiveMessageSetDecrpytPlayerData`.
            _onReceiveMessageCodeCheck(matchState.code);
            _onReceiveMessageSetDecrpytPlayerData(matchState);

            MonoConsole.log(" ***  match state *** ", matchState);
        }

        /// <summary>
        /// message에서 match 데이터를 얻어옴.
        /// </summary>
        private MMatchState _onReceiveMessageGetMatchState(string _msg)
        {
            MMatchState matchState = null;
            
            // Only the first join reply that carries `msg` moves the state to STAY and lays out
            // the slots. Replies without `msg` leave the state at JOIN, so the next message is
            // parsed as a join again.
            if (_playerState == PlayerState.JOIN)
            {
                MRoomJoin roomJoin = JsonReader.Deserialize<MRoomJoin>(_msg);

                if (roomJoin.msg != null)
                {
                    _playerState = PlayerState.STAY;
                    
                    if (roomJoin.result != null)
                    {
                        matchState = roomJoin.result.matchState;
                        
                        if (roomJoin.result.match != null)
                        {
                            _nMaxSlot = roomJoin.result.match.numUser;
                        }
                    }

                    // Layout runs after `_nMaxSlot` is set, because it resets slots up to that
                    // count.
                    _setActivePlayslot();

                    if (roomJoin.result != null && roomJoin.result.match != null)
                    {
                        SharedPVPJoinData.instance.Match = roomJoin.result.match;
                    }
                }
            }
            else if (_playerState == PlayerState.STAY)
            {
                MRoomRenew roomRenew = JsonReader.Deserialize<MRoomRenew>(_msg);

                if (roomRenew.param != null)
                {
                    matchState = roomRenew.param.matchState;
                }
            }
            
            return matchState;

        }

        private void _onReceiveMessageCodeCheck(int code)
        {
            switch (code)
            {
                case 2:
                    // Code 2 clears the first `_nMaxSlot` slots before this message's players are
                    // filled in again.
                    for (int slot = 0; slot < _nMaxSlot; slot++)
                    {
                        _playerSlot[slot].reset();
                    }

                    break;

                case 3:
                    _playerState = PlayerState.START;

                    break;

                case 11:
                    WindowParam param = new WindowParam();
                    param["msg"] = Languages.instance.find("PVP_ROOM_DESTROY");
                    param.onClose = _onCloseBtn;
                    param.aniType = WindowAniType.THREAD_DROP;
                    // Code 11 uses the generic dialogue window rather than `ShowMsgDialog`, and
                    // its close handler goes through `_onCloseBtn`.
                    WindowsManager.instance.dialogue<DialogueBaseWindow>("ui/ui_dialogueBaseWindow", param, true);
                    break;

                default:
                    break;
            }
        }

        private void _onReceiveMessageSetDecrpytPlayerData(MMatchState matchState)
        {
            // Delays are drawn fresh for every message; each is passed to a player's join
            // coroutine by the player's index in the message.
            float[] randomTime = randumTime(0.01f, 0.5f);

            for (int nCnt = 0; nCnt < matchState.players.Length; nCnt++)
            {
                userInfo user = CryptUtility.Decrpyt(matchState.players[nCnt].encryptedInfo, SharedPVPJoinData.instance.joinToken.key);

                // Host marking happens only while the room is not yet full, and it targets the
                // slot at the loop index `nCnt`, not the slot at the player's `position`.
                if (_nMaxSlot != matchState.players.Length)
                {
                    // The local player is host when they are the first entry and this entry sits
                    // at position 0. In that case the countdown is switched to host mode and its
                    // wait timer restarts.
                    if (matchState.players[0].mid == Player.instance.m.mid && matchState.players[nCnt].position == 0)
                    {
                        _isActiveBtnStart = false;
                        _playerSlot[nCnt].bHost = true;

                        _countDown._setHost(true);
                        _countDown.waitTimeReset();
                    }
                    else if (matchState.players[nCnt].position == 0)
                    {
                        _playerSlot[nCnt].bHost = true;
                    }
                    // `_isActiveBtnStart` is only ever assigned false here, so this keeps the
                    // start button hidden.
                    _btnStart.gameObject.SetActive(_isActiveBtnStart);
                }

                // Entries that fail to decrypt are skipped, so their slot stays as it was.
                if (user != null && matchState.players[nCnt] != null)
                {
                    StartCoroutine(_SequentiallyJoinPlayer(matchState.players[nCnt], user, randomTime[nCnt]));
                }
            }
            
            if (_playerState == PlayerState.START)
            {
                // Delaying by `_fStartDelay`, the largest NPC delay, lets every NPC slot fill
                // before the countdown coroutine starts.
                Invoke("_start", _fStartDelay);
                
                WindowsManager.instance.RemoveWindowExceptSelectOne(this);
            }
        }

        /// <summary>
        /// Each draw uses the previous draw as its new minimum, so the values never decrease.
        /// Example with min 0.01 and max 0.5: a first draw of 0.2 makes the next range 0.2 to 0.7;
        /// a second draw of 0.5 makes the next range 0.5 to 1.2.
        /// </summary>
        private float[] randumTime(float min, float max)
        {
            float[] ranTime = new float[PLAYER_SLOT];
            float tempMin = min;
            float tempMax = max;

            for (int nCnt = 0; nCnt < ranTime.Length; nCnt++)
            {
                ranTime[nCnt] = UnityEngine.Random.Range(tempMin, tempMax);

                // The upper bound grows by the new minimum each time, so later slots can wait well
                // past the initial `max`.
                if (tempMin < ranTime[nCnt])
                {
                    tempMin = ranTime[nCnt];
                    tempMax = tempMin + tempMax;
                }

                // The first value seeds `_fStartDelay`, and later values replace it only when
                // larger. It ends as the largest value, which is also the last one.
                if (nCnt == 0)
                {
                    _fStartDelay = ranTime[nCnt];
                }

                if (_fStartDelay < ranTime[nCnt])
                {
                    _fStartDelay = ranTime[nCnt];
                }
            }

            return ranTime;
        }

        private IEnumerator _SequentiallyJoinPlayer(MPVPPlayer player, userInfo user, float delay)
        {
            float time = 0;

            // Only NPCs wait their random delay; real players fill their slot right away.
            if (user.npc)
            {
                time = delay;
            }

            yield return new WaitForSeconds(time);
                
            if (user.mid == Player.instance.m.mid)
            {
                // For the local player's own slot, its index is recorded in `_nMySlotNum`. Every
                // slot's invite button then follows whether that own slot was marked host.
                _playerSlot[player.position].mySlotSetting(user);
                _nMySlotNum = player.position;
                _playerSlot[player.position].mySlotSet();

                for (int nCnt = 0; nCnt < _playerSlot.Length; nCnt++)
                {
                    _playerSlot[nCnt].setInviteeBtn(_playerSlot[player.position].bHost);
                }
            }
            else
            {
                _playerSlot[player.position].joinPlayerSetting(user);
            }
        }

        private void _start()
        {
            // Runs the countdown coroutine with `SEQUENTIALLY_TIME` (1 second) as its argument.
            StartCoroutine(_countDown._countDown(SEQUENTIALLY_TIME));
        }

        private void _setActivePlayslot()
        {
            // Picks the title and visible slots by mode. Two-player modes (ONE and
            // COOPERATION_ONEONONE) stack slots 0 and 1 at y 75 and y -155 and show only the
            // middle VS icon. FOUR shows all slots and all icons. TEAM and COOPERATION_TEAM show
            // all slots with the middle icon.
            switch (SharedPVPJoinData.instance.pvpMode)
            {
                case SharedPVPJoinData.PVPMode.ONE:
                    string pvpOneType = string.Empty;

                    // In ONE mode the title depends on whether a league type is set.
                    if (SharedPVPJoinData.instance.CurMatchLeagueType != MatchLeagueType.NONE)
                    {
                        pvpOneType = "BATTLE_LABEL_TITLE";
                    }
                    else
                    {
                        pvpOneType = "BATTLE_LABEL_BATTLEMODE_1VS1TITLE";
                    }

                    _txtState.text = Languages.instance.find(pvpOneType);

                    _playerSlot[0].transform.localPosition = new Vector3(0, 75, 0);
                    _playerSlot[1].transform.localPosition = new Vector3(0, -155f, 0);

                    _playerSlot[0].gameObject.SetActive(true);
                    _playerSlot[1].gameObject.SetActive(true);

                    _spFontVS[0].gameObject.SetActive(false);
                    _spFontVS[1].gameObject.SetActive(true);
                    _spFontVS[2].gameObject.SetActive(false);

                    break;
                case SharedPVPJoinData.PVPMode.FOUR:
                    _txtState.text = Languages.instance.find("BATTLE_LABEL_BATTLEMODE_ROYALTITLE");

                    // Every mode except ONE and the default resets `_entranceType` to 0.
                    SharedPVPJoinData.instance._entranceType = 0;

                    for (int nSlot = 0; nSlot < _playerSlot.Length; nSlot++)
                    {
                        _playerSlot[nSlot].gameObject.SetActive(true);
                    }

                    for (int nFont = 0; nFont < _spFontVS.Length; nFont++)
                    {
                        _spFontVS[nFont].gameObject.SetActive(true);
                    }

                    break;

                case SharedPVPJoinData.PVPMode.TEAM:
                    _txtState.text = Languages.instance.find("BATTLE_LABEL_BATTLEROOM_TEAMTEXT");

                    SharedPVPJoinData.instance._entranceType = 0;

                    for (int nSlot = 0; nSlot < _playerSlot.Length; nSlot++)
                    {
                        _playerSlot[nSlot].gameObject.SetActive(true);
                    }

                    _spFontVS[0].gameObject.SetActive(false);
                    _spFontVS[1].gameObject.SetActive(true);
                    _spFontVS[2].gameObject.SetActive(false);
                    
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
                    _txtState.text = Languages.instance.find("BATTLE_LABEL_BATTLEROOM_COOPTEXT");
                    
                    SharedPVPJoinData.instance._entranceType = 0;

                    for (int nSlot = 0; nSlot < _playerSlot.Length; nSlot++)
                    {
                        _playerSlot[nSlot].gameObject.SetActive(true);
                    }

                    _spFontVS[0].gameObject.SetActive(false);
                    _spFontVS[1].gameObject.SetActive(true);
                    _spFontVS[2].gameObject.SetActive(false);

                    break;

                case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
                    _txtState.text = Languages.instance.find("BATTLE_LABEL_BATTLEROOM_DUALTEXT");

                    SharedPVPJoinData.instance._entranceType = 0;

                    _playerSlot[0].transform.localPosition = new Vector3(0, 75, 0);
                    _playerSlot[1].transform.localPosition = new Vector3(0, -155f, 0);

                    _playerSlot[0].gameObject.SetActive(true);
                    _playerSlot[1].gameObject.SetActive(true);

                    _spFontVS[0].gameObject.SetActive(false);
                    _spFontVS[1].gameObject.SetActive(true);
                    _spFontVS[2].gameObject.SetActive(false);
                    
                    break;

                default :
                    // An unknown mode gets a fixed title and activates no slots here.
                    _txtState.text = "1 ON 1";
                    break;
            }

            // Clears the first `_nMaxSlot` slots, whichever mode set them active.
            for (int g = 0; g < _nMaxSlot; g++)
            {
                _playerSlot[g].reset();
            }

            _txtState.gameObject.SetActive(true);

            // Gives the countdown's heart effect this window's panel depth.
            _countDown.setHeartEffectDepth(GetComponent<UIPanel>().depth);

            _initialized = true;
        }

        private void _onNotDataClose(BaseModel m)
        {
            // Used only for unreadable socket messages; it always ends in the story world.
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
        }

        private void _onCloseBtn(BaseModel m)
        {
            Time.timeScale = 1f;

            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();

            // A `battleTuto` value goes to the story world only when it is `noHeart`, and any
            // value skips the battle-world change. Without the value the player returns to the
            // battle world.
            if (m["battleTuto"] != null)
            {
                if (m["battleTuto"].ToString() == "noHeart")
                {
                    SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
                }
                return;
            }

            SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
        }

        private void _btnClick(MouseEvent2D evt)
        {
            if (evt.target == _btnClose)
            {
                // Clicks are ignored once the countdown has started.
                if (!_countDown.getStartState())
                {
                    _onLeave();

                    hide();
                }
            }
            else if (evt.target == _btnStart)
            {
                if (!_countDown.getStartState())
                {
                    // The button is hidden before the countdown takes the click, so it cannot be
                    // pressed twice.
                    _btnStart.gameObject.SetActive(false);
                    _countDown.btnStartClick();

                }
            }
        }
    }
}
