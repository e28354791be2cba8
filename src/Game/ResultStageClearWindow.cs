/*
 * Shows the stage-clear result window and plays its count-up effects. init resets every label and
 * exp field, loads the grade exp table once, and passes the server Response in param to
 * _onResponseResultData. That method reads the stage number for the current game type, styles the
 * title and star backgrounds, and copies the game result into _resultInfo. It then sets up the
 * ranking and the character exp bar and calls _setResultInfo, which starts a chain of effects:
 * score, then seconds, then minutes, then coins. The close, retry and next buttons write a
 * "WindowsClose" value into param before hiding the window, and the double-coin button requests a
 * rewarded ad whose reward re-runs the coin count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evrera;
using Api;
using System.Linq;
using DG.Tweening;

namespace Game
{
    public class ResultStageClearWindow : MonoWindow
    {
        /// <summary>
        /// Sprite names chosen in _onResponseResultData: a blue, red or green title for normal,
        /// boss or quest stages, and an empty or boss star background for the three grade slots.
        /// </summary>
        const string Normal_Title_Spr_Name = "im_title_blue";
        const string Boss_Title_Spr_Name = "im_title_red";
        const string Quest_Title_Spr_Name = "im_title_green";
        const string Normal_Star_BG = "ic_star_result_empty";
        const string Boss_Star_BG = "ic_star_result_boss";

        /// <summary>
        /// Selects the branch of _expAnimation. NONE and END reach the default case and start no
        /// animation.
        /// </summary>
        private enum GetExpState
        {
            NONE,
            EXP_UP,
            LEVEL_UP,
            LEVEL_UP_AND_EXP_UP,
            END
        }

        /// <summary>
        /// Allocated once and reused on every init. _onResponseResultData overwrites its fields and
        /// gives it a fresh STRankInfo each time.
        /// </summary>
        ResultInfo          _resultInfo = new ResultInfo();

        int                 _stageNum;
        string              _sToDayMission;
        GameObject _spine;
        UILabel _labelClearTimeSec;
        UILabel _labelClearTimeMin;
        UILabel _labelScore;
        UILabel _labelCoin;
        UILabel _labelBonusScore;
        UILabel _labelBonusCoin;
        UILabel _labelBonusExp;

        LabelAnimation      _aniTimeSec;
        LabelAnimation      _aniTimeMin;
        LabelAnimation      _aniScore;
        LabelAnimation      _aniCoin;

        ButtonForNGUI       _btnClose;
        ButtonForNGUI       _btnRetry;
        ButtonForNGUI       _btnNextStage;
        ButtonForNGUI       _btnDoubleCoin;

        AdsRequest          _adsRequest;
        WindowParam[]       _levelupParam;
        UIMiniRanking       _rank;

        /// <summary>
        /// Copied from the response's firstClear. It decides whether the next-stage button stays
        /// visible and is passed to isOpenOpinionWindow by every close path.
        /// </summary>
        bool _firstClear = false;

        Transform           _scoreParent;
        GetExpState         _expState;
        UISprite            _spExp;
        UILabel             _txtExp;
        UILabel             _txtPlusExp;
        UILabel             _txtNeedExp;
        UILabel             _txtLevel;
        UILabel             _txtMAX;
        LabelAnimation      _aniExp;
        /// <summary>
        /// Exp needed for the next level. It is the divisor of the bar fraction, so 300 of 1200
        /// fills a quarter of the bar.
        /// </summary>
        int                 _nextLevelExp;
        int                 _nPlusExp;
        int                 _nNowExp;
        int                 _nCharacterExp;
        float               _startExpBar;
        float               _endExpBar;
        /// <summary>
        /// Parsed once from "table/gradeExp". If the asset is not found it stays null, so the next
        /// init tries the load again.
        /// </summary>
        CSVParser           _csvExp;

        RatingEffect        _ratingEffect;

        /// <summary>
        /// Character snapshots from before and after the clear, overwritten by _initCharacterView.
        /// They are equal unless the response lists pre-level-up characters.
        /// </summary>
        MCharacter          _beforeChar = new MCharacter();
        MCharacter          _afterChar = new MCharacter();

        // 스테이지 : 분류마다 큰 틀 다른 것 정리
        Transform transBossStage;
        Transform transQuestWorld;
        UISprite sprTitle;
        UILabel labelTitleText;
        UISprite sprStarBG1;
        UISprite sprStarBG2;
        UISprite sprStarBG3;
        Transform transCompensation;
        Transform transTimeResult;
        Transform transTurnResult;
        UILabel labelClearTurn;
        UIGrid _gridStar;

        /// <summary>
        /// One sprite per grade star, found as star0, star1 and star2 under gridStar. _scoreEffect
        /// turns on the first ratingCount of them.
        /// </summary>
        UISprite[] _spStars = new UISprite[3];

        ButtonForNGUI _btnQ;

        /// <summary>
        /// Resolves every child the window drives by its hierarchy path, wires the button handlers
        /// and builds the ad request, once per instance.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();

            _spine = Finder.findChild(transform, "Container_0/Top/CharacterInfo/Container_Char/spine").gameObject;
            _btnClose           = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            _btnRetry           = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Top/Btns/BtnContinue");
            _btnNextStage       = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Top/Btns/BtnNextStage");

            _adsRequest         = new AdsRequest();
            // The ad view response goes straight to DirectShowVideo. The reward response lands in
            // _onLoadUserAdReward, which adds the reward to the coin count.
            _adsRequest.onResponseAdView        = _adsRequest.DirectShowVideo;
            _adsRequest.onResponseAdReward      = _onLoadUserAdReward;
            _btnDoubleCoin = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Top/Btns/BtnDoubleGold");
            _btnDoubleCoin.onMouseClick = _onClickDoubleGoldButton;

            _btnClose.onMouseClick              = _onClickCloseButton;
            _btnRetry.onMouseClick              = _onClickRetryButton;
            _btnNextStage.onMouseClick          = _onClickNextStageButton;

            _labelClearTimeSec  = Finder.findChild<UILabel>(transform, "Container_0/Top/Time/LabelSec");
            _labelClearTimeMin  = Finder.findChild<UILabel>(transform, "Container_0/Top/Time/LabelSec/LabelCol/LabelMin");
            _labelScore         = Finder.findChild<UILabel>(transform, "Container_0/Top/Score/Label");
            _labelCoin = Finder.findChild<UILabel>(transform, "Container_0/Top/Time/label");
            
            
            _labelBonusScore = Finder.findChild<UILabel>(transform, "Container_0/Top/Score/Mask/TxtBonus");
            _labelBonusCoin = Finder.findChild<UILabel>(transform, "Container_0/Top/Compensation/LabelCoin/Mask/TxtBonus");
            _labelBonusExp = Finder.findChild<UILabel>(transform, "Container_0/Top/Compensation/LabelEXP/Mask/TxtBonus");
            
            _aniTimeSec         = Finder.findChild<LabelAnimation>(transform, "Container_0/Top/Time/LabelSec");
            _aniTimeMin         = Finder.findChild<LabelAnimation>(transform, "Container_0/Top/Time/LabelSec/LabelCol/LabelMin");
            _aniScore           = Finder.findChild<LabelAnimation>(transform, "Container_0/Top/Score/Label");
            _aniCoin            = Finder.findChild<LabelAnimation>(transform, "Container_0/Top/Compensation/LabelCoin");

            _scoreParent        = Finder.findChild<Transform>(transform, "Container_0/Top/Score/boosterPos");

            _spExp          = Finder.findChild<UISprite>(transform, "Container_0/Top/CharacterInfo/SpExp");
            _txtExp         = Finder.findChild<UILabel>(transform, "Container_0/Top/CharacterInfo/SpExp/TxtExp");
            _txtPlusExp     = Finder.findChild<UILabel>(transform, "Container_0/Top/CharacterInfo/SpExp/TxtExpPlus");
            _txtNeedExp     = Finder.findChild<UILabel>(transform, "Container_0/Top/CharacterInfo/SpExp/TxtNeedExp");
            _aniExp         = Finder.findChild<LabelAnimation>(transform, "Container_0/Top/CharacterInfo/SpExp/TxtExp");
            _txtLevel       = Finder.findChild<UILabel>(transform, "Container_0/Top/CharacterInfo/SpExp/TxtLv");
            _txtMAX         = Finder.findChild<UILabel>(transform, "Container_0/Top/CharacterInfo/SpExp/TxtMax");
            // The mask panels keep their authored depth as an offset above the window panel. For
            // example, window depth 20 and mask depth 2 give 22.
            int windowDepth = base.transform.GetComponent<UIPanel>().depth;

            UIPanel maskDepth   = Finder.findChild<UIPanel>(transform, "Container_0/Top/Score/Mask");
            maskDepth.depth     = windowDepth + maskDepth.depth;

            maskDepth = Finder.findChild<UIPanel>(transform, "Container_0/Top/Compensation/LabelCoin/Mask");
            maskDepth.depth     = windowDepth + maskDepth.depth;

            maskDepth = Finder.findChild<UIPanel>(transform, "Container_0/Top/Compensation/LabelEXP/Mask");
            maskDepth.depth     = windowDepth + maskDepth.depth;

            for ( int i = 0 ; i < _spStars.Length ; i++ )
            {
                _spStars[i] = Finder.findChild<UISprite>(transform, "Container_0/Top/Time/gridStar/star"+i);
            }

            _gridStar = Finder.findChild<UIGrid>(transform, "Container_0/Top/Time/gridStar");

            _btnQ = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Top/Time/btnQ");
            // Added with +=, so the click opens the stage reward dialogue alongside any handler
            // already on the button.
            _btnQ.onMouseClick += delegate( MouseEvent2D evt ) {

                WindowsManager.instance.dialogue<UIStageRewardWindow>("ui/ui_stagereward");

            };

            // Shows the clear grade in _setResultInfo with _resultInfo.ratingCount.
            _ratingEffect = Finder.findChild<RatingEffect>(transform, "Container_0/Top/clearGrade");

            // 스테이지 분류에 따라 다양하게 쓰이는 것들
            transBossStage = Finder.findChild<Transform>(transform, "Container_0/bossStage");
            transQuestWorld = Finder.findChild<Transform>(transform, "Container_0/questStage");
            sprTitle = Finder.findChild<UISprite>(transform, "Container_0/foundation/frame/spWindowTitle/spBg");
            labelTitleText = Finder.findChild<UILabel>(transform, "Container_0/foundation/frame/spWindowTitle/spBg/Label_Title");
            sprStarBG1 = Finder.findChild<UISprite>(transform, "Container_0/Top/clearGrade/Empty/Sprite_1");
            sprStarBG2 = Finder.findChild<UISprite>(transform, "Container_0/Top/clearGrade/Empty/Sprite_2");
            sprStarBG3 = Finder.findChild<UISprite>(transform, "Container_0/Top/clearGrade/Empty/Sprite_3");
            transCompensation = Finder.findChild<Transform>(transform, "Container_0/Top/Compensation");

            // The time and turn result containers. Only the time one is shown, since
            // _onResponseResultData always hides the turn container.
            transTimeResult = Finder.findChild<Transform>(transform, "Container_0/Top/Time");
            transTurnResult = Finder.findChild<Transform>(transform, "Container_0/Top/Turn");
            labelClearTurn = Finder.findChild<UILabel>(transform, "Container_0/Top/Turn/Label");

            // Starts hidden. _initCharacterView turns it on only when the character is not at
            // level 10 both before and after.
            _txtPlusExp.gameObject.SetActive(false);
        }

        protected override void _onDestroy()
        {
            base._onDestroy();
            StopCoroutine(_sequencePlayAudio());
        }

        /// <summary>
        /// Resets every label and exp counter before reading param, so values from an earlier
        /// result never show. When param or its "response" entry is missing, the window closes at
        /// once with a null "WindowsClose" value.
        /// </summary>
        public override void init()
        {
            base.init();

            _labelInitialized();

            _labelScore.text        = "0";
            _labelCoin.text         = "0";
            _labelClearTimeSec.text = "00";
            _labelClearTimeMin.text = "00";

            _expState = GetExpState.NONE;
            _txtExp.text        = "0";
            _txtNeedExp.text    = "/ 0";
            _txtPlusExp.text    = string.Empty;
            _txtLevel.text      = "0";
            _nNowExp = 0;
            _nPlusExp = 0;
            _nCharacterExp = 0;
            _nextLevelExp = 0;
            _startExpBar = 0f;
            _endExpBar = 0f;
            _firstClear = false;

            // The spine character draws through a MeshRenderer, not the NGUI panel, so its sorting
            // order is set one above the panel to keep it on top.
            _spine.GetComponent<MeshRenderer>().sortingOrder = this.GetComponent<UIPanel>().sortingOrder + 1;

            _loadExpTable();

            if (param == null || param["response"] == null)
            {
                Debug.Log(" param or param[response] is null ");
                if (param != null)
                {
                    // Written only when param exists. The same null value is what the close button
                    // writes when no opinion window opens.
                    param["WindowsClose"] = null;
                }
                hide();
            }
            else
            {
                Response _response = param["response"] as Response;
                // From here the whole result display runs synchronously inside init.
                _onResponseResultData(_response);
            }


        }

        /// <summary>
        /// Looks up the fixed caption labels on each init and fills them from Languages keys. This
        /// includes the "AD" caption on the double-coin button.
        /// </summary>
        private void _labelInitialized()
        {
            UILabel _lScore     = Finder.findChild<UILabel>(transform, "Container_0/Top/Score/StaticLabel");
            UILabel _lTime      = Finder.findChild<UILabel>(transform, "Container_0/Top/Time/StaticLabel");
            UILabel _lReward    = Finder.findChild<UILabel>(transform, "Container_0/Top/Compensation/StaticLabel");
            UILabel _lEXP       = Finder.findChild<UILabel>(transform, "Container_0/Top/Compensation/LabelEXP/Icon");

            UILabel _ck         = Finder.findChild<UILabel>(transform, "Container_0/Top/Btns/BtnNextStage/Label");
            _lTime.text         = Languages.instance.find("STAGE_LABEL_DETAIL_TIME");
            _lScore.text        = Languages.instance.find("INGAME_LABEL_RESULTSCORE");
            _lReward.text       = Languages.instance.find("INGAME_LABEL_RESULTREWARD");
            _lEXP.text          = Languages.instance.find("INGAME_LABEL_RESULTEXP");
            _ck.text            = Languages.instance.find("INGAME_LABEL_RESULTNEXT");
            _btnDoubleCoin.SetText("adtxt", Languages.instance.find("AD"));

        }

        private void _loadExpTable()
        {
            // Skips the load and parse once a table is held.
            if (_csvExp != null) return;
            TextAsset _csvAsset = AssetBundleManager.instance.loadFromFile<TextAsset>(string.Concat("table/gradeExp"));

            if (null != _csvAsset)
            {
                _csvExp = new CSVParser().parse(_csvAsset.text);
            }
            else
            {
                _csvExp = null;
            }
        }

        /// <summary>
        /// Plays one sound effect, waits two seconds of scaled time, then plays the second.
        /// </summary>
        private IEnumerator _sequencePlayAudio()
        {
            SoundManager.instance.play("se_73");
            yield return new WaitForSeconds(2.0f);
            SoundManager.instance.play("se_74");
        }

        /// <summary>
        /// Runs only after _onResponseResultData has filled _resultInfo and the character view. It
        /// ends by setting _initialized after the rating and score effects have been started.
        /// </summary>
        private void _setResultInfo()
        {
            StartCoroutine(_sequencePlayAudio());

            _stageNum           = _resultInfo.stageNum;

            if (_resultInfo.mission != null)
            {
                _sToDayMission = _resultInfo.mission;
            }
            Character.AvatarSystem.instance.equipMyCharacterParts(_spine, null, "win");


            // On a repeat clear the next-stage button is hidden and retry moves to x = 0, keeping
            // its y and z, so it sits alone in the center.
            if (_firstClear == false)
            {
                _btnNextStage.gameObject.SetActive(false);
                _btnRetry.transform.localPosition = new Vector3(0, _btnRetry.transform.localPosition.y, _btnRetry.transform.localPosition.z);
            }
            
            MonoConsole.log(new object[] { "result Stage : " + _resultInfo.stageNum });

            int coin = _resultInfo.coinNum;

            // The reward block shows only for a positive coin amount. _clearCoinEffect and
            // _onLoadUserAdReward check this same active flag before animating coins, so zero
            // coins means no coin animation.
            if ( coin > 0)
            {
                transCompensation.gameObject.SetActive(true);
            }
            else
            {
                transCompensation.gameObject.SetActive(false);
            }

            _ratingEffect.show(_resultInfo.ratingCount, this.gameObject);
            
            
            _scoreEffect();

            _initialized = true;
        }
        
        /// <summary>
        /// Ends continuous play and leaves the socket session. The value "opinionTonull" means
        /// isOpenOpinionWindow returned true for this first-clear flag and stage, and null means it
        /// did not.
        /// </summary>
        private void _onClickCloseButton(MouseEvent2D _event)
        {
            Player.instance.isContinuousPlay = false;
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            if(ScenePuzzle.Instance.isOpenOpinionWindow(_firstClear, _stageNum)){
                param["WindowsClose"]   = "opinionTonull";
            }else{
                param["WindowsClose"]   = null;
            }
            hide();
        }

        /// <summary>
        /// Retry leaves the socket session and the continuous-play flag untouched. It only selects
        /// "opinionToretry" or "retry".
        /// </summary>
        private void _onClickRetryButton(MouseEvent2D _event)
        {
            if (ScenePuzzle.Instance.isOpenOpinionWindow(_firstClear, _stageNum)){
                param["WindowsClose"] = "opinionToretry";
            } else {
                param["WindowsClose"] = "retry";
            }
            hide();
        }

        /// <summary>
        /// Same steps as close, but sets isContinuousPlay to true. That flag is the only difference
        /// between the two paths, since both write the same "WindowsClose" values.
        /// </summary>
        private void _onClickNextStageButton( MouseEvent2D _event )
        {
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            Player.instance.isContinuousPlay = true;
            if (ScenePuzzle.Instance.isOpenOpinionWindow(_firstClear, _stageNum))
            {
                param["WindowsClose"] = "opinionTonull";
            }
            else
            {
                param["WindowsClose"] = null;
            }
            hide();
        }

        /// <summary>
        /// Passes the base coin amount with the request and records the ad_coinx2 retention event
        /// before asking for the ad view.
        /// </summary>
        void _onClickDoubleGoldButton( MouseEvent2D _event )
        {
            _adsRequest.CoinAmount = _resultInfo.coinNum;
            ADBrixManager.Instance.Retention(ADBrixManager.eRetentions.ad_coinx2);
            _adsRequest.RequestAdView(eAdRequestType.DOBULE_COIN);
        }

        /// <summary>
        /// Handles a granted ad reward. The button is hidden so the reward can't be requested
        /// twice, and the coin label counts up from the base amount to base plus reward. For
        /// example, base 100 and reward 50 count from 100 to 150.
        /// </summary>
        void _onLoadUserAdReward( Response res )
        {
            _btnDoubleCoin.gameObject.SetActive(false);

            int coin = res.result.adReward.amount + _resultInfo.coinNum;

            // Clears the minute animator's end callback, as _clearCoinEffect does, before a new
            // coin count starts.
            if ( _aniTimeMin.aniEnd != null )
            {
                _aniTimeMin.aniEnd = null;
            }

            // With no coins in the result the reward block is hidden, so the reward is not
            // animated at all.
            if ( false == transCompensation.gameObject.activeSelf )
            {
                return;
            }

            _labelBonusCoin.text = _bonus("SK010");
            _labelBonusCoin.transform.DOLocalMoveY(0f, 1.5f);
            _aniCoin.aniSetting(_labelCoin, _resultInfo.coinNum, coin);

            // Totals above 60 use aniPlay and totals below 60 use aniOneAdd. A total of exactly 60
            // starts neither coroutine.
            if (coin > 60)
            {
                StartCoroutine(_aniCoin.aniPlay());
            }
            else if (coin < 60)
            {
                StartCoroutine(_aniCoin.aniOneAdd());
            }
        }

        /// <summary>
        /// Does nothing unless msg is "SUCCESS". In that case the window keeps the zeroed labels
        /// from init.
        /// </summary>
        private void _onResponseResultData(Response _response)
        {
            if (_response.msg == "SUCCESS"){
                int stageNum2 = 0;

                // Each game type reads its stage number from a different shared store. Co-op modes
                // also hide retry and next, leaving close as the only exit. Any other game type
                // leaves stageNum2 at 0.
                switch ( ScenePuzzle.Instance.GameType )
                {
                case GameType.Normal:
                case GameType.StageMatch:
                    stageNum2 = SharedIngameData.instance.playmap.stageNum;
                    break;
                case GameType.Boss:
                    stageNum2 = SharedIngameData.instance.bossStageInfo.stageNum;
                    break;
                case GameType.CooperationNormal:
                    stageNum2 = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
                    _btnRetry.gameObject.SetActive(false);
                    _btnNextStage.gameObject.SetActive(false);
                    break;
                case GameType.CooperationBoss:
                    stageNum2 = SharedIngameData.instance.bossStageInfo.stageNum;
                    _btnRetry.gameObject.SetActive(false);
                    _btnNextStage.gameObject.SetActive(false);
                    break;
                }

                // 스테이지 분리에 따른 기능들 분류
                if ( ScenePuzzle.Instance.GameType == GameType.Normal ||
                    ScenePuzzle.Instance.GameType == GameType.StageMatch )
                {
                    transBossStage.gameObject.SetActive(false);
                    // Stage numbers 10001 through 14000 are quest world stages. The title shows
                    // stageNum2 % 1000, so stage 10025 reads as 25 and stage 1234 as 234.
                    if ( 10000 < stageNum2 && stageNum2 < 14001 )
                    {
                        //퀘스트 월드
                        transQuestWorld.gameObject.SetActive(true);

                        //타이틀
                        sprTitle.spriteName = Quest_Title_Spr_Name;
                        labelTitleText.text = Languages.instance.find("QUEST_TITLE") + " " + stageNum2 % 1000;
                        //TEXTCOLOR
                        labelTitleText.effectColor = new Color(12f / 255f, 104f / 255f, 124 / 255f, 255f / 255f);
                    }
                    else
                    {
                        // Normal stages get the blue title. Its outline color is the same teal as
                        // the quest title's.
                        transQuestWorld.gameObject.SetActive(false);

                        sprTitle.spriteName = Normal_Title_Spr_Name;
                        labelTitleText.text = Languages.instance.find("STAGE_TITLE") + " " + stageNum2 % 1000;
                        //TEXTCOLOR
                        labelTitleText.effectColor = new Color(12f / 255f, 104f / 255f, 124 / 255f, 255f / 255f);
                    }
                    //스타바탕

                    sprStarBG1.spriteName = Normal_Star_BG;
                    sprStarBG2.spriteName = Normal_Star_BG;
                    sprStarBG3.spriteName = Normal_Star_BG;


                }
                else if ( ScenePuzzle.Instance.GameType == GameType.Boss )
                {
                    //보스 스테이지

                    transBossStage.gameObject.SetActive(true);
                    transQuestWorld.gameObject.SetActive(false);

                    //타이틀
                    sprTitle.spriteName = Boss_Title_Spr_Name;
                    labelTitleText.text = Languages.instance.find("STAGE_TITLE") + " " + stageNum2 % 1000;
                    //TEXTCOLOR
                    labelTitleText.effectColor = new Color(109f / 255f, 21f / 255f, 12f / 255f, 255f / 255f);
                    //스타바탕
                    sprStarBG1.spriteName = Boss_Star_BG;
                    sprStarBG2.spriteName = Boss_Star_BG;
                    sprStarBG3.spriteName = Boss_Star_BG;

                }

                //==============================================================

                _resultInfo.stRank              = new STRankInfo();
                _resultInfo.stageNum            = stageNum2;
                _resultInfo.ratingCount         = _response.result.gameResult.clearGrade;
                _resultInfo.scoreNum            = _response.result.gameResult.score;
                _resultInfo.characterScoreNum   = _response.result.gameResult.characterScore;
                
                _resultInfo.coinNum             = _response.result.gameResult.clearCoin;
                _resultInfo.gradeCoinNum        = _response.result.gameResult.clearGradeCoin;
                _resultInfo.characterCoinNum    = _response.result.gameResult.characterCoin;
                // Clear time comes from param, not the response. Convert.ToSingle turns a null
                // entry into 0, which shows as 00:00.
                _resultInfo.clearTime           = System.Convert.ToSingle(param["clearTime"]);


                transTurnResult.gameObject.SetActive(false);
                transTimeResult.gameObject.SetActive(true);



                // These three fields drive _initCharacterView and the booster split in
                // _scoreEffect.
                _resultInfo.beforeLevelUpCharacters   = _response.result.gameResult.beforeLevelUpCharacters;
                _resultInfo.boosterScore        = _response.result.gameResult.boosterScore;
                _resultInfo.activeCharacter     = _response.result.gameResult.activeCharacter;
                _firstClear                     = _response.result.gameResult.firstClear;
                // The first-clear flag is also published to the shared quest map data.
                SharedQuestMapData.instance.firstClear = _response.result.gameResult.firstClear;

                // The best ranking is adapted and tagged "BEST" only when the server sends one.
                if ( _response.result.gameResult.bestRanking != null )
                {
                    _resultInfo.stRank.best         = RankingDataUtil.adapterRankingData( _response.result.gameResult.bestRanking );
                    _resultInfo.stRank.best.itemType= "BEST";
                }

                // Friend rankings are adapted one for one into an array of the same length, each
                // tagged "FRIEND" with invited cleared.
                if (_response.result.gameResult.friendRankings != null)
                {
                    int length   = _response.result.gameResult.friendRankings.Length;
                    _resultInfo.stRank.friend   = new RankingData[length];
                    for ( int i = 0; i < length; i++ )
                    {
                        _resultInfo.stRank.friend[i]            = RankingDataUtil.adapterRankingData( _response.result.gameResult.friendRankings[i] );
                        _resultInfo.stRank.friend[i].itemType   = "FRIEND";
                        _resultInfo.stRank.friend[i].gameFriend.invited = false;
                    }
                }

                // Quest world stages in the same 10001 to 14000 range get no mini ranking.
                if ( 10000 < stageNum2 && stageNum2 < 14001 ) {

                    // 퀘스트 월드 일때는 랭킹이 없습니다

                } else {

                    // The ranking prefab is parented under the window at localY -425, one sorting
                    // order above it, at unit scale. It is fed the raw friend rankings from the
                    // response.
                    _rank = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_miniRanking")).AddComponent<UIMiniRanking>();
                    _rank.transform.parent = this.transform;
                    _rank.localY = -425;
                    _rank.GetComponent<UIPanel>().sortingOrder = this.GetComponent<UIPanel>().sortingOrder + 1;
                    _rank.transform.localScale = Vector3.one;
                    _rank.init(_response.result.gameResult.friendRankings);
                }
                // The exp bar and level must be set before _setResultInfo starts the effects.
                _initCharacterView();
                _setResultInfo();

            }
        }

        /// <summary>
        /// Counts the score up from 0 to the score without booster. For example, 5000 total with
        /// 800 booster counts to 4200. The booster part is added by _scoreBonusAnimation.
        /// </summary>
        private void _scoreEffect()
        {
            int score;

            score           = _resultInfo.scoreNum - _resultInfo.boosterScore;
            float rating    = _resultInfo.ratingCount + 1;

            _aniScore.play(_labelScore, 0, score);
            
 
            // Star i shows only when i < ratingCount, so a rating of 2 shows star0 and star1.
            // Repositioning the grid keeps the visible stars laid out together.
            for ( int i = 0 ; i < _spStars.Length ; i++ )
            {
                _spStars[i].gameObject.SetActive(i < _resultInfo.ratingCount);
            }

            _gridStar.Reposition();

            // The time and coin chain always runs. It starts inside _scoreBonusAnimation when
            // there is a booster score and directly otherwise.
            if (_resultInfo.boosterScore != 0)
            {
                _scoreBonusAnimation();
            }
            else
            {
                _clearTimeEffectSec();
            }

        }

        /// <summary>
        /// Plays the booster burst under boosterPos and counts the label on from the base score to
        /// the full score after a 0.5 second delay. It calls _clearTimeEffectSec before starting
        /// its own coroutine.
        /// </summary>
        private void _scoreBonusAnimation()
        {

            // 스코어 애니메이션 효과
            int score, bestscore;
            score       = _resultInfo.scoreNum - _resultInfo.boosterScore;
            bestscore   = _resultInfo.scoreNum;

            float delay = 0.5f;

            // 스코어 폭죽
            GameObject quad  = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>(string.Concat("ui/scoreQuadEffect")));
            if (quad != null)
            {
                quad.transform.parent   = _scoreParent;
                quad.transform.localScale = Vector3.one;
                quad.transform.localPosition = Vector3.zero;
                quad.GetComponent<ParticleSystem>().Play();
                // The particle object is destroyed two seconds after it starts.
                Destroy(quad, 2);
            }
            else
            {
                Debug.LogError("Instantiate is null");
            }

            _aniScore.aniSetting(_labelScore, score, bestscore, delay);

            _clearTimeEffectSec();
            StartCoroutine(_aniScore.aniPlay());
        }

        /// <summary>
        /// Each chain step clears the previous animator's end callback, sets up its own label and
        /// calls the next step before starting its coroutine, so the time and coin counts start
        /// together.
        /// </summary>
        private void _clearTimeEffectSec()
        {
            if ( _aniScore.aniEnd != null )
            {
                _aniScore.aniEnd = null;
            }

            // Seconds are the remainder of the clear time, truncated. For example, 135.7 s gives
            // 15.7, shown as 15.
            int curTime = ( int ) ( _resultInfo.clearTime % 60f );
            _aniTimeSec.aniSetting(_labelClearTimeSec, 0, curTime);
            _clearTimeEffectMin();
            StartCoroutine(_aniTimeSec.aniTime());
        }

        private void _clearTimeEffectMin()
        {
            if ( _aniTimeSec.aniEnd != null ) 
            {
                _aniTimeSec.aniEnd = null;
            }

            // Whole minutes, truncated. For example, 135.7 s gives 2.26, shown as 2.
            int curTime = (int)( _resultInfo.clearTime / 60f );


            _aniTimeMin.aniSetting(_labelClearTimeMin, 0, curTime);
            _clearCoinEffect();

            StartCoroutine(_aniTimeMin.aniTime());
        }

        /// <summary>
        /// Last step of the chain. It counts coins from 0 to the base coin amount and uses the same
        /// above-60, below-60 split as the ad reward.
        /// </summary>
        private void _clearCoinEffect()
        {
            if ( _aniTimeMin.aniEnd != null )
            {
                _aniTimeMin.aniEnd = null;
            }

            // Returns with no coin animation when the reward block was hidden for a non-positive
            // coin amount.
            if (false == transCompensation.gameObject.activeSelf)
            {
                return;
            }

            int coin = _resultInfo.coinNum;
            _labelBonusCoin.text = _bonus("SK010");
            _labelBonusCoin.transform.DOLocalMoveY(0f, 1.5f);
            _aniCoin.aniSetting(_labelCoin, 0, coin);
            if (coin > 60)
            {
                StartCoroutine(_aniCoin.aniPlay());
            }
            else if (coin < 60)
            {
                StartCoroutine(_aniCoin.aniOneAdd());
            }
        }

        /// <summary>
        /// Fills the before and after snapshots and sets the exp bar's starting state. The first
        /// entry of beforeLevelUpCharacters, if any, is the before state. Otherwise both snapshots
        /// come from the active character.
        /// </summary>
        private void _initCharacterView()
        {

            if (_resultInfo.beforeLevelUpCharacters != null && _resultInfo.beforeLevelUpCharacters.Length > 0 )
            {
                _afterChar.code     = _resultInfo.activeCharacter.character.ToString();
                _afterChar.level    = _resultInfo.activeCharacter.level;
                _afterChar.grade    = CharacterInspector.instance.findCharacterMeta(_resultInfo.activeCharacter.character.ToString()).grade;

                STUserCharacter[] _characters = _resultInfo.beforeLevelUpCharacters;

                _beforeChar.code    = _characters[0].character.ToString();
                _beforeChar.level   = _characters[0].level;
                _beforeChar.grade   = CharacterInspector.instance.findCharacterMeta(_characters[0].character.ToString()).grade;
            }
            else
            {
                _beforeChar.code    = _resultInfo.activeCharacter.character.ToString();
                _beforeChar.level   = _resultInfo.activeCharacter.level;
                _beforeChar.grade   = CharacterInspector.instance.findCharacterMeta(_resultInfo.activeCharacter.character.ToString()).grade;

                _afterChar.code     = _resultInfo.activeCharacter.character.ToString();
                _afterChar.level    = _resultInfo.activeCharacter.level;
                _afterChar.grade    = CharacterInspector.instance.findCharacterMeta(_resultInfo.activeCharacter.character.ToString()).grade;
            }

            _txtLevel.text = _afterChar.level.ToString();

            if (_beforeChar != null)
            {
                // Level 10 both before and after is the maximum. The exp numbers are hidden, MAX
                // is shown and the bar is drawn full.
                if (_afterChar.level == 10 && _beforeChar.level == 10 )
                {
                    Debug.Log("======MAX======== " + _nNowExp + "=========" + _beforeChar.grade + " ========= " + _beforeChar.level + " =========" + _nextLevelExp);
                    _nPlusExp = 0;
                    _nCharacterExp = 0;
                    _txtMAX.gameObject.SetActive(true);
                    _txtExp.gameObject.SetActive(false);
                    _txtNeedExp.gameObject.SetActive(false);
                    _txtPlusExp.gameObject.SetActive(false);
                    _spExp.fillAmount = 1f;
                }
                else
                {
                    _txtMAX.gameObject.SetActive(false);
                    _txtExp.gameObject.SetActive(true);
                    _txtNeedExp.gameObject.SetActive(true);
                    _txtPlusExp.gameObject.SetActive(true);

                    // A before level of 10 or more zeroes the pending plus exp. Lower levels keep
                    // it.
                    if ( _beforeChar.level < 10)
                    {
                    }
                    else
                    {
                        _nPlusExp = 0;
                    }

                    _setTxtNeedExp(_nextLevelExp);
                    _txtExp.text = _nNowExp.ToString();
                    // Bar fraction is current exp over exp needed. For example, 300 of 1200 sets
                    // fillAmount to 0.25.
                    _startExpBar = (float)_nNowExp / (float)_nextLevelExp;
                    _spExp.fillAmount = _startExpBar;
                }
            }
        }
        
        /// <summary>
        /// Starts the exp text and bar coroutines for the current _expState. Both level-up states
        /// also schedule LevelEffect half a second later through Invoke, which looks the method up
        /// by its name string.
        /// </summary>
        private void _expAnimation()
        {
            switch (_expState)
            {
                case GetExpState.EXP_UP:
                    StartCoroutine(_aniExp.aniPlay(_txtExp, _nNowExp));
                    StartCoroutine(_aniExp.onlyCharacterLevelAniPlay(_spExp, _startExpBar, _endExpBar));
                    break;
                case GetExpState.LEVEL_UP:
                    // A plain level-up leaves no carried exp, so both counters are zeroed before
                    // the text animates.
                    _nPlusExp = 0;
                    _nNowExp = 0;
                    StartCoroutine(_aniExp.aniPlay(_txtExp, _nNowExp));
                    StartCoroutine(_aniExp.onlyCharacterLevelAniPlay(_spExp, _startExpBar, _endExpBar));
                    Invoke("LevelEffect", 0.5f);
                    break;
                case GetExpState.LEVEL_UP_AND_EXP_UP:
                    // Exp beyond the level threshold carries over. For example, 900 now plus 500
                    // gained with 1200 needed leaves 200.
                    _nPlusExp = _nNowExp + _nPlusExp - _nextLevelExp;
                    _nNowExp = 0;
                    StartCoroutine(_aniExp.aniPlay(_txtExp, _nNowExp));
                    StartCoroutine(_aniExp.onlyCharacterLevelAniPlay(_spExp, _startExpBar, _endExpBar));
                    Invoke("LevelEffect", 0.5f);
                    break;
                default:
                    break;

            }
            
            
        }

        /// <summary>
        /// Spawns the level-up effect under the window at unit scale and destroys it after 1.5
        /// seconds.
        /// </summary>
        private void LevelEffect()
        {
            GameObject level = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>(string.Concat("ui/effectLevelUp")));
            level.transform.parent = this.transform;
            level.transform.localScale = Vector3.one;
            Destroy(level, 1.5f);
        }

        private void _setTxtNeedExp(int exp)
        {
            // Group-separated format, so 12500 shows as "/ 12,500" and 0 as "/ 0".
            string str = "/ " + exp.ToString("#,##0");
            _txtNeedExp.text = str;
        }

        private string _bonus(string sSKCode)
        {
            string str = string.Empty;

            if ( Player.instance.getSingleCharacter(0) != null )
            {
            }

            return str;
        }
    }

    /// <summary>
    /// Result values for one clear, filled from the server response and the param's clear time.
    /// </summary>
    public class ResultInfo
    {
        /// <summary>
        /// stageNum is the stage read for the current game type, ratingCount is the number of stars
        /// shown, and scoreNum is the total score including boosterScore.
        /// </summary>
        public int              stageNum;
        public int              ratingCount;
        public int              scoreNum;
        public int              characterScoreNum;

        /// <summary>
        /// Clear time in seconds, split by _clearTimeEffectSec and _clearTimeEffectMin into seconds
        /// and minutes.
        /// </summary>
        public float            clearTime;
        public int              clearTurn;

        /// <summary>
        /// Only coinNum is shown and animated. A value of zero or less hides the reward block.
        /// </summary>
        public int              coinNum;            //  급여 재화
        public int              gradeCoinNum;       //  스타에 따른 보상
        public int              characterCoinNum;   //  캐릭터에 따른 보상

        public int              boosterScore;
        public string           mission;

        //  서버에서 받아야 하는 정보
        public STRankInfo       stRank;
        /// <summary>
        /// Only the first entry is read, as the pre-level-up snapshot. A null or empty array means
        /// no level-up.
        /// </summary>
        public STUserCharacter[]         beforeLevelUpCharacters;
        public STUserCharacter           activeCharacter;
    }
}
