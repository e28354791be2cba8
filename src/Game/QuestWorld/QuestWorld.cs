/*
 * Builds and runs the quest world map: Awake fetches character metas over HTTP when they are
 * missing, then requests the world quest, and that response drives everything else.
 * _onLoadWorldQuest instantiates the background for the stage type, computes the highest cleared
 * stage and starts _generateQuestWorld. That coroutine creates the stage icons one per frame, then
 * the menu, prize and camera component, and then runs _sequenceNextStage to place actors and play
 * any pending rewards. _stageResult, _nMaxClearedStage, _stageIcons and _actors are filled in that
 * order, so readers of them must run afterwards. Update stays idle until _initialized is set, then
 * offsets three background layers by the camera x for parallax.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Api;
using DG.Tweening;
using UnityEngine;

namespace Game.QuestWorld
{
    public class QuestWorld : MonoBehaviour
    {
        /// <summary>
        /// Number of stage icons created and the cleared count that means the whole quest world is
        /// done; when _nMaxClearedStage equals it, the prize logic runs instead of moving to a next
        /// stage.
        /// </summary>
        public static readonly int CLEAR_STAGE_NUM = 7;

        // 보상관련
        STStageReward[] _stageClearRewards;

        /// <summary>
        /// 1-based number of the highest stage with a positive clear grade, 0 when none; because it
        /// is static it is shared by every instance, and _nMaxClearedStage + 1 is used throughout
        /// as the next playable stage.
        /// </summary>
        static int _nMaxClearedStage;
        float _fMouseDelta;
        /// <summary>
        /// Stays true after a press until a move exceeds 0.01 world units in x; while it is true,
        /// moves do not scroll the camera, so a tap does not nudge the map.
        /// </summary>
        bool _deadzone;
        QuestWorldGameCamera _cameraWorld;
        QuestWorldStageIcon[] _stageIcons;
        Result _stageResult;
        Camera _uiCam;
        Camera _camera3d;
        Vector3 _prevMouseCoords;
        Evrera.MonoObject _foreGround;
        Evrera.MonoObject _backGround;
        Evrera.MonoObject _backGround2;
        QuestWorldMenu _menu;
        /// <summary>
        /// World x positions recorded during a drag; the last two give the release velocity, and
        /// the list is set back to null whenever camera movement is stopped.
        /// </summary>
        List<float> _mouseTrace;
        List<BaseActor> _actors;
        /// <summary>
        /// Original x of each layer, captured right after the background is instantiated, so the
        /// parallax offsets in _slideBackGround stay relative to the prefab layout.
        /// </summary>
        float _fOriginForeGroundX;
        float _fOriginBackGroundX;
        float _fOriginBackGround2X;
        bool _initialized;
        bool _isFirstPlay;
        QuestWorldPrize _prize;
        bool _waitCloseTutorial;
        bool _waitStageClearReward;
        /// <summary>
        /// Keys of friendsLocations, copied once on the first _generateFriendsActors call and
        /// reused on later calls.
        /// </summary>
        string[] _arrStageNumberKeys;
        GameObject _bgObj;
        /// <summary>
        /// Server lastUpdateDtm from the quest response, passed to the menu together with the quest
        /// end value.
        /// </summary>
        long _now;

        void Awake()
        {
            // Input stays off while loading; it is turned back on at the end of
            // _generateQuestWorld or whenever a dialog is shown.
            TouchConfig.enable = false;

            // The world quest request is chained after the meta request, so the quest is only
            // loaded once the metas have been stored.
            if (!CharacterInspector.instance.hasSkillMetas())
            {
                new Evrera.Net.Http().send("character/meta", "get", _onLoadCharacterMeta);
            }
            else
            {
                _reqWorldQuest();
            }
        }

        void Update()
        {
            if (!_initialized) { return; }
            _slideBackGround(_cameraWorld.x);
        }


        /// <summary>
        /// Deeper layers move by larger fractions of the camera x; at camera x 10 the foreground
        /// shifts by 2, backGround by 4 and backGround2 by 6 from their origins.
        /// </summary>
        void _slideBackGround(float fCameraX)
        {
            _foreGround.localX = _fOriginForeGroundX + (fCameraX * 0.2f);
            _backGround.localX = _fOriginBackGroundX + (fCameraX * 0.4f);
            _backGround2.localX = _fOriginBackGround2X + (fCameraX * 0.6f);
        }

        void _onLoadCharacterMeta(Response res)
        {
            CharacterInspector.instance.setCharacterMetas(res.result.characterMetas);
            Player.instance.SetCharNextLevelRequires(res.result.characterNextLevelRequires);
            Player.instance.SetCharNextLevelCoinRequires(res.result.nextLevelCoinRequires);

            _reqWorldQuest();
        }

        void _reqWorldQuest()
        {
            new Evrera.Net.Http().send("world/quest", "get", _onLoadWorldQuest);
        }

        void _onLoadWorldQuest(Response res)
        {
            // With no quest world, input is re-enabled so the message dialog can be tapped, and
            // closing it returns to the story world scene through _onCloseError.
            if (res.result.questWorld == null)
            {
                TouchConfig.enable = true;
                Evrera.WindowParam param = new Evrera.WindowParam();
                param["msg"] = Languages.instance.find("QUEST_NOTTIME");
                param.onClose = _onCloseError;
                WindowsManager.instance.ShowMsgDialog(param);
                return;
            }
            _now = res.lastUpdateDtm;
            _stageResult = res.result;
          

            // The cache must be loaded before questWorldCreated is compared below.
            LocalCache.instance.load();

            // The prefab path is built from the stage type's enum name, so each stage type needs
            // its own bg prefab in the asset bundle.
            string sPrefBG = string.Format("questworld/bg_{0}", res.result.questWorld.stageType.ToString());
            _bgObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>(sPrefBG)) as GameObject;
            _bgObj.transform.parent = transform;
            _backGround = Finder.findChild<Evrera.MonoObject>(_bgObj.transform, "backGround");
            _backGround2 = Finder.findChild<Evrera.MonoObject>(_bgObj.transform, "backGround2");
            _foreGround = Finder.findChild<Evrera.MonoObject>(_bgObj.transform, "foreGround");
            _fOriginBackGroundX = _backGround.localX;
            _fOriginBackGround2X = _backGround2.localX;
            _fOriginForeGroundX = _foreGround.localX;

            // A create value that differs from the cached one marks the first visit to this quest
            // world: the camera starts at the far end and the tutorial pan runs; saving the cache
            // means this happens only once per quest world.
            if (_stageResult.questWorld.create != LocalCache.instance.m.questWorldCreated)
            {
                LocalCache.instance.m.questWorldCreated = _stageResult.questWorld.create;
                _isFirstPlay = true;
                _waitCloseTutorial = true;
                LocalCache.instance.save();
            }

            if (_stageResult.questWorld != null)
            {
                _stageClearRewards = _stageResult.questWorld.stageClearRewards;
            }
            // Computed before the icons exist; _updateStagesStatus, _createPrize, _moveCamera and
            // the actor placement all read it.
            _nMaxClearedStage = _getMaxClearedStage();
            Player.instance.clearGrades = _stageResult.questWorld.clearGrades;
            StartCoroutine(_generateQuestWorld());
        }

        /// <summary>
        /// Scans from the last grade backwards and returns the 1-based index of the last positive
        /// one; for grades {1,0,2,0,0} it returns 3 even though stage 2 has grade 0.
        /// </summary>
        int _getMaxClearedStage()
        {
            for (int i = _stageResult.questWorld.clearGrades.Length - 1; i > -1; --i)
            {
                if (0 < _stageResult.questWorld.clearGrades[i])
                {
                    return i + 1;
                }
            }

            return 0;
        }


        IEnumerator _generateQuestWorld()
        {
            // Waits until every icon exists, because _updateStagesStatus, _createPrize,
            // _moveCamera and the actor placement all look icons up by stage number.
            yield return StartCoroutine(_generateStageIcons());
            GameObject prefMenu = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("questworld/ui_questworld")) as GameObject;
            prefMenu.transform.localPosition = Vector3.zero;
            prefMenu.transform.localScale = Vector3.one;
            _uiCam = Finder.findChild<Camera>(prefMenu.transform, "ui/camera");
            _menu = Finder.findChild<QuestWorldMenu>(prefMenu.transform, "ui/camera/worldMapMenu");

            _menu.onCloseUICharacterShop = _onCloseUICharacterShop;
            _menu.onCloseUISaju = _updateProfile;
            _menu.onOpenUICharacterShop = _onOpenUICharacterShop;

            _menu.setTime(_now, _stageResult.questWorld.end);
            _updateStagesStatus();
            _createPrize();

            _camera3d = Finder.findChild<Camera>(transform, "camera3D");
            // _cameraWorld stays null until here, which is why Update returns early until
            // _initialized is set a few lines later.
            _cameraWorld = _camera3d.gameObject.AddComponent<QuestWorldGameCamera>();

            _menu = Finder.findChild<QuestWorldMenu>(transform, "ui/camera/menu");
            _menu.onCloseUICharacterShop = _onCloseUICharacterShop;

            // ui initialize
            UserStatusUI.load();
            SoundManager.instance.play("bgm_19");
            PreLoader.instance.hide();
            MonoTouch.instance.setCamera(_camera3d);
            MonoTouch.instance.onMouseEvent = _onMouseEvent;

            // _moveCamera reads lastPlayedStageNum, so it has to run before that value is reset to
            // -1 on the next line.
            _moveCamera();
            Player.instance.lastPlayedStageNum = -1;
            _initialized = true;
            StopCoroutine(_sequenceNextStage());
            // Input stays disabled until actor placement and any reward or tutorial sequence have
            // finished.
            yield return StartCoroutine(_sequenceNextStage());
            TouchConfig.enable = true;
            Evrera.DeviceInputManager.instance.enable = true;
            yield return null;
        }

        /// <summary>
        /// Clones the template icon CLEAR_STAGE_NUM times with even spacing: x = 23 / 8 * i, so
        /// stage 1 sits at 0 and stage 7 at 17.25, leaving the map end at 23 for the prize; each
        /// clone takes one frame.
        /// </summary>
        IEnumerator _generateStageIcons()
        {
            _stageIcons = new QuestWorldStageIcon[CLEAR_STAGE_NUM];
            GameObject originStageIcon = Finder.findChild(transform, "originStageIcon").gameObject;

            for (int i = 0; i < _stageIcons.Length; ++i)
            {
                _stageIcons[i] = (GameObject.Instantiate(originStageIcon) as GameObject).AddComponent<QuestWorldStageIcon>();
                _stageIcons[i].localX = (QuestWorldGameCamera.MAX_CAMERA_X / (_stageIcons.Length + 1)) * i;
                _stageIcons[i].localY = originStageIcon.transform.localPosition.y;
                _stageIcons[i].localZ = originStageIcon.transform.localPosition.z;
                _stageIcons[i].onMouseEvent = _onClickStage;
                _stageIcons[i].transform.parent = originStageIcon.transform.parent;
                // Stage numbers are 1-based, while the array index i is 0-based.
                _stageIcons[i].stageNumber = i + 1;
                _stageIcons[i].reward = _findReward(_stageIcons[i].stageNumber);
                _stageIcons[i].hasActor = false;
                yield return null;
            }
            // The template is hidden only after every clone has been made from it.
            originStageIcon.SetActive(false);
        }

        /// <summary>
        /// Returning from the shop re-enables the 3D camera that _onOpenUICharacterShop turned off,
        /// and refreshes the player's actor in case the active character changed.
        /// </summary>
        void _onCloseUICharacterShop(Evrera.Net.BaseModel m)
        {
            SoundManager.instance.play("bgm_0");
            _camera3d.enabled = true;
            _syncMyActor();
        }

        void _syncMyActor()
        {
            BaseActor actor = _findMyActor();
            // Nothing is changed when the player's actor is missing or the active character is
            // CH1001.
            if (null == actor || CHAR.CH1001 == Player.instance.m.activeCharacter) { return; }
            
            STUserCharacter userChar = CharacterInspector.instance.findOwnCharacter(Player.instance.m.activeCharacter.ToString());
            actor.change(Player.instance.m.activeCharacter.ToString());
            // The stored picture URL is URL-escaped, so it is unescaped before being handed to the
            // actor.
            actor.setPic(Player.instance.m.mid, WWW.UnEscapeURL(Player.instance.pictureUrl));
        }

        /// <summary>
        /// The icon whose 0-based index equals _nMaxClearedStage is the next playable stage and
        /// gets the -1 marker; for example, with _nMaxClearedStage 2, icons 0 and 1 take their
        /// clear grades and icon 2 (stage 3) gets -1. Icons past the grades array get 0.
        /// </summary>
        void _updateStagesStatus()
        {
            for (int i = 0; i < _stageIcons.Length; ++i)
            {
                if (i == _nMaxClearedStage)
                {
                    _stageIcons[i].grade = -1;      // -1인경우는 구별자
                    continue;
                }

                if (i < _stageResult.questWorld.clearGrades.Length)
                {
                    _stageIcons[i].grade = _stageResult.questWorld.clearGrades[i];
                }
                else
                {
                    _stageIcons[i].grade = 0;
                }
            }
        }

        /// <summary>
        /// Places the prize at the map end (x 23). It is marked won at once only when every stage
        /// is cleared and no quest reward is pending; a pending reward is marked won later in
        /// _onCloseUIPrzieQuest.
        /// </summary>
        void _createPrize()
        {
            _prize = (GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("questworld/pref_prize")) as GameObject).AddComponent<QuestWorldPrize>();
            _prize.localX = QuestWorldGameCamera.MAX_CAMERA_X;
            _prize.localY = -1.11f;
            _prize.localZ = -3f;
            _prize.prize = _stageResult.questWorld.questReward;

            if (_nMaxClearedStage == _stageIcons.Length && null == Player.instance.questReward)
            {
                _prize.won();
            }
        }

        /// <summary>
        /// Picks the starting camera x in priority order: a pending quest reward or a first play go
        /// to the map end; a last played stage goes to the stage after it, capped at 7; otherwise
        /// the camera goes to the next uncleared stage, or to stage 7 when all are cleared.
        /// </summary>
        void _moveCamera()
        {
            if (null != Player.instance.questReward)
            {
                _cameraWorld.x = QuestWorldGameCamera.MAX_CAMERA_X;
            }
            else if (-1 < Player.instance.lastPlayedStageNum)
            {
                // lastPlayedStageNum holds a quest stage number, so it is converted back; for
                // QUEST_A, 10002 + 1 gives stage 3.
                int nLastPlayedQuestStageNum = _convertToStageNum(_stageResult.questWorld.stageType, Player.instance.lastPlayedStageNum + 1);
                int nQuestStageNum = Mathf.Min(nLastPlayedQuestStageNum, CLEAR_STAGE_NUM);
                _moveCamera(nQuestStageNum);
            }
            else if (_isFirstPlay)
            {
                _cameraWorld.x = QuestWorldGameCamera.MAX_CAMERA_X;
            }
            else if (_nMaxClearedStage < CLEAR_STAGE_NUM)
            {
                _moveCamera(_nMaxClearedStage + 1);
            }
            else
            {
                _moveCamera(CLEAR_STAGE_NUM);
            }
        }

        /// <summary>
        /// A stage without an icon makes _getStagePos return Vector3.zero, which puts the camera at
        /// x 0.
        /// </summary>
        void _moveCamera(int nStage)
        {
            _cameraWorld.x = _getStagePos(nStage).x;
        }

        /// <summary>
        /// Spawns the actors, then, after a first clear, shows the clear reward and waits for it to
        /// close, runs the prize animation when all stages are cleared, makes the player's actor
        /// jump to the next stage and, during continuous play, opens that stage's detail. The flags
        /// are reset at the end so a later visit does not replay this.
        /// </summary>
        IEnumerator _sequenceNextStage()
        {
            _generateMyActor();
            _generateFriendsActors();
            _waitStageClearReward = false;
            if (Player.instance.firstClear)
            {
                // _showUIReward returns false when there is no reward, so the polling loop is
                // skipped; otherwise _onCloseUIReward ends it.
                _waitStageClearReward = _showUIReward();
                while (_waitStageClearReward)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (CLEAR_STAGE_NUM == _nMaxClearedStage)
                {
                    _showUIPrize();
                }

                yield return new WaitForSeconds(1f);
                
                if (_nMaxClearedStage < CLEAR_STAGE_NUM)
                {
                    BaseActor myActor = _findMyActor();

                    if (null != myActor)
                    {
                        // The jump target gets the same 0.23 lift used when actors are first
                        // placed on icons.
                        myActor.jump(_getStagePos(_nMaxClearedStage + 1) + (new Vector3(0f, 0.23f, 0f)));
                        yield return new WaitForSeconds(GameConfig.worldMapActorJumpDelay + 0.5f);        // NOTE: Actor가 이동해서 점프한 다음 시작해야하므로 잠시 기다림 3 -> 이동시간
                    }
                }

                // The next stage's detail opens automatically only during continuous play and only
                // while stages remain.
                if (CLEAR_STAGE_NUM != _nMaxClearedStage && Player.instance.isContinuousPlay)
                {
                    _showUIStageDetail(_nMaxClearedStage + 1);
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }

            Player.instance.firstClear = false;
            Player.instance.isContinuousPlay = false;

            // first tutorial
            if (_isFirstPlay)
            {

                yield return new WaitForSeconds(1f);

                // camera move
                Vector3 myStagePos = _getStagePos(_nMaxClearedStage + 1);
                _camera3d.transform.DOLocalMoveX(myStagePos.x, 1f);
                yield return new WaitForSeconds(1f);
            }
            _isFirstPlay = false;
            yield return null;
        }

        void _onCloseUIReward(Evrera.Net.BaseModel m)
        {
            _waitStageClearReward = false;
        }

        /// <summary>
        /// Chains three steps through AnimEnd callbacks: the clear effect plays and is destroyed,
        /// then the altar prize plays and is destroyed, and then the prize dialog opens; nothing
        /// happens when no quest reward is pending.
        /// </summary>
        void _showUIPrize()
        {
            if (null == Player.instance.questReward) { return; }
            TouchConfig.enable = true;
            // The music is stopped here and resumed in _onCloseUIPrzieQuest.
            SoundManager.instance.stop("bgm");

            GameObject clearEff = AssetBundleManager.instance.loadFromFile<GameObject>("questworld/pref_questWorldClearEff");
            GameObject go = NGUITools.AddChild(_uiCam.gameObject, clearEff) as GameObject;
            AnimationKeyEvent ayEvent = go.GetComponent<AnimationKeyEvent>();

            ayEvent.AnimEnd = () =>
            {
                GameObject.Destroy(go);

                GameObject prefClearPrize = AssetBundleManager.instance.loadFromFile<GameObject>("questworld/pref_questWorldClearPrizeInAltar");
                GameObject go2 = NGUITools.AddChild(_uiCam.gameObject, prefClearPrize) as GameObject;
                QuestWorldClearPrizeInAltar prize = go2.AddComponent<QuestWorldClearPrizeInAltar>();
                prize.prize = Player.instance.questReward;

                AnimationKeyEvent ayPrize = go2.GetComponent<AnimationKeyEvent>();
                ayPrize.AnimEnd = () =>
                {
                    GameObject.Destroy(go2);
                    _showUIPrizeQuest();
                };
            };
        }
        /// <summary>
        /// Opens the prize dialog with the quest reward and the questRewardReplaced value, and
        /// links closing it to _onCloseUIPrzieQuest.
        /// </summary>
        void _showUIPrizeQuest()
        {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["prize"] = Player.instance.questReward;
            param["title"] = "REWARD";
            param["body"] = string.Empty;
            param["questRewardReplaced"] = Player.instance.questRewardReplaced;
            param.aniType = Evrera.WindowAniType.POP;
            param.onClose = _onCloseUIPrzieQuest;
            WindowsManager.instance.show<UIPrizeQuest>("questworld/ui_prizeQuest", param, false, true);
        }

        /// <summary>
        /// Marks the map prize as won and clears questReward, so later visits to _createPrize and
        /// _moveCamera treat the reward as already claimed.
        /// </summary>
        void _onCloseUIPrzieQuest(Evrera.Net.BaseModel m)
        {
            _prize.won();
            Player.instance.questReward = null;
            SoundManager.instance.resumeBgm();
        }

        void _checkGoodsTypeCharacter()
        {
            if (null == Player.instance.questReward) { return; }

            if ("CH1001" == Player.instance.questReward.goodsType)
            {
                Evrera.WindowParam param = new Evrera.WindowParam();
                param.aniType = Evrera.WindowAniType.THREAD_DROP;
                param["target"] = "result";
                param["firstChar"] = true;
            }
        }

        /// <summary>
        /// Opens the clear reward dialog and clears stageClearReward right away so it is shown only
        /// once; returning true tells the caller to wait for _onCloseUIReward.
        /// </summary>
        bool _showUIReward()
        {
            if (null == Player.instance.stageClearReward)
            {
                return false;
            }

            TouchConfig.enable = true;
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["reward"] = Player.instance.stageClearReward;
            param["title"] = Languages.instance.find("REWARD_CLEAR_TITLE");
            param["body"] = Languages.instance.find("REWARD_CLEAR_LABEL");
            param.onClose = _onCloseUIReward;
            param.aniType = Evrera.WindowAniType.POP;
            WindowsManager.instance.show<UIReward>("ui/ui_reward", param, false, true);
            Player.instance.stageClearReward = null;
            return true;
        }

        /// <summary>
        /// Returns the first actor whose "mid" param matches the player's mid, or null when none
        /// matches or when _actors is empty.
        /// </summary>
        BaseActor _findMyActor()
        {
            for (int i = 0; i < _actors.Count; ++i)
            {
                if (_actors[i].param["mid"] != null && _actors[i].param["mid"].ToString() == Player.instance.m.mid)
                {
                    return _actors[i];
                }
            }
            return null;
        }

        void _onCloseTutorial(Evrera.Net.BaseModel m)
        {
            _waitCloseTutorial = false;
        }

        /// <summary>
        /// Used only as the close callback of the "quest not available" dialog, and it leaves for
        /// the story world.
        /// </summary>
        void _onCloseError(Evrera.Net.BaseModel m)
        {
            SceneChanger.instance.change(SCENE.STORYWORLD);
        }

        /// <summary>
        /// Rebuilds _actors from scratch, so it must run before _generateFriendsActors adds to it.
        /// After a first clear, or when every stage is cleared, the player's actor stands on the
        /// last cleared stage (and jumps later); otherwise it stands on the next stage.
        /// </summary>
        void _generateMyActor()
        {
            _actors = new List<BaseActor>();
            _actors.Add(_generateActor(Player.instance.m.activeCharacter.ToString()));
            _actors[0].param["mid"] = Player.instance.m.mid;
            _actors[0].isMine = true;

            if (Player.instance.firstClear || _nMaxClearedStage == CLEAR_STAGE_NUM)
            {
                _actors[0].transform.localPosition = _getStagePos(_nMaxClearedStage);
            }
            else
            {
                _actors[0].transform.localPosition = _getStagePos(_nMaxClearedStage + 1);
            }

            // The next stage's icon is flagged as occupied even when the actor currently stands on
            // the cleared stage, because the actor jumps there afterwards.
            QuestWorldStageIcon iconStage = _findStageIcon(_nMaxClearedStage + 1);
            if (null != iconStage)
            {
                iconStage.hasActor = true;
            }
            
            // Lifted 0.23 like every other actor, and moved 0.1 toward the camera so that the
            // player's actor draws in front of friends.
            _actors[0].transform.localPosition += new Vector3(0f, 0.23f, 0f);
            _actors[0].z -= 0.1f;
            _actors[0].transform.localScale = Vector3.one;
            _actors[0].play("idle", true);
            _syncMyActor();
        }

        /// <summary>
        /// Matches on stageNum modulo 100, so a reward for quest stage 10003 matches icon stage 3;
        /// returns null when there are no rewards or no match.
        /// </summary>
        STStageReward _findReward(int nStageNum)
        {
            if (null == _stageClearRewards) { return null; }
            for (int i = 0; i < _stageClearRewards.Length; ++i)
            {
                if (_stageClearRewards[i].stageNum % 100 == nStageNum % 100)
                {
                    return _stageClearRewards[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Only clicks on an actor open the mini profile, and the clicked actor's "mid" is passed
        /// to it.
        /// </summary>
        void _onClickActor(MouseEvent evt)
        {
            if (TouchState.MOUSE_CLICK != evt.type || null == evt.target) { return; }

            BaseActor actor = evt.target.GetComponent<BaseActor>();
            if (null == actor) { return; }
            TouchConfig.enable = true;
            Evrera.WindowParam param = new Evrera.WindowParam();
            param.aniType = Evrera.WindowAniType.POP;
            param["mid"] = actor.param["mid"];
            WindowsManager.instance.show<UIMiniProfile_Couple>("ui/ui_miniProfile_new", param, false, true);
        }

        /// <summary>
        /// friendsLocations is keyed by quest stage number as a string, and each key is converted
        /// to a local stage number. Friends are not drawn on the next stage, where the player's
        /// actor stands, nor on the just-cleared stage after a first clear.
        /// </summary>
        void _generateFriendsActors()
        {
            if (null == _stageResult.friendsLocations) { return; }

            BaseActor actor = null;
            int nStageNumber = 0;

            if (null == _arrStageNumberKeys)
            {
                _arrStageNumberKeys = new string[_stageResult.friendsLocations.Keys.Count];
                _stageResult.friendsLocations.Keys.CopyTo(_arrStageNumberKeys, 0);
            }

            for (int i = 0; i < _arrStageNumberKeys.Length; ++i)
            {
                nStageNumber = _convertToStageNum(_stageResult.questWorld.stageType, (System.Convert.ToInt32(_arrStageNumberKeys[i])));

                if (nStageNumber == _nMaxClearedStage+1 || (15 == nStageNumber && _nMaxClearedStage == nStageNumber) || ((Player.instance.firstClear) && nStageNumber == _nMaxClearedStage))
                {
                    continue;
                }

                QuestWorldStageIcon iconStage = _findStageIcon(nStageNumber);
                if (null != iconStage)
                {
                    iconStage.hasActor = true;
                }

                // Every friend at the same stage is placed at the same icon position, 0.23 above
                // it.
                for (int j = 0; j < _stageResult.friendsLocations[_arrStageNumberKeys[i]].Length; ++j)
                {
                    STGameFriend stFriend = _stageResult.friendsLocations[_arrStageNumberKeys[i]][j];
                    actor = _generateActor(stFriend.userCharacter.character.ToString());
                    actor.setPic(stFriend.mid, stFriend.pictureUrl);
                    actor.param["mid"] = stFriend.mid;
                    actor.param["displayName"] = stFriend.displayName;
                    actor.param["enableHeartSend"] = stFriend.enableHeartSend;
                    actor.param["pictureUrl"] = stFriend.pictureUrl;
                    actor.onMouseEvent = _onClickActor;
                    actor.transform.localPosition = _getStagePos(nStageNumber) + (new Vector3(0f, 0.23f, 0f));
                    actor.transform.localScale = Vector3.one;
                    actor.play("idle", true);
                    // Each friend is also added to UserDB as an STSnsFriend.
                    Api.STSnsFriend stSnsFriend = (Api.STSnsFriend)stFriend;
                    UserDB.instance.add(stSnsFriend);
                    _actors.Add(actor);
                }
            }
        }

        /// <summary>
        /// Takes an actor from ActorPool, parents it under this object, applies the character code
        /// and parts, moves it to this object's layer and appends it to _actors.
        /// </summary>
        BaseActor _generateActor(string strCharacterCode, int[] parts = null)
        {
            BaseActor actor = ActorPool.instance.pull<BaseActor>("questworld/pref_baseActor");
            actor.onMouseEvent = _onClickActor;
            actor.transform.parent = transform;
            actor.change(strCharacterCode, parts);
            LayerManager.ChangeLayers(actor.transform, this.gameObject.layer);
            _actors.Add(actor);
            return actor;
        }

        /// <summary>
        /// Linear search by 1-based stage number; returns null for numbers outside the created
        /// icons, such as 0 or 8.
        /// </summary>
        QuestWorldStageIcon _findStageIcon(int nStageNum)
        {
            for (int i = 0; i < _stageIcons.Length; ++i)
            {
                if (_stageIcons[i].stageNumber == nStageNum)
                {
                    return _stageIcons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Takes a 0-based index, unlike _getStagePos, and returns Vector3.zero for indexes at or
        /// past the icon count.
        /// </summary>
        Vector3 _getStagePostion(int nStage)
        {
            if (nStage >= _stageIcons.Length)
            {
                return Vector3.zero;
            }

            return _stageIcons[nStage].transform.localPosition;
        }

        void _recordMousePosition(float nPos)
        {
            if (null == _mouseTrace)
            {
                _mouseTrace = new List<float>();
            }

            _mouseTrace.Add(nPos);
        }

        /// <summary>
        /// Returns the last recorded x minus the previous one; for positions 2.0 then 1.8 it
        /// returns -0.2, and it returns 0 when fewer than two points exist.
        /// </summary>
        float _getMouseDelta()
        {
            if (null == _mouseTrace || 1 == _mouseTrace.Count)
            {
                return 0f;
            }
 
            return -(_mouseTrace[_mouseTrace.Count - 2] - _mouseTrace[_mouseTrace.Count - 1]);
        }

        /// <summary>
        /// Takes a 1-based stage number; unknown stages give Vector3.zero, which places actors or
        /// the camera at the map origin.
        /// </summary>
        Vector3 _getStagePos(int nStage)
        {
            QuestWorldStageIcon icon = _findStageIcon(nStage);

            if (null != icon)
            {
                return icon.transform.localPosition;
            }
            else
            {
                return Vector3.zero;
            }
        }

        void _onClickStage(MouseEvent evt)
        {
            if (null != evt.target && TouchState.MOUSE_CLICK == evt.type)
            {
                QuestWorldStageIcon icon = evt.target.GetComponent<QuestWorldStageIcon>();
                // Only stages up to the next playable one respond; with _nMaxClearedStage 2,
                // stages 1 to 3 open their detail.
                if (null != icon && _nMaxClearedStage + 1 >= icon.stageNumber)
                {
                    SoundManager.instance.play("se_6");
                    _showUIStageDetail(icon.stageNumber);
                }
            }
        }

        void _showUIStageDetail(int nStageNum)
        {
            TouchConfig.enable = true;
            Evrera.WindowParam param = new Evrera.WindowParam();
            // The window gets the quest stage number; for example, stage 3 of QUEST_B becomes
            // 11003.
            param["stage"] = _convertToQuestWorldStageNum(_stageResult.questWorld.stageType, nStageNum);
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<UIStageReady>("ui/ui_stageReady", param, false, true);
        }

        /// <summary>
        /// Adds the base for the stage type (10000, 11000, 12000 or 13000); _convertToStageNum is
        /// its exact inverse, and both log an error and pass the number through unchanged for any
        /// other type.
        /// </summary>
        int _convertToQuestWorldStageNum(EnumStageType type, int nStageNum)
        {
            switch (type)
            {
                case EnumStageType.QUEST_A:
                    return 10000 + nStageNum;
                case EnumStageType.QUEST_B:
                    return 11000 + nStageNum;
                case EnumStageType.QUEST_C:
                    return 12000 + nStageNum;
                case EnumStageType.QUEST_D:
                    return 13000 + nStageNum;
                default:
                    MonoConsole.error("invaild stage type");
                    return nStageNum;
            }
        }

        int _convertToStageNum(EnumStageType type, int nQuestStageNum)
        {
            switch (type)
            {
                case EnumStageType.QUEST_A:
                    return nQuestStageNum - 10000;
                case EnumStageType.QUEST_B:
                    return nQuestStageNum - 11000;
                case EnumStageType.QUEST_C:
                    return nQuestStageNum - 12000;
                case EnumStageType.QUEST_D:
                    return nQuestStageNum - 13000;
                default:
                    MonoConsole.error("invaild stage type");
                    return nQuestStageNum;
            }
        }

        /// <summary>
        /// Runs when the menu's saju UI closes: refreshes the luck values when profile and today
        /// data exist, then resyncs the player's actor.
        /// </summary>
        void _updateProfile()
        {
            if (null != Player.instance.profile && null != Player.instance.today)
            {
                _menu.updateProfile(Player.instance.today.moneyLuck, Player.instance.today.loveLuck);
            }

            _syncMyActor();
        }

        /// <summary>
        /// The 3D camera stays off while the shop is open and is turned back on in
        /// _onCloseUICharacterShop.
        /// </summary>
        void _onOpenUICharacterShop()
        {
            _camera3d.enabled = false;
        }


        void _onClickClose(Evrera.MouseEvent2D evt)
        {
            SceneChanger.instance.change(SCENE.STORYWORLD);
        }

        /// <summary>
        /// Clears the drag trace and zeroes the camera velocity; mouseDrag(0) does not move the
        /// camera but runs its limit check.
        /// </summary>
        void _stopCameraMoving()
        {
            if (null != _mouseTrace)
            {
                _mouseTrace.Clear();
                _mouseTrace = null;
            }

            _fMouseDelta = 0f;
            _cameraWorld.velocity = 0f;
            _cameraWorld.mouseDrag(_fMouseDelta);
        }

        void _onMouseEvent(MouseEvent3D evt)
        {
            // All map input is ignored while any window is open.
            if (null != WindowsManager.instance.current()) { return; }

            switch (evt.type)
            {
                case TouchState.MOUSE_UP:
                    // Release velocity is the negated last delta times 1.1; positions 2.0 then 1.8
                    // give a delta of -0.2 and a velocity of 0.22, which continues the camera in
                    // the drag direction. A release still inside the dead zone stops the camera
                    // instead.
                    _cameraWorld.velocity = -_getMouseDelta() * 1.1f;
                    if (_deadzone)
                    {
                        _stopCameraMoving();
                    }
                    _deadzone = true;
                    break;
                case TouchState.STATIONARY:
                    _stopCameraMoving();
                    break;
                case TouchState.MOUSE_DOWN:
                    _stopCameraMoving();

                    _prevMouseCoords = evt.coordsWorld;
                    _deadzone = true;
                    break;
                case TouchState.TOUCH_AND_MOVED:
                    // Movement of 0.01 world units or less in x keeps the dead zone, so small
                    // jitters during a tap are ignored.
                    if (0.01f < Math.Abs(_prevMouseCoords.x - evt.coordsWorld.x))
                    {
                        _deadzone = false;
                    }

                    if (false == _deadzone)
                    {
                        // The delta is previous minus current, so dragging the finger left
                        // increases the camera x.
                        _fMouseDelta = _prevMouseCoords.x - evt.coordsWorld.x;
                        _cameraWorld.mouseDrag(_fMouseDelta);
                        _recordMousePosition(evt.coordsWorld.x);
                    }

                    _prevMouseCoords = evt.coordsWorld;
                    break;
                default:
                    break;
            }
        }
    }
}
