/*
 * Runs the competition waiting room. It loads product data and, when needed, character metadata,
 * then joins the websocket room and reacts to match-state messages until the countdown starts.
 * Control flows from _onAwake to _setComponent to _init, then to _getProductData, and from there
 * to _setSocketListener, either directly or via _onloadCharacterMeta. After that, every server
 * message enters _onReceiveMessageClient. _playerState moves from JOIN to STAY to START and
 * selects how each message is parsed. Once START is reached, the room is topped up to PLAYER_COUNT
 * with dummy users added in random batches and delays, and then _start runs the countdown.
 */
using Evrera;
using Evrera.Net;
using Api;
using System;
using System.Collections;
using UnityEngine;
using JsonFx.Json;

namespace Game
{
    public class CompetitionWindow : MonoWindow
    {
        /// <summary>
        /// JOIN expects an MRoomJoin reply; STAY parses MRoomRenew updates; START is set by the
        /// countdown-start message. The field begins at JOIN, the enum's default value.
        /// </summary>
        private enum PlayerState
        {
            JOIN    = 0,
            STAY    = 1,
            START   = 2
        }

        private PlayerState         _playerState;
        /// <summary>
        /// Number of users the room appears to hold when the game starts; the gap to the real count
        /// is filled with dummy users.
        /// </summary>
        private const int PLAYER_COUNT              = 100;

        /// <summary>
        /// Bounds for one batch of dummies drawn in randomCount. The int Random.Range excludes the
        /// max, so batches are 1 to 9.
        /// </summary>
        private const int COUNT_MIN                 = 1;
        private const int COUNT_MAX                 = 10;

        /// <summary>
        /// The delay between dummy additions is a random value between one number drawn from [0.01,
        /// 0.1] and another drawn from [0.21, 0.30] seconds.
        /// </summary>
        private const float MIN_RANDOM_COUNT_MIN    = .01f;
        private const float MIN_RANDOM_COUNT_MAX    = .1f;

        private const float MAX_RANDOM_COUNT_MIN    = .21f;
        private const float MAX_RANDOM_COUNT_MAX    = .30f;

        //========================================
        // private variable
        //========================================
        private ButtonForNGUI					    _btnClose;
        private ButtonForNGUI						_btnStart;

        private CompetitionSlot                     _playerSlot;
        private CompetitionOtherSlot                _otherSlot;

        private bool                                _isGettingItemInfo;
        private bool                                _isActiveBtnStart;

        private float                               _fStartDelay;

        /// <summary>
        /// Dummies still to hand out in batches. It is set when this player's entry arrives in
        /// START and is decreased by randomCount.
        /// </summary>
        private int                                 _resultDumiUserCount;

        private CountDown                           _countDown;
        private STProductsMap                       _productsMapNomal;

        #region unity event
        protected override void _onAwake()
        {
            base._onAwake();
            _isGettingItemInfo                          = false;

            // Device input stays off while the room is open and is turned back on in _onDestroy.
            DeviceInputManager.instance.enable          = false;

            LayerManager.ChangeLayers( this.transform, "UI");

            SharedPVPJoinData.instance.isContinue       = false;

            _fStartDelay                                = 0f;

            _setComponent();
        }

        public override void init()
        {
            base.init();
            _labelInitialized();
        }

        protected override void _onDestroy()
        {
            base._onDestroy();

            // Time scale is forced back to 1 on every exit path, here and in _onLeave.
            UnityEngine.Time.timeScale                  = 1f;            

            _btnClose.enable                            = true;
            _btnClose.onMouseClick                      = null;
            _btnStart.onMouseClick                      = null;

            ProductInspector.instance.onProductNomalResult  = null;
            
            // 게임시작 아닐 때 여기로 들어옴
            if(!_countDown.getStartState())
            {
                Inventory.instance.Allclear();
                _onLeave();
            }

            DeviceInputManager.instance.enable          = true;
        }

