/*
 * Drives the story-world lobby screen. On Awake it builds a horizontally scrolling strip of stage
 * buttons for the player's active world and scrolls it to the current stage. It also wires a bar
 * of menu buttons whose GameObjects are found by the names of EnumMenu values. Clicking an
 * unlocked stage starts it through StageGameStart, and clicking a menu button stores its EnumMenu
 * in _menuState so _changeMenu can open the matching window, scene or server request. Coroutines
 * count down event buttons, the free time reward and a star gauge, and chains of close callbacks
 * show queued rewards one window at a time. State is shared through the Player, LocalCache and
 * SharedPVPJoinData singletons, and Start relies on ScrollviewNewMake, called from Awake, having
 * cached the labels, sprites and request objects it uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Game {
    public class StoryWorldMenu : MonoBehaviour {
        static int[] arrRightButtonPosY = {
            235,
            115,
        };

        static int[] arrLeftButtonPos = {
            480,
            358,
            235,
            106,
            -24,
        };

        /// <summary>
        /// Parameterless callback type used by the public notification hooks below.
        /// </summary>
        public delegate void __UIEvent();
        public __UIEvent onCloseUISaju;
        /// <summary>
        /// Invoked right after _changeMenu shows the character shop window.
        /// </summary>
        public __UIEvent onOpenUICharacterShop;
        /// <summary>
        /// _onCloseCharacterShop and _onCloseTreasureboxShop forward their close model to this hook
        /// when it is set.
        /// </summary>
        public Evrera.WindowParam.__onClose onCloseUICharacterShop;
        /// <summary>
        /// Invoked at the end of updateProfile, after the profile picture load has been started.
        /// </summary>
        public __UIEvent onCloseProfile;

        /// <summary>
        /// The order of these values carries meaning. ScrollviewNewMake fills _btnsBottom with one
        /// button per value below END, at the index equal to the value, and _onClickBtn turns the
        /// clicked button's index back into an EnumMenu. Each name, lowercased and prefixed with
        /// "btn_", is also the child path used to find its button. For example, STARSREWARD2018
        /// becomes btn_starsreward2018, so renaming or inserting a value changes which GameObject
        /// is looked up.
        /// </summary>
        public enum EnumMenu {
            CHARACTER,
            CHARACTER2018,
            BATTLEWORLD,
            SOCIAL,
            POST2018,
            COMPETITION,
            RANK2018,
            POST,
            PROFILE,
            ACHIEVE,
            ACHIEVE2018,
            COOPERPOOL,
            QUESTWORLD,
            SPECIALSHOP,
            TREASUREBOX,
            STARSHOP2018,
            ITEMGACHA,
            GOOGLE,
            BUG,
            SURVEY,
            LUXURYSHOP,
            INVITE,
            LEAGUE2018,
            EVERYDAY,
            DAILYDEALS,
            MOREGAMES2018,
            TIMEREWARD2018,
            STARSREWARD2018,
            AD,
            /// <summary>
            /// END is a count, not a menu; it sizes _btnsBottom.
            /// </summary>
            END,
        }


        /// <summary>
        /// Set to true as the last step of ScrollviewNewMake, after every button, label and request
        /// object has been cached.
        /// </summary>
        public bool initialized;

        GameObject _newPost;
        GameObject _newRewardLeague;
        GameObject _newMissionComplete;
        /// <summary>
        /// Badge on the character-shop button; besides RefreshCharcterGetAlarm, it is also switched
        /// on when a star reward grants a character the player does not own yet.
        /// </summary>
        public GameObject _newGetCharacter;
        float _chkTimer;
        /// <summary>
        /// _modeEnable and _chkTimer form a delay. _onMenuDisable sets this flag, and Update calls
        /// _storymode.ModeEnable once more than 0.3 seconds of frame time have accumulated, then
        /// clears the flag.
        /// </summary>
        bool _modeEnable;

        public StoryMode _storymode;
        public StageGameStart _oneSideStageGameStart;
        GameObject _scrollview_panel;
        GameObject _scrollview_main;
        GameObject _scrollview_grid;
        GameObject _scrollview_item;
        GameObject[] _stageitem;
        private string currentNation;

        /// <summary>
        /// Number of stage buttons built for one world. Stage numbering elsewhere in this class
        /// uses a fixed 15 per world, so for world 1 the buttons carry stages 16 to 30.
        /// </summary>
        public int stageMax = 15;

        /// <summary>
        /// Menu to open next; callers set it and then call _changeMenu, which reads it.
        /// </summary>
        EnumMenu _menuState;

        private UITexture _txProfile;
        /// <summary>
        /// Scroll x offset computed in ScrollviewNewMake that brings the active stage into view;
        /// see the reset_pos example there.
        /// </summary>
        public float centerPos;
        /// <summary>
        /// Transform of the active stage's back sprite; stays null when the active stage is not
        /// among the stages built for this world.
        /// </summary>
        private Transform currentStage;

        /// <summary>
        /// Grid cell that renders one stage badge from its param model. It reads stage_idx, turns
        /// it into an absolute stage number, writes stage_num and stars_max back into param, picks
        /// a back sprite and star icons from the player's clear grades, and spells the number with
        /// digit sprites.
        /// </summary>
        private class GridItem3 : Evrera.GridItemBase3 {
            int _stageCnt = 0;

            protected override void _onAwake() {
                base._onAwake();
            }

            protected override void _onSetModel() {
            }

            public override void display() {
                int index;
                string StageCount;
                UISprite stageNameSprite = null;

                StageCount = param["stage_idx"].ToString();
                int.TryParse(StageCount, out index);
                // stage_idx is zero-based within the world. For example, with activeWorld 1 and
                // stage_idx 4 the stage number is 4 + 15 + 1 = 20; if parsing fails, index stays 0
                // and the result is the world's first stage.
                index = index + (Player._instance.m.activeWorld * 15) + 1;
                param["stage_num"] = index;
                StageCount = index.ToString();

                //스테이지클리어 별 연출
                gameObject.transform.Find("grade_0").gameObject.SetActive(false);
                gameObject.transform.Find("grade_1").gameObject.SetActive(false);
                gameObject.transform.Find("grade_2").gameObject.SetActive(false);

                // The three star icons are hidden first, so only the branch that matches the grade
                // turns the right number of them back on.
                GameObject back = gameObject.transform.Find("back").gameObject;
                if (null != back) {
                    UISprite sprite = back.GetComponent<UISprite>();
                    if (null != sprite) {
                        int clearMax = Player.instance.clearGrades.Length;
                        // A stage covered by clearGrades (stage 1 uses element 0) is shown by its
                        // grade: 1 is bronze with one star, 2 is silver with two and 3 is gold
                        // with three. Any other grade leaves the sprite unchanged. Only stages
                        // past the end of clearGrades reach the locked and start-play checks
                        // below.
                        if (index <= clearMax) {
                            int grade = Player.instance.clearGrades[index - 1];

                            param["stars_max"] = grade;

                            if (grade == 1) {
                                sprite.spriteName = "lobby_ministage_bronze_00";
                                gameObject.transform.Find("grade_0").gameObject.SetActive(true);
                            } else if (grade == 2) {
                                sprite.spriteName = "lobby_ministage_silver_00";
                                gameObject.transform.Find("grade_0").gameObject.SetActive(true);
                                gameObject.transform.Find("grade_1").gameObject.SetActive(true);
                            } else if (grade == 3) {
                                sprite.spriteName = "lobby_ministage_gold_00";
                                gameObject.transform.Find("grade_0").gameObject.SetActive(true);
                                gameObject.transform.Find("grade_1").gameObject.SetActive(true);
                                gameObject.transform.Find("grade_2").gameObject.SetActive(true);
                            }
                        } else if (index > Player._instance.m.activeStage) {
                            sprite.spriteName = "lobby_ministage_none_1";
                        } else if (index == Player._instance.m.activeStage) {
                            sprite.spriteName = "lobby_ministage_startplay";
                        }
                    }
                }
                // 숫자 이미지로 변경
                GameObject num = gameObject.transform.Find("num").gameObject;
                if (null != num) {
                    // Digits are right-aligned: cnt_1 holds the last digit, and cnt_10 and cnt_100
                    // hold the earlier ones. Each loop pass rewrites every slot it uses, so the
                    // final pass decides the result. For stage 23, the pass with i 1 sets cnt_1 to
                    // episode_3 and cnt_10 to episode_2, and cnt_100 stays hidden.
                    num.transform.Find("cnt_1").gameObject.SetActive(false);
                    num.transform.Find("cnt_10").gameObject.SetActive(false);
                    num.transform.Find("cnt_100").gameObject.SetActive(false);

                    GameObject tmp = null;
                    for (int i = 0; i < StageCount.Length; i++) {
                        if (i == 0) {
                            tmp = num.transform.Find("cnt_1").gameObject;
                            tmp.SetActive(true);
                            stageNameSprite = tmp.GetComponent<UISprite>();
                            stageNameSprite.spriteName = "episode_" + StageCount[0];
                        }

                        if (i == 1) {
                            tmp = num.transform.Find("cnt_1").gameObject;
                            tmp.SetActive(true);
                            stageNameSprite = tmp.GetComponent<UISprite>();
                            stageNameSprite.spriteName = "episode_" + StageCount[1];

                            tmp = num.transform.Find("cnt_10").gameObject;
                            tmp.SetActive(true);
                            stageNameSprite = tmp.GetComponent<UISprite>();
                            stageNameSprite.spriteName = "episode_" + StageCount[0];
                        }

                        if (i == 2) {
                            tmp = num.transform.Find("cnt_1").gameObject;
                            tmp.SetActive(true);
                            stageNameSprite = tmp.GetComponent<UISprite>();
                            stageNameSprite.spriteName = "episode_" + StageCount[2];

                            tmp = num.transform.Find("cnt_10").gameObject;
                            tmp.SetActive(true);
                            stageNameSprite = tmp.GetComponent<UISprite>();
                            stageNameSprite.spriteName = "episode_" + StageCount[1];

                            tmp = num.transform.Find("cnt_100").gameObject;
                            tmp.SetActive(true);
                            stageNameSprite = tmp.GetComponent<UISprite>();
                            stageNameSprite.spriteName = "episode_" + StageCount[0];
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Click handler attached to each stage button in ScrollviewNewMake. Targets that are not
        /// ButtonForNGUI2 are ignored, and so are locked stages, which ScrollviewNewMake marks when
        /// a stage comes after the player's active stage.
        /// </summary>
        void _onClickStage(Evrera.MouseEvent2D evt) {
            Debug.Log("stage Click !!!!");

            Evrera.ButtonForNGUI2 btn = evt.target as Evrera.ButtonForNGUI2;
            if (null == btn) {
                return;
            }
            if (true == btn.stageLock) {
                return;
            }
            // stageIndex is the absolute stage number, not the slot within the world.
            _oneSideStageGameStart.GameStart(btn.stageIndex, string.Empty);
        }

        /// <summary>
        /// Turns snap-to-child centering back on for the stage grid.
        /// </summary>
        void dragStarted() {
            _scrollview_grid.GetComponent<UICenterOnChild>().enabled = true;
        }

        /// <summary>
        /// Called while the scroll view coasts after a drag; dragFinished repeats the same check
        /// when the drag ends. Both compute the scroll offset of the active stage's slot, treating
        /// each slot as 200 units: active = activeStage % stageMax, and a remainder of 0 means the
        /// last slot. For example, with stageMax 15, activeStage 17 gives slot 2 and -200, while
        /// activeStage 30 gives -2800.
        /// </summary>
        void drageMomentumMove() {
            float stage_x_pos = 0.0f;
            int activeStage = Player.instance.m.activeStage;
            int active = activeStage % stageMax;
            if (active == 0) {
                stage_x_pos = (stageMax - 1) * -200;
            } else {
                stage_x_pos = (active - 1) * -200;
            }

            Transform parent = _scrollview_grid.transform.parent;
            float position_x = parent.transform.localPosition.x;
            // An offset below that value means the view has moved past the active stage toward
            // locked ones. In that case centering is switched off and a spring moves the panel
            // back to the active slot with strength 8; otherwise centering is allowed again.
            if (position_x < stage_x_pos) {
                _scrollview_grid.GetComponent<UICenterOnChild>().enabled = false;

                Vector3 reset_pos = new Vector3(stage_x_pos, 0, 0);
                SpringPanel.Begin(_scrollview_main, reset_pos, 8f);
            } else {
                _scrollview_grid.GetComponent<UICenterOnChild>().enabled = true;
            }


        }

        /// <summary>
        /// Same clamp as drageMomentumMove, run when the drag is released; keep the two in step if
        /// the slot width or slot formula changes.
        /// </summary>
        void dragFinished() {
            float stage_x_pos = 0.0f;

            int activeStage = Player.instance.m.activeStage;
            int active = activeStage % stageMax;
            if (active == 0) {
                stage_x_pos = (stageMax - 1) * -200;
            } else {
                stage_x_pos = (active - 1) * -200;
            }

            Transform parent = _scrollview_grid.transform.parent;
            float position_x = parent.transform.localPosition.x;
            if (position_x < stage_x_pos) {
                _scrollview_grid.GetComponent<UICenterOnChild>().enabled = false;

                Vector3 reset_pos = new Vector3(stage_x_pos, 0, 0);
                SpringPanel.Begin(_scrollview_main, reset_pos, 8f);
            } else {
                _scrollview_grid.GetComponent<UICenterOnChild>().enabled = true;
            }
        }


        /// <summary>
        /// Reward icons added by GeneralRewardItemCreate, kept across calls; the list is created on
        /// first use and only grows here.
        /// </summary>
        private List<GameObject> _rewardItemList;
        /// <summary>
        /// Adds a pooled reward icon for stageIndex when StageIcons.stageClearRewards lists a
        /// reward for it and the stage is the active stage or a later stage in the active world. It
        /// works through side effects on _rewardItemList and the scene and returns null, which
        /// ScrollviewNewMake does not use.
        /// </summary>
        GameObject GeneralRewardItemCreate(int stageIndex) {
            // Last stage number of the active world; for example, world 1 gives (1 + 1) * 15 = 30.
            int heighestStageWorld = (Player._instance.m.activeWorld + 1) * 15;

            bool complete = false;

            if (_rewardItemList == null) {
                _rewardItemList = new List<GameObject>();
            }

            // Icons are parented to the story-mode prefab instance found by its clone name, so
            // that object has to exist when the stages are built.
            GameObject sceneRoot = Finder.find("pref_storyMode2018(Clone)").gameObject;

            var stageClearRewards = StageIcons.stageClearRewards;
            for (int i = 0; i < stageClearRewards.Length; ++i) {
                var reward = stageClearRewards[i];

                // Rewards for stages already passed are skipped; with activeStage 18, stage 17's
                // reward is never shown. The break below assumes stageClearRewards is sorted by
                // stageNum, since every entry after the first one beyond the world is ignored.
                if (reward.stageNum < Player._instance.m.activeStage) {
                    continue;
                }

                if (reward.stageNum > heighestStageWorld) {
                    break;
                }

                if (reward.stageNum != stageIndex) {
                    continue;
                }

                var item = ItemRewardPool.instance.pull<BaseItemReward>("storyworld/pref_baseRewardItem", reward.goodsType);
                item.param["stageIndex"] = reward.stageNum;
                item.param["goodsType"] = reward.goodsType;

                // complete is true only when the reward belongs to the active stage; it and the
                // scroll view object are handed to setRewardItem.
                complete = false;
                if (stageIndex == Player._instance.m.activeStage) {
                    complete = true;
                }

                item.setRewardItem(complete, _scrollview_main);

                // Local position and scale are set after reparenting, so they are relative to the
                // scene root.
                item.transform.parent = sceneRoot.transform;
                item.transform.localPosition = new Vector3(0f, -0.3f, -3f);
                item.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

                _rewardItemList.Add(item.gameObject);
            }

            return null;
        }


        /// <summary>
        /// Builds the whole lobby: the stage strip, the scroll position, the menu buttons, badges,
        /// timer widgets and reward request objects, and finally sets initialized. It is called
        /// from Awake, and Start and the public update methods depend on the references it caches.
        /// </summary>
        public void ScrollviewNewMake() {
            _scrollview_panel = transform.Find("scrollpanel").gameObject;
            _scrollview_main = _scrollview_panel.transform.Find("scrollview").gameObject;
            _scrollview_grid = _scrollview_panel.transform.Find("scrollview/grid").gameObject;
            _scrollview_item = _scrollview_grid.transform.Find("pref_stageNavi").gameObject;

            // The pref_stageNavi template is hidden and moved out of the grid, so
            // UIGrid.Reposition lays out only the clones made below; it stays under the panel as
            // the source for Instantiate.
            _scrollview_item.SetActive(false);
            _scrollview_item.transform.parent = _scrollview_panel.transform;

            // Centering starts off while the SpringPanel at the end of this method moves the view
            // to the active stage; the drag callbacks can turn it back on.
            _scrollview_grid.GetComponent<UICenterOnChild>().enabled = false;

            UIScrollView mainView = _scrollview_main.GetComponent<UIScrollView>();
            if (null != mainView) {
                // Momentum and drag-finished events are hooked; both clamp the scroll so it cannot
                // go past the active stage.
                mainView.onMomentumMove += drageMomentumMove;
                mainView.onDragFinished += dragFinished;
            }

            int activeWorld = Player.instance.m.activeWorld;
            int activeStage = Player.instance.m.activeStage;
            int trueCost = 0;
            // trueCost is the active stage's slot within a world, with 0 meaning the last slot; it
            // feeds the initial scroll offset below.
            trueCost = activeStage % stageMax;

            GameObject bg = _scrollview_panel.transform.parent.parent.transform.Find("ui_lobby/thumbback").gameObject;
            if (null != bg) {
                // Background texture per world, numbered from 1 with two digits; activeWorld 0
                // loads worldset/Big_map_back01.
                string bgName = string.Format("worldset/Big_map_back{0:00}", activeWorld + 1);
                UITexture bgTexture = bg.GetComponent<UITexture>();
                bgTexture.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>(bgName);
            }

            UISprite stageNameSprite = null;
            GameObject Stagetext = null;

            // One button per slot, each cloned from the template and given a ButtonForNGUI2 that
            // carries the click handler, lock state and stage number.
            _stageitem = new GameObject[stageMax];
            currentStage = null;

            for (int stage_index = 0; stage_index < stageMax; stage_index++) {
                _stageitem[stage_index] = UnityEngine.Object.Instantiate(_scrollview_item).AddComponent<Evrera.ButtonForNGUI2>().gameObject;
                _stageitem[stage_index].transform.parent = _scrollview_grid.transform;
                _stageitem[stage_index].name = "stage_" + stage_index.ToString();
                _stageitem[stage_index].transform.localPosition = Vector3.one;
                _stageitem[stage_index].transform.localScale = Vector3.one;
                _stageitem[stage_index].SetActive(true);

                // The last slot has no following stage in this strip, so its arrow is hidden.
                if ((stageMax - 1) == stage_index) {
                    GameObject NextArrow = Finder.findChild(_stageitem[stage_index].transform, "nextarrow").gameObject;
                    NextArrow.SetActive(false);
                }

                Evrera.ButtonForNGUI2 stage_btn2 = _stageitem[stage_index].GetComponent<Evrera.ButtonForNGUI2>();

                stage_btn2.onMouseClick = _onClickStage;

                // Absolute stage number; slot 0 of world 2 is 0 + 1 + 30 = 31. It uses the same
                // fixed 15 per world as GridItem3 and GeneralRewardItemCreate.
                int index = stage_index + 1 + (activeWorld * 15);
                string stage_count = index.ToString();

                stage_btn2.stageIndex = index;

                stage_btn2.stageLock = false;

                PutImageNumber stage_num = _stageitem[stage_index].transform.Find("pref_number").GetComponent<PutImageNumber>();
                stage_num.Inited(index, 10);

                GameObject stageNameSpriteObj = _stageitem[stage_index].transform.Find("back").gameObject;
                stageNameSprite = stageNameSpriteObj.GetComponent<UISprite>();
                stageNameSpriteObj.transform.localScale = new Vector3(1f, 1f, 1f);

                // Every back sprite starts at full scale and y -17. Only the active stage is
                // raised to y 0 below, and locked stages are shrunk to 0.7.
                Vector3 tmp = stageNameSpriteObj.transform.localPosition;
                tmp.y = -17f;
                stageNameSpriteObj.transform.localPosition = tmp;


                // startPosLength is -1 for locked stages and 0 for the active stage, and grows by
                // 1.5 for each stage behind it; with activeStage 20, stage 17 gets 4.5.
                stage_btn2.startPosLength = -1f;
                if (index == Player._instance.m.activeStage) {
                    stage_btn2.startPosLength = 0f;
                    currentStage = stageNameSprite.transform;
                    stageNameSprite.spriteName = "lobby_ministage_startplay";

                    tmp.y = 0f;
                    stageNameSpriteObj.transform.localPosition = tmp;
                    Stagetext = _stageitem[stage_index].transform.Find("imtext").gameObject;
                    Stagetext.SetActive(true);
                } else if (index > Player._instance.m.activeStage) {
                    stage_btn2.stageLock = true;
                    stageNameSprite.spriteName = "lobby_ministage_none_1";
                    stageNameSpriteObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                } else if (index < Player._instance.m.activeStage) {
                    stage_btn2.startPosLength = (Player._instance.m.activeStage - index) * 1.5f;

                    int totalStage = Player._instance.clearGrades.Count();
                    // A cleared stage takes a medal sprite from clearGrades[index - 1] when the
                    // array covers it; grades other than 1 to 3 keep the template sprite.
                    if (totalStage > index - 1) {
                        int grade = Player._instance.clearGrades[index - 1];
                        if (grade == 1) {
                            stageNameSprite.spriteName = "lobby_ministage_bronze_00";
                        } else if (grade == 2) {
                            stageNameSprite.spriteName = "lobby_ministage_silver_00";
                        } else if (grade == 3) {
                            stageNameSprite.spriteName = "lobby_ministage_gold_00";
                        }
                    }
                }

                // Called for each slot; an icon is added only when a reward exists for this stage
                // number.
                GeneralRewardItemCreate(index);
            }

            // Reposition lays out the clones now that all of them are parented to the grid.
            _scrollview_grid.GetComponent<UIGrid>().Reposition();

            Vector3 reset_pos = Vector3.zero;
            // Same slot formula as the drag clamp: activeStage 16 gives trueCost 1 and offset 0,
            // and activeStage 30 gives trueCost 0 and offset (15 - 1) * -200 = -2800.
            if (trueCost == 0) {
                reset_pos = new Vector3((stageMax - 1) * -200, 0, 0);
            } else {
                reset_pos = new Vector3((trueCost - 1) * -200, 0, 0);
            }
            centerPos = reset_pos.x;

            SpringPanel.Begin(_scrollview_main, reset_pos, 8f);

            // A new StageGameStart replaces whatever was assigned to the public field, and the
            // loop below calls its Inited with this GameObject.
            _oneSideStageGameStart = new StageGameStart();

            // _btnsBottom holds one button per EnumMenu value below END, indexed by value. Each
            // lookup result is used at once, so every such button has to exist under this object.
            _btnsBottom = new Evrera.ButtonForNGUI[(int)EnumMenu.END];
            for (int index = 0; index < _btnsBottom.Length; ++index) {
                // Lookup path example: EnumMenu.TIMEREWARD2018 finds btn_timereward2018.
                _btnsBottom[index] = Finder.findChild<Evrera.ButtonForNGUI>(transform, "btn_" + ((EnumMenu)index).ToString().ToLower());
                _btnsBottom[index].effect = Evrera.BUTTON_EFFECT.SCALE;
                _btnsBottom[index].onMouseClick = _onClickBtn;

                EnumMenu _key = (EnumMenu)index;
                Vector3 originPos = _btnsBottom[index].transform.localPosition;
                BoxCollider col = _btnsBottom[index].GetComponent<BoxCollider>();
                _oneSideStageGameStart.Inited(gameObject);
            }

            // The invite button is visible only when GameConfig.isShowRecommenderCode is set.
            _btnsBottom[(int)EnumMenu.INVITE].gameObject.SetActive(GameConfig.isShowRecommenderCode);

            // 알림
            _newPost = Finder.findChild<UISprite>(_btnsBottom[(int)EnumMenu.POST2018].transform, "iconN").gameObject;
            // The badges are the iconN sprites inside their buttons; they are later toggled by
            // newPost, _onResBattleLeagueDetail, newMissionComplete and RefreshCharcterGetAlarm.
            _newRewardLeague = Finder.findChild<UISprite>(_btnsBottom[(int)EnumMenu.LEAGUE2018].transform, "iconN").gameObject;
            _newMissionComplete = Finder.findChild<UISprite>(_btnsBottom[(int)EnumMenu.ACHIEVE2018].transform, "iconN").gameObject;
            _newGetCharacter = Finder.findChild<UISprite>(_btnsBottom[(int)EnumMenu.CHARACTER2018].transform, "iconN").gameObject;

            // These labels, sprites and animators sit under the buttons found above, and the
            // countdown and gauge coroutines write to them.
            _txtQuestEndTime = Finder.findChild<UILabel>(transform, "btn_questworld/txt");
            _txtVsMode = Finder.findChild<UILabel>(transform, "btn_battleworld/txtRemainTime");
            _txtRemainTimeCan = Finder.findChild<UILabel>(transform, "btn_timereward2018/txtTime");
            _spTimeRewardGauage = Finder.findChild<UISprite>(transform, "btn_timereward2018/sprite/gage");
            _spTimeRewardLight = Finder.findChild<UISprite>(transform, "btn_timereward2018/backLight");
            _timeCanIconAnimator = Finder.findChild<Animator>(transform, "btn_timereward2018/sprico");

            // Reward responses are routed to onResponseTimeReward and onResponseStarReward, which
            // start the queued reward windows.
            _requestTimeReward = new RequestTimeReward();
            _requestTimeReward.onResponseReward = onResponseTimeReward;

            _starRewardRequest = new StarRewardRequest();
            _starRewardRequest.onResponseReward = onResponseStarReward;

            _txtStarReward = Finder.findChild<UILabel>(transform, "btn_starsreward2018/txtStar");
            _spStarRewardGauage = Finder.findChild<UISprite>(transform, "btn_starsreward2018/sprite/gage");
            _spStarRewardLight = Finder.findChild<UISprite>(transform, "btn_starsreward2018/backLight");
            _StarRewardAnimator = Finder.findChild<Animator>(transform, "btn_starsreward2018/sprico");

            _txtCompetitonEndTime = Finder.findChild<UILabel>(transform, "btn_competition/txt");

            // 0 means the time reward can be claimed; the countdown overwrites it with the
            // remaining seconds.
            _bEnableCanGet = 0;

            // The profile, badges, achievements and league request come last because they use the
            // buttons and badge objects cached above.
            setProfileBtn();
            newPost(false);
            newMissionComplete(false);

            updateProfile(1, 1);

            BaseSingleton<PlatformAchievmentManager>.Instance.Init();

            RequestBattleLeagueDetail();

            RefreshCharcterGetAlarm();

            initialized = true;
        }

        public bool startBattleTutorial() {
            return _storymode.startBattleTutorial();
        }

        public bool startUICharacterShop() {
            return _storymode.startUICharacterShop();
        }

        //---------------------------------------------------------------
        void _onCloseMiniProfile(Evrera.Net.BaseModel m) {
            if (null == m || null == m["isProfileEdit"]) {
                return;
            }
        }

        /// <summary>
        /// Opens the mini profile for a clicked actor using the mid from the actor's param. Other
        /// touch states, missing targets and targets without BaseActor are ignored.
        /// </summary>
        void _onClickActor(MouseEvent evt) {
            if (evt.type != TouchState.MOUSE_CLICK || null == evt.target) {
                return;
            }
            BaseActor actor = evt.target.GetComponent<BaseActor>();
            if (null == actor) {
                return;
            }

            WindowsManager.instance.showMiniProfile(actor.param["mid"].ToString(), _onCloseMiniProfile);
        }

        //-----------------------------------------------------------------------------
        public void Awake() {
            // The nation is cached so Update can detect a later change and restart both reward
            // displays.
            currentNation = LocalCache.instance.m.selectNation;
            if(Player.instance.profile != null)
                Fabric.Crashlytics.Crashlytics.SetUserName(Player.instance.profile.name);
            // Ad view and ad reward responses go to _onResponseAdView and _onResponseAdReward, and
            // a SEQUENCE ad view is requested right away.
            _adRequest = new AdsRequest();
            _adRequest.onResponseAdView = _onResponseAdView;
            _adRequest.onResponseAdReward = _onResponseAdReward;

            _adRequest.RequestAdView(Api.eAdRequestType.SEQUENCE);

            GameSystem.instance.localizeAtlas.ApplyLocalize();

            // The menu is built in Awake so that Start, which begins the time and star reward
            // displays, finds every cached reference.
            ScrollviewNewMake();
        }

        /// <summary>
        /// Returns an x, measured from the panel center, of half the window width minus half of
        /// fSize. With a 1280-wide window and fSize 100, this is 640 - 100 + 50 = 590;
        /// ResetButtonPosLeft returns the mirrored value, -590.
        /// </summary>
        private float ResetButtonPosRight(float fSize) {
            UIPanel panel = GetComponent<UIPanel>();
            Vector2 vecPanel = panel.GetWindowSize();

            float value = (vecPanel.x * 0.5f) - fSize + (fSize / 2.0f);
            return value;
        }

        private float ResetButtonPosLeft(float fSize) {
            UIPanel panel = GetComponent<UIPanel>();
            Vector2 vecPanel = panel.GetWindowSize();

            float value = (vecPanel.x * 0.5f) - fSize + (fSize / 2.0f);
            value *= -1.0f;
            return value;
        }

        //-----------------------------------------------------------------------------
        void setProfileBtn() {
            // The frame sprite follows the player's league grade through ProductInspector; this
            // step is skipped when the frame or the player model is missing.
            UISprite frame = Finder.findChild<UISprite>(transform, "btn_profile/spFrame");
            if (frame != null) {
                if (Player.instance.m != null) {
                    int league = 0;
                    league = Player.instance.m.leagueGrade;
                    frame.spriteName = ProductInspector.instance.GetProfileFrame(league);
                }
            }

            _txProfile = Finder.findChild<UITexture>(transform, "btn_profile/texture");

            // The picture URL is unescaped before use, and no load starts when it comes out empty;
            // the loader is given the existing texture of _txProfile.
            string faceUrl = WWW.UnEscapeURL(Player.instance.pictureUrl);

            MonoConsole.log(faceUrl);

            if (!string.IsNullOrEmpty(faceUrl)) {
                ProfileLoaderManager.instance.loadTexture(faceUrl, (Texture2D)_txProfile.mainTexture);
            }
        }

        /// <summary>
        /// Write-only switch: assigning false grays out and disables the battle-world button, while
        /// assigning true changes nothing, so this setter cannot re-enable the button.
        /// </summary>
        public bool vsMode {
            set {
                if (false == value) {
                    _disableBtn(EnumMenu.BATTLEWORLD, true);
                }
            }
        }

        public void newPost(bool isNewPost) {
            _newPost.SetActive(isNewPost);
        }

        public void newMissionComplete(bool isNewMissionComplete) {
            _newMissionComplete.SetActive(isNewMissionComplete);
        }

        public void showUICharacterShop() {
            _menuState = EnumMenu.CHARACTER2018;
            _changeMenu();
        }

        /// <summary>
        /// Finds the button by the same btn_ plus lowercase-name rule as ScrollviewNewMake. It
        /// grays the button when bGrayScale is true and turns off its ButtonForNGUI; a button that
        /// cannot be found is ignored.
        /// </summary>
        private void _disableBtn(EnumMenu eMenu, bool bGrayScale) {
            Transform btn = Finder.findChild(transform, "btn_" + eMenu.ToString().ToLower());
            if (null == btn) {
                return;
            }
            GlobalUtils.changeGrayScale(btn, bGrayScale);
            btn.GetComponent<Evrera.ButtonForNGUI>().enable = false;
        }
        private void _hideBtn(EnumMenu eMenu) {
            Transform btn = Finder.findChild(transform, "btn_" + eMenu.ToString().ToLower());
            if (null == btn) {
                return;
            }
            // Hiding moves the button to x 10000 rather than deactivating it; _getIsHideBtn
            // recognizes a hidden button by this exact position.
            btn.localPosition = new Vector3(10000f, 0f, 0f);
        }

        private bool _getIsDisalbeBtn(EnumMenu eMenu) {
            Transform btn = Finder.findChild(transform, "btn_" + eMenu.ToString().ToLower());
            if (null == btn) {
                return false;
            }
            return !btn.GetComponent<Evrera.ButtonForNGUI>().enable;
        }

        private bool _getIsHideBtn(EnumMenu eMenu) {
            Transform btn = Finder.findChild(transform, "btn_" + eMenu.ToString().ToLower());
            if (null == btn) {
                return false;
            }
            return (btn.localPosition == new Vector3(10000f, 0f, 0f)) ? true : false;
        }

        /// <summary>
        /// True when the button is neither disabled nor parked at the hidden position. A button
        /// that cannot be found counts as usable, because both helpers return false for it.
        /// </summary>
        public bool canEnableTouchBtn(EnumMenu eMenu) {
            return ((!_getIsDisalbeBtn(eMenu)) && (!_getIsHideBtn(eMenu)));
        }

        // timer
        IEnumerator _commonTimer(long end, UILabel txtEndTime, EnumMenu eMenu) {
            // Counts down to end, a millisecond time on the same clock as Player.g_LastUpdateDtm,
            // and updates txtEndTime once per second. The starting remainder is taken once, and
            // elapsed time afterwards comes from the device clock since the coroutine started.
            TimeSpan remained = TimeSpan.FromMilliseconds(end - Player.instance.g_LastUpdateDtm);
            DateTime startTime = DateTime.Now;
            while (true) {
                TimeSpan diffTime = DateTime.Now - startTime;

                // Whole seconds left: with 90500 ms remaining the base is 90, and after 3.4 s the
                // label shows 90 - 3 = 87. The label is written before the check, so an end time
                // that has already passed is shown once and then the loop ends.
                long remainTime = (long)(remained.TotalSeconds) - Mathf.RoundToInt((float)diffTime.TotalSeconds);
                txtEndTime.text = GlobalUtils.prettyRemainTimeInSec(remainTime, ':');
                if (remainTime <= 0) {
                    break;
                }
                yield return new WaitForSeconds(1f);
            }

            // When time runs out, the button for eMenu is grayed and disabled and its label is
            // cleared; _onMenuDisable relies on the empty quest label to keep the quest button
            // hidden.
            _disableBtn(eMenu, true);
            txtEndTime.text = string.Empty;
        }


        // vv mode
        Coroutine _coVsModeTime;
        /// <summary>
        /// Each countdown has its own handle, so a new update for the same label stops the previous
        /// coroutine instead of running two.
        /// </summary>
        Coroutine _coTimerCompetition;
        Coroutine _coTimerQuestTime;
        Coroutine _coTimerCan;
        Coroutine _coStarRewardGauage;


        /// <summary>
        /// end == -1 means the mode is unavailable: the battle-world button is disabled and its
        /// label cleared, with no timer. Any other value restarts the countdown. The competition
        /// and quest versions below follow the same pattern.
        /// </summary>
        public void updateVsModeTime(long end) {
            if (-1 == end) {
                _disableBtn(EnumMenu.BATTLEWORLD, true);
                _txtVsMode.text = string.Empty;

                return;
            }

            if (_coVsModeTime != null) {
                StopCoroutine(_coVsModeTime);
            }
            _coVsModeTime = StartCoroutine(_commonTimer(end, _txtVsMode, EnumMenu.BATTLEWORLD));
        }

        // competiton
        public void updateCompetitionTime(long end) {
            if (-1 == end) {
                _disableBtn(EnumMenu.COMPETITION, true);
                _txtCompetitonEndTime.text = string.Empty;

                return;
            }
            if (_coTimerCompetition != null) {
                StopCoroutine(_coTimerCompetition);
            }
            _coTimerCompetition = StartCoroutine(_commonTimer(end, _txtCompetitonEndTime, EnumMenu.COMPETITION));
        }

        // quest
        public void updateQuestTime(long end) {
            // On -1 the quest button is also deactivated, and it is reactivated for a real end
            // time; the battle-world and competition buttons stay visible either way.
            if (-1 == end) {
                _disableBtn(EnumMenu.QUESTWORLD, true);
                _txtQuestEndTime.text = string.Empty;
                _btnsBottom[(int)EnumMenu.QUESTWORLD].gameObject.SetActive(false);

                return;
            }
            _btnsBottom[(int)EnumMenu.QUESTWORLD].gameObject.SetActive(true);
            if (_coTimerQuestTime != null) {
                StopCoroutine(_coTimerQuestTime);
            }
            _coTimerQuestTime = StartCoroutine(_commonTimer(end, _txtQuestEndTime, EnumMenu.QUESTWORLD));
        }
        private UISprite _spTimeRewardGauage;
        private UISprite _spTimeRewardLight;
        private UILabel _txtQuestEndTime;
        private UILabel _txtVsMode;
        private UILabel _txtRemainTimeCan;
        private Animator _timeCanIconAnimator;
        private RequestTimeReward _requestTimeReward;
        private StarRewardRequest _starRewardRequest;
        private UILabel _txtStarReward;
        private UISprite _spStarRewardGauage;
        private UISprite _spStarRewardLight;
        private Animator _StarRewardAnimator;
        private UILabel _txtCompetitonEndTime;

        /// <summary>
        /// Switches the star button between ready and counting. Any running gauge coroutine is
        /// stopped first, so repeated calls never leave two pollers. When the player already has
        /// enough stars the button is set to ready; otherwise a poller refreshes the gauge every
        /// second.
        /// </summary>
        public void UpdateStarReward() {
            if (_coStarRewardGauage != null) {
                StopCoroutine(_coStarRewardGauage);
                _coStarRewardGauage = null;
            }

            if (Player.instance.m.star >= Player.instance.m.starRequireNum) {
                SetActiveStarReward(true);
            } else {
                SetActiveStarReward(false);
                _coStarRewardGauage = StartCoroutine(UpdateStarRewardGauage());
            }
        }

        /// <summary>
        /// Polls the player's star count every second. For example, 12 of 30 stars fills 0.4 of the
        /// gauge and shows 12/30. When the count reaches the requirement, the loop stops and the
        /// button switches to ready.
        /// </summary>
        private IEnumerator UpdateStarRewardGauage() {
            while (true) {
                int starCount = Player.instance.m.star;
                int maxCount = Player.instance.m.starRequireNum;

                _spStarRewardGauage.fillAmount = Mathf.Clamp01((float)starCount / (float)maxCount);
                _txtStarReward.text = starCount.ToString() + "/" + maxCount.ToString();
                
                if (starCount >= maxCount)
                    break;

                yield return new WaitForSeconds(1f);
            }

            SetActiveStarReward(true);
        }

        /// <summary>
        /// Server response to a star reward claim; starts showing the queued prizes, with spine for
        /// the first window.
        /// </summary>
        private void onResponseStarReward() {
            ShowStarRewardUI("spine");
        }

        private void onResponseStarActorReward() {
            ShowStarActorRewardUI("next_spine");
        }

        /// <summary>
        /// Second stage of the star reward chain, showing one character reward per window. Each
        /// window's close handler, onCloseStarReward, restarts the chain at ShowStarRewardUI, which
        /// finds no prizes and comes back here. Characters are therefore shown one at a time until
        /// the queue is empty, and then UpdateStarReward resets the button.
        /// </summary>
        private void ShowStarActorRewardUI(string useSpineName) {
            Api.STUserCharacter actorRewardStar = _starRewardRequest.PopFrontRewardActor();
            if (actorRewardStar == null) {
                UpdateStarReward();
                return;
            }

            Evrera.WindowParam param = new Evrera.WindowParam();

            param.aniType = Evrera.WindowAniType.POP;
            param.onClose = onCloseStarReward;
            param["prizeResult"] = actorRewardStar;
            param["useSpine"] = useSpineName;

            Api.STUserCharacter character = Player.instance.GetFindCharacter(actorRewardStar.character.ToString());
            // A character the player does not own yet switches on the character-shop badge.
            if (character == null) {
                _newGetCharacter.SetActive(true);
            }
            WindowsManager.instance.show<UIStarActorReward>("storyworld/ui_characterReward2018", param, false, true);
        }

        /// <summary>
        /// First stage of the chain: pops one prize and shows it. When none remain it moves on to
        /// character rewards with next_spine. The first window uses spine and each later window
        /// uses next_spine.
        /// </summary>
        private void ShowStarRewardUI(string useSpineName) {
            Api.STPrize prizeResult = _starRewardRequest.PopFrontReward();
            if (prizeResult == null) {
                ShowStarActorRewardUI("next_spine");
                return;
            }

            Evrera.WindowParam param = new Evrera.WindowParam();

            param.aniType = Evrera.WindowAniType.POP;
            param.onClose = onCloseStarReward;
            param["prizeResult"] = prizeResult;
            param["useSpine"] = useSpineName;

            WindowsManager.instance.show<UIStarReward>("storyworld/ui_starReward", param, false, true);
        }

        public void onCloseStarReward(Evrera.Net.BaseModel m) {
            ShowStarRewardUI("next_spine");
        }

        /// <summary>
        /// The ready state sets the GET_READY text, a full gauge, the glow and normal animation
        /// speed. The waiting state freezes the icon animation at speed 0 and hides the glow,
        /// leaving the gauge and text for UpdateStarRewardGauage to fill.
        /// </summary>
        private void SetActiveStarReward(bool bActive) {
            if (bActive == true) {
                _txtStarReward.text = Languages.instance.find("GET_READY");
                _spStarRewardGauage.fillAmount = 1f;
                _spStarRewardLight.gameObject.SetActive(true);
                _StarRewardAnimator.speed = 1;
            } else {
                _StarRewardAnimator.StopPlayback();
                _StarRewardAnimator.speed = 0;
                _spStarRewardLight.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs after Awake has built the menu, so the time-reward and star-reward widgets exist
        /// when their displays start.
        /// </summary>
        public void Start() {
            StartCountTimeCan();

            UpdateStarReward();
        }

        private void onResponseTimeReward() {
            ShowTimeRewardUI("spine");
        }

        /// <summary>
        /// Shows queued time rewards one window at a time. Each close calls back here with
        /// next_spine, and once the queue is empty the countdown restarts from the current
        /// nextFreeItemSpinAt.
        /// </summary>
        private void ShowTimeRewardUI(string useSpineName) {
            Api.STPrize prizeResult = _requestTimeReward.PopFrontReward();
            if (prizeResult == null) {
                StartCountTimeCan();
                return;
            }

            Evrera.WindowParam param = new Evrera.WindowParam();

            param.aniType = Evrera.WindowAniType.POP;
            param.onClose = onCloseTimeRewardCan;
            param["useSpine"] = useSpineName;
            param["prizeResult"] = prizeResult;

            WindowsManager.instance.show<TimeRewardCan>("storyworld/ui_timeReward", param, false, true);
        }

        public void onCloseTimeRewardCan(Evrera.Net.BaseModel m) {
            ShowTimeRewardUI("next_spine");
        }
        /// <summary>
        /// Starts the free time-reward countdown with no accumulated time to subtract.
        /// </summary>
        private void StartCountTimeCan() {
            int accumTime = 0;
            updateCanCountDown(Player.instance.m.nextFreeItemSpinAt, accumTime);
        }

        /// <summary>
        /// end is the claim time in milliseconds, and 0 means the reward can be claimed now, which
        /// skips the timer. accumTime, also in milliseconds, is subtracted from the remaining time;
        /// the item gacha close handler passes it.
        /// </summary>
        public void updateCanCountDown(long end, long accumTime = 0) {
            if (0 == end) {
                SetActiveTimeReward(true);
                return;
            }

            SetActiveTimeReward(false);

            if (_coTimerCan != null) {
                StopCoroutine(_coTimerCan);
            }
            _coTimerCan = StartCoroutine(_timerCanCountDown(end, accumTime));
        }

        /// <summary>
        /// The ready state also resets _bEnableCanGet to 0, which is the value the TIMEREWARD2018
        /// click requires before it sends a claim.
        /// </summary>
        private void SetActiveTimeReward(bool bActive) {
            if (bActive == true) { 
                _txtRemainTimeCan.text = Languages.instance.find("GET_READY");
                _spTimeRewardGauage.fillAmount = 1f;
                _spTimeRewardLight.gameObject.SetActive(true);
                _timeCanIconAnimator.speed = 1;

                _bEnableCanGet = 0;
            } else {
                _timeCanIconAnimator.StopPlayback();
                _timeCanIconAnimator.speed = 0;
                _spTimeRewardLight.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Countdown for the time reward, in which the gauge treats one hour as the full period.
        /// </summary>
        private IEnumerator _timerCanCountDown(long end, long accumTime) {
            TimeSpan maxTime = TimeSpan.FromMilliseconds(1000 * 3600);
            // The remaining time has accumTime subtracted. For example, 30 minutes left gives 1800
            // s and a gauge fill of 1 - 1800 / 3600 = 0.5, while more than an hour left keeps the
            // gauge empty.
            TimeSpan remained = TimeSpan.FromMilliseconds(end - Player.instance.g_LastUpdateDtm -accumTime);
            DateTime startTime = DateTime.Now;
            while (true) {
                TimeSpan diffTime = DateTime.Now - startTime;

                long remainTime = (long)(remained.TotalSeconds) - Mathf.RoundToInt((float)diffTime.TotalSeconds);

                // The remaining seconds are copied into _bEnableCanGet on every tick, so a click
                // during the countdown sees a nonzero value and sends no claim.
                _bEnableCanGet = remainTime;

                _txtRemainTimeCan.text = GlobalUtils.prettyRemainTimeInSec(remainTime, ':');
                _spTimeRewardGauage.fillAmount = 1f - Mathf.Clamp01((float)(remainTime / maxTime.TotalSeconds));
                if (remainTime <= 0) {
                    break;
                }
                yield return new WaitForSeconds(1f);
            }

            SetActiveTimeReward(true);
        }

        /// <summary>
        /// Remaining seconds of the time-reward countdown; 0 when the reward is ready.
        /// </summary>
        double _bEnableCanGet = 0;

        Evrera.ButtonForNGUI[] _btnsBottom;

        /// <summary>
        /// Maps the clicked button back to its EnumMenu through its index in _btnsBottom, then
        /// opens that menu; clicks on objects not in the array do nothing.
        /// </summary>
        void _onClickBtn(Evrera.MouseEvent2D evt) {
            for (int index = 0; index < _btnsBottom.Length; ++index) {
                if (_btnsBottom[index].Equals(evt.target)) {
                    _menuState = (EnumMenu)index;
                    _changeMenu();

                    break;
                }
            }
        }

        /// <summary>
        /// Closing the character shop refreshes the new-character badge before forwarding the model
        /// to onCloseUICharacterShop, when one is set.
        /// </summary>
        void _onCloseCharacterShop(Evrera.Net.BaseModel m) {
            RefreshCharcterGetAlarm();
            if(onCloseUICharacterShop == null)
            {
                return;
            }
            onCloseUICharacterShop(m);
        }

        void _onCloseTreasureboxShop(Evrera.Net.BaseModel m) {
            if(onCloseUICharacterShop == null)
            {
                return;
            }
            onCloseUICharacterShop(m);
        }

        void _onCloseUIPost(Evrera.Net.BaseModel m) {
            newPost(Player.instance.m.newPostArrived);
        }
        void _onCloseUIMissions(Evrera.Net.BaseModel m) {
            newMissionComplete(Player.instance.m.hasNewDailyQuestReward || Player.instance.m.hasNewAchievementReward);
        }

        /// <summary>
        /// Restarts the time-reward countdown, shortened by the accumTime the gacha window returned
        /// when it set one.
        /// </summary>
        void _onCloseUIItemGacha(Evrera.Net.BaseModel m) {
            int accumTime = 0;
            if (null != m["accumTime"])
            {
                accumTime = System.Convert.ToInt32(m["accumTime"]);
            }
            updateCanCountDown(Player.instance.m.nextFreeItemSpinAt, accumTime);
        }

        void _onCloseUIStageRally(Evrera.Net.BaseModel m) { }

        /// <summary>
        /// Public entry point that acts like a menu-button click for the given menu.
        /// </summary>
        public void changeMenu(EnumMenu menu) {
            _menuState = menu;
            _changeMenu();
        }

        /// <summary>
        /// Called when the stage menu opens. It cancels any pending delayed ModeEnable, disables
        /// the story mode, hides six side buttons and raises the background panel to depth 4.
        /// _onMenuDisable brings the buttons back, and _scrollViewCloseComplete sets the depth back
        /// to 1.
        /// </summary>
        public void _onMenuEnable() {
            _chkTimer = 0f;
            _modeEnable = false;
            _storymode.Modedisable();

            _btnsBottom[(int)EnumMenu.TIMEREWARD2018].gameObject.SetActive(false);
            _btnsBottom[(int)EnumMenu.STARSREWARD2018].gameObject.SetActive(false);
            _btnsBottom[(int)EnumMenu.AD].gameObject.SetActive(false);
            _btnsBottom[(int)EnumMenu.POST2018].gameObject.SetActive(false);
            _btnsBottom[(int)EnumMenu.MOREGAMES2018].gameObject.SetActive(false);
            _btnsBottom[(int)EnumMenu.QUESTWORLD].gameObject.SetActive(false);

            UIPanel backgroundUiPanel = _scrollview_panel.transform.parent.parent.transform.Find("ui_background").gameObject.GetComponent<UIPanel>();
            backgroundUiPanel.depth = 4;

            BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_map);
        }

        /// <summary>
        /// Shows five side buttons again, and the quest button only while its countdown label is
        /// not empty, then arms the 0.3 second delay that Update uses to re-enable the story mode.
        /// </summary>
        public void _onMenuDisable() {
            _btnsBottom[(int)EnumMenu.TIMEREWARD2018].gameObject.SetActive(true);
            _btnsBottom[(int)EnumMenu.STARSREWARD2018].gameObject.SetActive(true);
            _btnsBottom[(int)EnumMenu.AD].gameObject.SetActive(true);
            _btnsBottom[(int)EnumMenu.POST2018].gameObject.SetActive(true);
            _btnsBottom[(int)EnumMenu.MOREGAMES2018].gameObject.SetActive(true);

            if (_txtQuestEndTime.text != string.Empty) {
                _btnsBottom[(int)EnumMenu.QUESTWORLD].gameObject.SetActive(true);
            }

            _modeEnable = true;
        }

        public void _scrollViewCloseComplete() {
            UIPanel backgroundUiPanel = _scrollview_panel.transform.parent.parent.transform.Find("ui_background").gameObject.GetComponent<UIPanel>();
            backgroundUiPanel.depth = 1;
        }

        /// <summary>
        /// Each frame, a changed nation restarts the star and time-reward displays, and the delayed
        /// ModeEnable fires once its wait has passed.
        /// </summary>
        void Update() {
            if(currentNation != LocalCache.instance.m.selectNation)
            {
                currentNation = LocalCache.instance.m.selectNation;
                UpdateStarReward();
                StartCountTimeCan();
            }

            if (true == _modeEnable) {
                _chkTimer += Time.deltaTime;
                if (_chkTimer > 0.3f) {
                    _storymode.ModeEnable();
                    _modeEnable = false;
                }
            }
        }

        /// <summary>
        /// Opens whatever _menuState names. Windows get a new WindowParam with THREAD_DROP
        /// animation unless the case changes it, and some cases also send a retention event.
        /// ACHIEVE, which has no case, and any out-of-range value reach the default and only log an
        /// error.
        /// </summary>
        void _changeMenu() {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param.aniType = Evrera.WindowAniType.THREAD_DROP;

            switch (_menuState) {
                case EnumMenu.CHARACTER:
                case EnumMenu.CHARACTER2018:
                    param.aniType = Evrera.WindowAniType.NONE;
                    param.onClose = _onCloseCharacterShop;
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_character);
                    WindowsManager.instance.show<UICharacterShop>("charactershop/ui_characterShop2018", param, false, true);
                    if (onOpenUICharacterShop != null)
                    {
                        onOpenUICharacterShop();
                    }
                    break;
                // Touch and device input are turned off while the transition animation plays.
                // _doBattleWorldEntranceAnimation turns them back on after one second and then
                // changes scene, so the two steps belong together.
                case EnumMenu.BATTLEWORLD:
                    TouchConfig.enable = false;
                    Evrera.DeviceInputManager.instance.enable = false;
                    GetComponent<Animator>().SetTrigger("GoBattleWorld");
                    StartCoroutine(_doBattleWorldEntranceAnimation());
                    break;
                case EnumMenu.COMPETITION:
                    reqWorldRewardBingoView();
                    break;
                case EnumMenu.POST:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    param.onClose = _onCloseUIPost;
                    WindowsManager.instance.show<Game.UIPost>("storyworld/ui_post", param, false, true);
                    break;
                case EnumMenu.RANK2018:
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_rank);
                    WindowsManager.instance.show<UIRank>("storyworld/ui_rank", param, false, true);
                    break;
                case EnumMenu.SOCIAL:
                    param.onClose = _onCloseUIFriends;
                    WindowsManager.instance.show<Game.UISocial>("storyworld/ui_social", param, false, true);
                    break;
                case EnumMenu.POST2018:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    param.onClose = _onCloseUIPost;
                    // newGift is true when any of the four flags is set; the bitwise OR evaluates
                    // every one of them.
                    param["newGift"] = Player.instance.m.newGift | Player.instance.m.newHeart | Player.instance.m.newMessage | Player.instance.m.newPostArrived;
                    param["newFriends2018"] = false;
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_news);
                    WindowsManager.instance.show<UIPost2018>("storyworld/ui_post2018", param, false, true);
                    break;
                // With a profile, the mini profile opens for the player's own mid. Without one,
                // the input window opens instead, and its close handler shows the profile window
                // only if a profile exists by then.
                case EnumMenu.PROFILE:
                    if (null != Player.instance.profile) {
                        param.aniType = Evrera.WindowAniType.POP;
                        param["mid"] = Player.instance.m.mid;
                        param.onClose = _onCloseUISajuProfile;
                        WindowsManager.instance.show<UIMiniProfile_Couple>("ui/ui_miniProfile_new", param, false, true);
                    } else {
                        param.onClose = _onCloseUISajuInput;
                        WindowsManager.instance.show<UISajuInput2018>("storyworld/ui_sajuInput2018", param, false, true);
                    }
                    break;
                case EnumMenu.COOPERPOOL:
                    // waiting
                    Evrera.Net.Http http = new Evrera.Net.Http();
                    // Asks the server for a cooperation match with stageNum 0, mode 2 and seq 1;
                    // _onLoadCooperationMaking handles the answer.
                    Api.STCoopMaking matchCooperationMakingModel = new Api.STCoopMaking();
                    matchCooperationMakingModel.stageNum = 0;
                    matchCooperationMakingModel.mode = 2;
                    matchCooperationMakingModel.seq = 1;
                    http.addParam(matchCooperationMakingModel);

                    http.send("match/cooperationMaking", "get", _onLoadCooperationMaking);
                    break;
                case EnumMenu.QUESTWORLD:
                    SceneChanger.instance.change(SCENE.QUESTWORLD, true, false);
                    break;
                case EnumMenu.SPECIALSHOP:
                    param.aniType = Evrera.WindowAniType.POP;
                    WindowsManager.instance.show<SpecialShop>("storyworld/ui_specialShop", param, false, true);
                    break;
                case EnumMenu.TREASUREBOX:
                    param.aniType = Evrera.WindowAniType.POP;
                    WindowsManager.instance.show<TreasureboxShop>("storyworld/ui_treasureBoxShop", param, false, true);
                    break;
                case EnumMenu.STARSHOP2018:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    param["state"] = "dailydeals";
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.main_shop);
                    WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", param, true, false);
                    break;
                case EnumMenu.ITEMGACHA:
                    break;
                case EnumMenu.ACHIEVE2018:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    param.onClose = _onCloseUIMissions;
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_mission);
                    WindowsManager.instance.show<UIMissions>("storyworld/ui_missions2018", param, false, true);
                    break;
                case EnumMenu.GOOGLE:
                    // Achievements open only for accounts whose login type is not GUEST.
                    if (Player.instance.loginType != LoginType.GUEST) {
                        AndroidPlugins.Inst.ShowAchivement();
                    }
                    break;
                case EnumMenu.BUG:
                    param.aniType = Evrera.WindowAniType.NONE;
                    param["url"] = string.Format("http://qna.example/bugreport.html?mid={0}", Player.instance.m.mid);
                    WindowsManager.instance.show<UIWebView>("ui/ui_webView", param, true, true);
                    break;
                case EnumMenu.SURVEY:
                    param.aniType = Evrera.WindowAniType.NONE;
                    param["url"] = string.Format("http://survey.example/form", Player.instance.m.mid);
                    WindowsManager.instance.show<UIWebView>("ui/ui_webView", param, true, true);
                    break;
                case EnumMenu.LUXURYSHOP:
                    param.aniType = Evrera.WindowAniType.POP;
                    WindowsManager.instance.show<UILuxuryShop>("ui/ui_luxuryshop", param, true, true);
                    break;
                case EnumMenu.INVITE:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    WindowsManager.instance.show<UIRecommenderCodeReward>("ui/ui_recommenderCodeReward", param, false, true);
                    break;
                case EnumMenu.LEAGUE2018:
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_battle);
                    PreLoader.instance.miniLoading(true);
                    SceneChanger.instance.change(SCENE.LEAGUE, true, false);
                    break;
                case EnumMenu.EVERYDAY:
                    SceneChanger.instance.change(SCENE.EVERYDAY, true, false);
                    break;
                case EnumMenu.DAILYDEALS:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    param["state"] = "dailydeals";
                    WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", param, true, false);
                    break;
                case EnumMenu.AD:
                    _reqAdView();
                    break;
                case EnumMenu.MOREGAMES2018:
                    param.aniType = Evrera.WindowAniType.THREAD_DROP;
                    param.onClose = onCloseMoreGames;
                    BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.menu_moregames);
                    WindowsManager.instance.show<UIMoreGamez>("ui/ui_moregamez", param, false, true);
                    break;
                // A claim is sent only when _bEnableCanGet is 0, that is after the countdown has
                // finished or when end was 0.
                case EnumMenu.TIMEREWARD2018:
                    if (_bEnableCanGet == 0) {
                        _requestTimeReward.ReqeustRewardCan();
                    }
                    break;
                // A star claim is sent only when the player holds at least the required number of
                // stars; otherwise the click does nothing.
                case EnumMenu.STARSREWARD2018:
                    if (Player.instance.m.star >= Player.instance.m.starRequireNum) {
                        _starRewardRequest.RequestStarReward();
                    }
                    break;
                default:
                    MonoConsole.error("storyWorldMenu invaild type");
                    break;
            }
        }

        // 광고
        AdsRequest _adRequest;

        void _reqAdView() {
            _adRequest.ShowVideo();
        }
        void _onLoadReqAdView(Api.Response res) {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["adReward"] = res.result.adReward;
            param["adMaxCount"] = res.result.adMaxCount;
            param["adTodayCount"] = res.result.adTodayCount;
            WindowsManager.instance.show<UIAd>("ui/ui_ad", param, false, true);
        }

        // Competiton
        void reqWorldRewardBingoView() {
            Evrera.Net.Http http = new Evrera.Net.Http();
            http.send("world/reward/bingo/view", "get", _onLoadWorldRewardBingoView);
        }

        /// <summary>
        /// Opens the competition entry dialogue only when the server returned at least one bingo
        /// reward and a non-negative entrance cost; otherwise it logs an error and shows nothing.
        /// Closing the dialogue leads to _competitionConsumptionDialogue.
        /// </summary>
        void _onLoadWorldRewardBingoView(Api.Response res) {
            if (res.result.bingoRewards == null || res.result.bingoRewards.Length == 0) {
                MonoConsole.error("res.result.bingoRewards cannot be null");
                return;
            }
            if (res.result.bingoEntranceCoin < 0) {
                MonoConsole.error("bingoEntranceCoin cannot be less than zero");
                return;
            }

            Evrera.WindowParam param = new Evrera.WindowParam();
            param["costCoin"] = res.result.bingoEntranceCoin;
            param["rewards"] = res.result.bingoRewards;
            param.onClose = _competitionConsumptionDialogue;
            WindowsManager.instance.dialogue<UIEnterCompetition>("storyworld/ui_enterCompetition", param, true);
        }

        /// <summary>
        /// Waits 2.5 seconds, then changes to the quest world scene.
        /// </summary>
        IEnumerator _doQuestWorldEntranceAnimation() {
            yield return new WaitForSeconds(2.5f);
            SceneChanger.instance.change(SCENE.QUESTWORLD, true, false);
        }

        IEnumerator _doBattleWorldEntranceAnimation() {
            yield return new WaitForSeconds(1f);
            TouchConfig.enable = true;
            Evrera.DeviceInputManager.instance.enable = true;
            SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
        }


        // cooperation pool
        void _onLoadCooperationMaking(Api.Response res) {
            // The join token is stored first. A host gets no window here. A guest gets the boss or
            // normal cooperation mode, and the room opens only when the matching stage info came
            // back; otherwise a warning is logged.
            _setMatchData(res.result.matchJoinToken);
            if (!SharedPVPJoinData.instance.joinToken.host) {
                if (res.result.matchJoinToken.bossCooperation) {
                    SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.COOPERATION_BOSS;

                    Api.STBossStageInfo bossStageInfo = res.result.bossStageInfo;
                    if (bossStageInfo != null) {
                        SharedIngameData.instance.bossStageInfo = bossStageInfo;
                        SharedPVPJoinData.instance.bossStageInfo = bossStageInfo;
                        _createCooperationWindow();
                    } else {
                        MonoConsole.warnning("bossStageInfo == null");
                    }
                } else {
                    SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.COOPERATION_NORMAL;

                    // Normal mode stores the single returned stage as a one-element play map.
                    Api.STPlayMap[] playmap = new Api.STPlayMap[1];
                    Api.STPlayMap playMapInfo = res.result.stageInfo;
                    if (playMapInfo != null) {
                        playmap[0] = playMapInfo;
                        SharedPVPJoinData.instance.pvpPlaymap = playmap;
                        _createCooperationWindow();
                    } else {
                        MonoConsole.warnning("stageInfo == null");
                    }
                }
            }
        }


        /// <summary>
        /// Re-opens the menu last stored in _menuState.
        /// </summary>
        void _onClose(Evrera.Net.BaseModel m) {
            _changeMenu();
        }

        void onCloseMoreGames(Evrera.Net.BaseModel m) {

        }

        /// <summary>
        /// Runs when the entry dialogue closes, and a cancel (ok is false) ends the flow. The coin
        /// check compares against GameConfig.competitonCoin, and a shortage asks, through
        /// _competitionShortageDialogue, whether to open the coin shop.
        /// </summary>
        void _competitionConsumptionDialogue(Evrera.Net.BaseModel m) {
            if (false == System.Convert.ToBoolean(m["ok"])) {
                return;
            }

            if (Player.instance.m.totalCoin < GameConfig.competitonCoin) {
                Evrera.WindowParam param = new Evrera.WindowParam();
                param["msg"] = Languages.instance.find("COMPETITION_JOIN_COIN_SHORTAGE");
                param.onClose = _competitionShortageDialogue;
                param.aniType = Evrera.WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgAskDialog(param);
            } else {
                Game.APIDelegator.RequestCompetitionStart(GameConfig.competitionUserLimit, _competitionStartCallBack);
            }
        }

        void _competitionShortageDialogue(Evrera.Net.BaseModel m) {
            if (false == System.Convert.ToBoolean(m["ok"])) {
                return;
            }
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["state"] = "coin";
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", param, true, true);
        }

        /// <summary>
        /// Copies the match token fields into SharedPVPJoinData, sets competition mode and records
        /// STORYWORLD as the scene in SharedIngameData before opening the room window.
        /// </summary>
        void _competitionStartCallBack(Api.Response res) {
            SharedPVPJoinData.instance.joinToken.matchKey = res.result.matchJoinToken.matchKey;
            SharedPVPJoinData.instance.joinToken.uri = res.result.matchJoinToken.uri;
            SharedPVPJoinData.instance.joinToken.token = res.result.matchJoinToken.token;
            SharedPVPJoinData.instance.joinToken.key = res.result.matchJoinToken.key;
            SharedPVPJoinData.instance.joinToken.host = res.result.matchJoinToken.host;
            SharedPVPJoinData.instance.joinToken.equipItems = res.result.matchJoinToken.itemSlots;
            SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.COMPETITION;
            SharedIngameData.instance.scene = SCENE.STORYWORLD;

            Evrera.WindowParam param = new Evrera.WindowParam();
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<CompetitionWindow>("ui/ui_roomCompetitionWindow", param, true, true);
        }

        /// <summary>
        /// Refreshes the profile picture only when the player has a picture URL.
        /// </summary>
        void _onCloseUIFriends(Evrera.Net.BaseModel m) {
            if (!string.IsNullOrEmpty(Player.instance.pictureUrl)) {
                updateProfile();
            }
        }

        //Ad response Processing
        void _onResponseAdView(Api.Response res) {
            // Sets the AD button's icon to the goods type of the offered ad reward.
            Evrera.ButtonForNGUI btn = _btnsBottom[(int)EnumMenu.AD];
            UISprite icon = Finder.findChild<UISprite>(btn.transform, "sprite");

            if (null != icon) {
                icon.spriteName = ProductInspector.instance.ItemIcon(res.result.adReward.goodsType);
            }
        }




        /// <summary>
        /// After a reward is granted, the next ad view is requested, which updates the AD button
        /// icon through _onResponseAdView, and the granted goods and amount are shown.
        /// </summary>
        void _onResponseAdReward(Api.Response res) {
            _adRequest.RequestAdView(Api.eAdRequestType.SEQUENCE);

            Evrera.WindowParam param = new Evrera.WindowParam();
            param["title"] = Languages.instance.find("FREE_REWARD_TITLE");
            param["goodsType"] = res.result.adReward.goodsType;
            param["amount"] = res.result.adReward.amount;
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<Game.UIItemPurchaseResultWindow>("storyworld/ui_itemPurchaseResult", param, true, true);
        }

        void _onCloseUISajuProfile(Evrera.Net.BaseModel m) {
            updateProfile();
        }

        /// <summary>
        /// Does nothing when the player still has no profile after the input window closes.
        /// </summary>
        void _onCloseUISajuInput(Evrera.Net.BaseModel m) {
            if (null == Player.instance.profile) {
                return;
            }
            Evrera.WindowParam param = new Evrera.WindowParam();
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            param.onClose = _onCloseUISajuProfile;
            WindowsManager.instance.show<UISajuProfile>("storyworld/ui_sajuProfile", param, false, true);
        }


        /// <summary>
        /// Starts loading the picture for the player's mid into _txProfile, then notifies
        /// onCloseProfile when it is set.
        /// </summary>
        public void updateProfile(int moneyID = 1, int loveID = 1) {
            //프로필 사진
            
            ProfileLoaderManager.instance.load(Player.instance.m.mid, WWW.UnEscapeURL(Player.instance.pictureUrl), _txProfile);

            if (onCloseProfile != null)
            {
                onCloseProfile();
            }

        }

        /// <summary>
        /// autoCloseViaCancelKey is off, so the cancel key does not close the room; closing it
        /// clears SharedPVPJoinData through _onCooperationCancel.
        /// </summary>
        private void _createCooperationWindow() {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param.onClose = _onCooperationCancel;
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            param.autoCloseViaCancelKey = false;
            WindowsManager.instance.show<CooperationWindow>("ui/ui_roomCooperationWindow", param, true, true);
        }

        /// <summary>
        /// Copies the join token fields into the shared PVP join data, including host, matchType,
        /// the boss flag and the stage number, which _onLoadCooperationMaking then reads.
        /// </summary>
        private void _setMatchData(Api.STMatchJoinToken matchData) {
            SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
            SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
            SharedPVPJoinData.instance.joinToken.token = matchData.token;
            SharedPVPJoinData.instance.joinToken.key = matchData.key;
            SharedPVPJoinData.instance.joinToken.host = matchData.host;
            SharedPVPJoinData.instance.joinToken.matchType = matchData.matchType;
            SharedPVPJoinData.instance.joinToken.bossCooperation = matchData.bossCooperation;
            SharedPVPJoinData.instance.joinToken.stageNum = matchData.stageNum;
        }

        private void _onCooperationCancel(Evrera.Net.BaseModel m) {
            SharedPVPJoinData.instance.clear();
        }
        #region League
        /// <summary>
        /// Requests the normal league detail; the response decides whether the league badge is lit.
        /// </summary>
        void RequestBattleLeagueDetail() {
            Evrera.Net.Http http = new Evrera.Net.Http();
            http["leagueType"] = MatchLeagueType.NORMAL;
            http.send("match/league/detail", "get", _onResBattleLeagueDetail);
        }

        /// <summary>
        /// The badge stays off unless the player has wins and some reward with winCount at or below
        /// that count has not been taken yet. For example, 5 wins with rewards at 3 (taken) and 5
        /// (not taken) lights the badge.
        /// </summary>
        void _onResBattleLeagueDetail(Api.Response res) {
            _newRewardLeague.SetActive(false);
            if (res.result.leagueWin != 0) {
                foreach (Api.STLeagueWinReward leagueWin in res.result.leagueWinRewards) {
                    if (res.result.leagueWin >= leagueWin.winCount && !leagueWin.rewarded)
                    {
                        _newRewardLeague.SetActive(true);
                        break;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// The badge state comes from LocalCache.IsExistGetCharacter.
        /// </summary>
        public void RefreshCharcterGetAlarm() {
            bool value = LocalCache.instance.IsExistGetCharacter();
            _newGetCharacter.SetActive(value);
        }

        /// <summary>
        /// Restricts the menu by the player's active stage. Stages 1 to 9 gray out the battle-world
        /// button and hide eleven buttons. Stages 10 to 13 hide the same eleven but leave battle
        /// world usable, stage 14 hides them all except achievements, and other stages change
        /// nothing. It only hides or disables buttons and never restores them.
        /// </summary>
        void _handleDisableBtns() {
            switch (Player .instance.m.activeStage) {
                case 1: case 2: case 3: case 4: case 5: 
                    _disableBtn(EnumMenu.BATTLEWORLD, true);
                    _hideBtn(EnumMenu.COMPETITION);
                    _hideBtn(EnumMenu.ACHIEVE2018);
                    _hideBtn(EnumMenu.QUESTWORLD);
                    _hideBtn(EnumMenu.SPECIALSHOP);
                    _hideBtn(EnumMenu.TREASUREBOX);
                    _hideBtn(EnumMenu.STARSHOP2018);
                    _hideBtn(EnumMenu.ITEMGACHA);
                    _hideBtn(EnumMenu.GOOGLE);
                    _hideBtn(EnumMenu.BUG);
                    _hideBtn(EnumMenu.SURVEY);
                    _hideBtn(EnumMenu.LUXURYSHOP);
                    break;
                case 6: case 7: case 8: case 9:
                    _disableBtn(EnumMenu.BATTLEWORLD, true);
                    _hideBtn(EnumMenu.COMPETITION);
                    _hideBtn(EnumMenu.ACHIEVE2018);
                    _hideBtn(EnumMenu.QUESTWORLD);
                    _hideBtn(EnumMenu.SPECIALSHOP);
                    _hideBtn(EnumMenu.TREASUREBOX);
                    _hideBtn(EnumMenu.STARSHOP2018);
                    _hideBtn(EnumMenu.ITEMGACHA);
                    _hideBtn(EnumMenu.GOOGLE);
                    _hideBtn(EnumMenu.BUG);
                    _hideBtn(EnumMenu.SURVEY);
                    _hideBtn(EnumMenu.LUXURYSHOP);
                    break;
                case 10: case 11: case 12: case 13:
                    _hideBtn(EnumMenu.COMPETITION);
                    _hideBtn(EnumMenu.ACHIEVE2018);
                    _hideBtn(EnumMenu.QUESTWORLD);
                    _hideBtn(EnumMenu.SPECIALSHOP);
                    _hideBtn(EnumMenu.TREASUREBOX);
                    _hideBtn(EnumMenu.STARSHOP2018);
                    _hideBtn(EnumMenu.ITEMGACHA);
                    _hideBtn(EnumMenu.GOOGLE);
                    _hideBtn(EnumMenu.BUG);
                    _hideBtn(EnumMenu.SURVEY);
                    _hideBtn(EnumMenu.LUXURYSHOP);
                    break;
                case 14:
                    _hideBtn(EnumMenu.COMPETITION);
                    _hideBtn(EnumMenu.QUESTWORLD);
                    _hideBtn(EnumMenu.SPECIALSHOP);
                    _hideBtn(EnumMenu.TREASUREBOX);
                    _hideBtn(EnumMenu.STARSHOP2018);
                    _hideBtn(EnumMenu.ITEMGACHA);
                    _hideBtn(EnumMenu.GOOGLE);
                    _hideBtn(EnumMenu.BUG);
                    _hideBtn(EnumMenu.SURVEY);
                    _hideBtn(EnumMenu.LUXURYSHOP);
                    break;
                default:
                    break;
            }
        }

        
    }
}