        private void _labelInitialized()
        {
            UILabel label_title			                    = Finder.findChild<UILabel>( this.transform, "container_0/ContainerTitle/TxtState");
            label_title.text			                    = Languages.instance.find("BATTLE_LABEL_BATTLEROOM_ROYALTEXT");

            UILabel label_Title                             = Finder.findChild<UILabel>(base.transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
            label_Title.text                                = Languages.instance.find("ROOM_COMPETITION_TITLE");
        }
        #endregion

        /// <summary>
        /// Used when a message cannot be read at all: it leaves and goes straight to the everyday
        /// scene.
        /// </summary>
        private void _onNotDataClose( BaseModel m)
        {
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            SceneChanger.instance.change( SCENE.EVERYDAY);
        }

        /// <summary>
        /// Always resets the time scale and leaves and hides the socket. It changes the scene only
        /// when bSceneChange is true; the close-button path calls hide instead.
        /// </summary>
        private void _onLeave( bool bSceneChange = false)
        {
            UnityEngine.Time.timeScale				        = 1f;

            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();

            if (bSceneChange)
            {
                SceneChanger.instance.change( SCENE.EVERYDAY);
            }
        }

        #region inti
        // 컴포넌트 셋팅
        private void _setComponent()
        {
            _countDown                                      = Finder.findChild<CountDown>( this.transform, "container_0/ContainerCountDown");
            _countDown.roomType                             = CountDown.RoomType.COMPETITION;

            _playerSlot                                     = Finder.findChild<CompetitionSlot>( this.transform, "container_0/ContainerCharacterSlot/ContainerSlotMe");
            _otherSlot                                      = Finder.findChild<CompetitionOtherSlot>( this.transform, "container_0/ContainerCharacterSlot/ContainerSlotOther");

            _btnStart                                       = Finder.findChild<ButtonForNGUI>( this.transform, "container_0/BtnStart");
            _btnStart.onMouseClick                          = _btnClick;
            // The start button begins hidden; this class only hides it again on click.
            _btnStart.gameObject.SetActive(false);
            
            _btnClose                                       = Finder.findChild<ButtonForNGUI>( this.transform, "foundation/btnClose");
            _btnClose.onMouseClick                          = _btnClick;

            _init();
        }

        private void _init()
        {
            // The callback is registered before the request so the product map reply reaches
            // _getProductData.
            ProductInspector.instance.onProductNomalResult      = _getProductData;
            ProductInspector.instance.getProductsMap();
        }
        
        // 캐릭터 메타정보 오면 받아서 세팅시켜줌
        private void _onloadCharacterMeta(Response res)
        {
            // Stores the character metadata and level requirements, then connects. This path runs
            // only when skill metas were missing.
            CharacterInspector.instance.setCharacterMetas(res.result.characterMetas);
            Player.instance.SetCharNextLevelRequires(res.result.characterNextLevelRequires);
            Player.instance.SetCharNextLevelCoinRequires(res.result.nextLevelCoinRequires);

            _setSocketListener();
        }
        
        // ws 연결
        private void _setSocketListener()
        {
            // Joins the URI from the join token and routes every received message to
            // _onReceiveMessageClient. The countdown's heart effect takes this panel's depth.
            WebSocketClient.instance.joinWebSocket(SharedPVPJoinData.instance.joinToken.uri );
            WebSocketClient.instance.SetReceiveMsgListener(_onReceiveMessageClient);
            _countDown.setHeartEffectDepth( this.GetComponent<UIPanel>().depth);
        }
        
        // productMap 
        private void _getProductData( STProductsMap productsMapNomal)
        {
            _isGettingItemInfo              = true;
            _productsMapNomal               = productsMapNomal;

            // The metadata request is skipped when skill metas are already loaded.
            if (CharacterInspector.instance.hasSkillMetas())
            {
                _setSocketListener();
            }
            else
            {
                Http http = new Http();
                http.send("character/meta", "get", _onloadCharacterMeta);
            }
        }
        #endregion
        


        //리시브 메세지
        private void _onReceiveMessageClient(string _msg)
        {
            MonoConsole.log("[ Client Message(9001) ] ----- CLI <- SVR [LOG] : " + _msg);

            // Every message is first read as a base message to check its error code. An unreadable
            // message shows "PVP_ROOM_NOT_INFO", and closing that dialog goes to the everyday
            // scene.
            BaseWebSocketMessage _errorMessage = null;
            _errorMessage = JsonReader.Deserialize<BaseWebSocketMessage>(_msg);
            if (_errorMessage == null)
            {
                WindowParam w = new WindowParam();
                w["msg"] = Languages.instance.find( "PVP_ROOM_NOT_INFO");
                w.onClose = _onNotDataClose;
                w.aniType = WindowAniType.THREAD_DROP;

                WindowsManager.instance.ShowMsgDialog(w);
                return;
            }
            else if (_errorMessage.code == (int)WebsocketErrorCodeManager.ROOM_IS_FULL_MATCHING_ERR)
            {
                WindowParam w = new WindowParam();
                w["msg"] = Languages.instance.find( "MATCH_IS_FULL");
                w.onClose = _onCloseBtn;
                w.aniType = WindowAniType.THREAD_DROP;

                WindowsManager.instance.ShowMsgDialog(w);
                return;
            }
            else if (_errorMessage.code == (int)WebsocketErrorCodeManager.ROOM_IS_NOT_AVAILABLE_MATCHING_ERR)
            {
                WindowParam w = new WindowParam();
                w["msg"] = Languages.instance.find( "PVP_ROOM_NOT_INFO");
                w.onClose = _onCloseBtn;
                w.aniType = WindowAniType.THREAD_DROP;

                WindowsManager.instance.ShowMsgDialog(w);
                return;
            }            

            // Null comes back when nothing was parsed or the state is START; the message is then
            // dropped after the error checks.
            var matchState                  = _onReceiveMessageGetMatchState(_msg);
            if (matchState == null)
            {
                return;
            }
            SharedPVPJoinData.instance.MatchState = matchState;
            MonoConsole.warnning("matchState.code : ", matchState.code);

            // The code is handled before the players. A countdown-start message therefore sets
            // START first, and the player pass on that same message begins the dummy fill.
            _onReceiveMessageCodeCheck(matchState.code);

            _onReceiveMessageSetDecrpytPlayerData(matchState);
        }
        
        // 창닫기
        private void _onCloseBtn(BaseModel m)
        {
            _onLeave(true);
        }
        
        // matchState get
        private MMatchState _onReceiveMessageGetMatchState(string _msg)
        {
            // An empty message returns null without parsing.
            if(!string.IsNullOrEmpty(_msg))
            {
                MMatchState matchState                          = null;
                
                if(_playerState == PlayerState.JOIN)
                {
                    MRoomJoin _joinData                         = JsonReader.Deserialize<MRoomJoin>(_msg);
                    // The first reply carrying a msg moves the state to STAY and marks the window
                    // initialized, even when result is null. A reply without msg keeps JOIN, so
                    // the next message is parsed as a join again.
                    if(_joinData.msg != null)
                    {
                        _playerState                            = PlayerState.STAY;
                    
                        if (_joinData.result != null )
                        {
                            matchState                          = _joinData.result.matchState;
                            if (_joinData.result.match != null)
                            {
                                SharedPVPJoinData.instance.Match    = _joinData.result.match;
                            }
                        }
                        _initialized                                = true;
                    }
                }

                else if (_playerState == PlayerState.STAY )
                {
                    // In START neither branch runs, so null is returned.
                    MRoomRenew _renewData                       = JsonReader.Deserialize<MRoomRenew>( _msg);

                    if (_renewData.param != null)
                    {
                        matchState                              = _renewData.param.matchState;
                    }
                }

                return matchState;
            }
            else
            {
                UnityEngine.Debug.Log( " _msg is null ");
                return null;
            }
        }

        // 메세지에 따른 상태체크
        private void _onReceiveMessageCodeCheck( int code)
        {
            switch ( code)
            {
                case (int)WSMessageCode.MESSAGE_CODE_PLAYER_CHANGE:           //플레이어 입장
                    _playerSlot.onInit();
                    break;

                case (int)WSMessageCode.MESSAGE_CODE_COUNTDOWN_START:         //카운트다운 시작 == 게임시작
                    _playerState                            = PlayerState.START;
                    // Close is disabled and hidden so the room cannot be left once the countdown
                    // runs.
                    _btnClose.enable                        = false;
                    _btnClose.gameObject.SetActive( false);
                    break;

                case (int)WSMessageCode.MESSAGE_CODE_ROOM_CLOSE:              //방 폭...
                    WindowParam w                           = new WindowParam();
                    w["msg"]                                = Languages.instance.find( "PVP_ROOM_DESTROY");
                    w.onClose                               = _onCloseBtn;
                    w.aniType                               = WindowAniType.THREAD_DROP;

                    WindowsManager.instance.ShowMsgDialog( w);
                    break;

                default:
                    break;
            }

        }

        // 메세지를 토대로 데이터 셋팅
        private void _onReceiveMessageSetDecrpytPlayerData( MMatchState matchState)
        {
            // Only this player's entry is decrypted, using the join token's key. Other entries
            // only refresh the dummy count while the state is not START.
            if (matchState != null && matchState.players != null)
            {
                for(int i = 0;i < matchState.players.Length;i++)
                {
                    if (matchState.players[i].mid == Player.instance.m.mid)                 //호스트 체크
                    {
                        userInfo data = CryptUtility.Decrpyt(matchState.players[i].encryptedInfo, SharedPVPJoinData.instance.joinToken.key);

                        _playerSlot.setUserInfo( data );
                        
                        // Index 0 of players is the host. The slot and the countdown are told so,
                        // and the countdown's wait time is reset.
                        if (i == 0)                                                         //호스트 설정
                        {
                            _playerSlot.bHost   = true;
                            _countDown._setHost(true);
                            
                            _countDown.waitTimeReset();
                        }

                        if( _playerState == PlayerState.START)
                        {
                            // Example: with 35 users counted by the other slot, 65 dummies remain
                            // and the batched fill starts. A count over 100 starts the countdown
                            // at once. Exactly 0 goes through one random delay before _start.
                            _resultDumiUserCount    = PLAYER_COUNT - _otherSlot.getUserCount();
                            if( _resultDumiUserCount < 0)   {   _start();    }
                            
                            else                            StartCoroutine( _randomPlayer( randomCount( COUNT_MIN, COUNT_MAX)));
                        }
                        else
                        {
                            _otherSlot.joinRooomPlayerLength( matchState.players.Length);   // 더미 갯수 셋팅
                        }
                    }
                    else if( matchState.players[i].mid != Player.instance.m.mid && _playerState != PlayerState.START)
                    {
                        _otherSlot.joinRooomPlayerLength( matchState.players.Length);       // 더미 갯수 셋팅
                    }
                }
            }
            else
            {
                UnityEngine.Debug.Log( " match state null ");
            }
        }

        // 더미 카운트 랜덤 함수.
        private int randomCount( int min, int max)
        {
            int result  = 0;
            if( _resultDumiUserCount <= COUNT_MAX)
            {
                int nResultCount    = _resultDumiUserCount;

                if( nResultCount < 0)   nResultCount = 0;
                _resultDumiUserCount = 0;

                return nResultCount;
            }
            
            result               = UnityEngine.Random.Range( min, max);
            _resultDumiUserCount = _resultDumiUserCount - result;
            return result;
        }

        /// <summary>
        /// Adds a batch in random steps. After each delay, a Random.Range(1, count) piece is added
        /// to the other slot and the rest recurses; Range returns 1 when count is 1. For example, 7
        /// can go 3, 2, 1, 1. When the batch is spent, a new batch is drawn while dummies remain;
        /// otherwise the countdown starts.
        /// </summary>
        private IEnumerator _randomPlayer( int count)
        {
            // The lower bound comes from [0.01, 0.1] and the upper bound from [0.21, 0.30], so
            // each wait lies between 0.01 and 0.30 s.
            float time              = UnityEngine.Random.RandomRange( UnityEngine.Random.RandomRange( MIN_RANDOM_COUNT_MIN, MIN_RANDOM_COUNT_MAX), UnityEngine.Random.RandomRange( MAX_RANDOM_COUNT_MIN, MAX_RANDOM_COUNT_MAX));
            yield return new WaitForSeconds( time);

            // 증가한뒤, 그다음을 위해 재귀
            if( count > 0)
            {
                int resultCount     = UnityEngine.Random.Range( min: 1, max: count);
                count               = count - resultCount;
                _otherSlot.dumiUserCountPlus(resultCount);

                StartCoroutine( _randomPlayer( count));
            }
            // count - resultCount가 0이지만
            // 인원이 아직 남아있을 경우
            else if(_resultDumiUserCount > 0)
            {
                StartCoroutine( _randomPlayer( randomCount( COUNT_MIN, COUNT_MAX)));
            }
            // 종료
            else
            {
                _start();

                // 코루틴 정리
                StopCoroutine( _randomPlayer(0));
            }
        }

        /// <summary>
        /// Starts the countdown coroutine and disables and hides the close button, so it cannot be
        /// used during the countdown.
        /// </summary>
        private void _start()
        {            
            // 3초 카운트 스타트
            StartCoroutine( _countDown._countDown( 1));

            _btnClose.enable                                = false;
            _btnClose.gameObject.SetActive( false);
        }


        //버튼클릭
        private void _btnClick( MouseEvent2D evt)
        {
            // Close leaves the socket room without a scene change and hides the window. Start
            // hides its own button and hands over to the countdown.
            if( evt.target == _btnClose)
            {
                _onLeave();
                hide();
                return;
            }
            else if( evt.target == _btnStart)
            {
                _btnStart.gameObject.SetActive( false);

                _countDown.btnStartClick();
            }
        }
        
        // 썸네일 창 닫기
        private void _characterThumnailClose( BaseModel m)
        {
            _changeCharacterSprite();
        }
        
        #region setTUmnail
        public void _changeCharacterSprite()
        {
        }
        #endregion
    }
}
