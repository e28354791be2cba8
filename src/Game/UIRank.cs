/*
 * Displays a ranking window with four tabs: tab 0 shows the global star ranking, tab 1 the star
 * ranking and tabs 2 and 3 two league rankings. init sends two HTTP requests. The star response
 * rebuilds four model lists and then selects tab 0. The league response only stores arrays, which
 * tabs 2 and 3 turn into models on each click. Each tab fills the shared scroll view with
 * GridItemRanking rows, the fixed my-rank row with the player's entry, UIRankTop with up to three
 * podium entries, and the countdown label with the matching remaining time.
 */
namespace Game {
    using Api;
    using Character;
    using Evrera;
    using Evrera.Net;
    using System;
    using System.Collections.Generic;
    using UI;
    using UnityEngine;

    public class UIRank : MonoWindow
    {
        private long _nextRewardTimestamp = 0;
        /// <summary>
        /// Seconds until the next star reward, copied from the star response and shown by tabs 0
        /// and 1.
        /// </summary>
        private long _nextRewardRemainSec;
        /// <summary>
        /// Seconds until the next league change, copied from the league response and shown by tabs
        /// 2 and 3.
        /// </summary>
        private long _nextRewardBattleReaminSec;
        private UILabel _textRewardTimestamp;
        private UILabel _txtRemainTime;
        private Tab[] _btnTabs;
        private ButtonForNGUI _btnClose;
        private EndlessScrollView2 _scrollview;
        /// <summary>
        /// Stay null until the league response arrives, and setBattleRank returns early while the
        /// array it gets is null.
        /// </summary>
        private STUserMatch[] _arrWeeklyRank;
        private STUserMatch _myWeeklyRank;
        private STUserMatch[] _arrLeagueRank;
        private STUserMatch _myLeagueRank;
        /// <summary>
        /// Taken from the starRanking entry flagged mine, and shown in the my-rank row on tab 1.
        /// </summary>
        private STRanking _myRankInfoStar;
        /// <summary>
        /// Taken directly from globalMyRanking, and shown in the my-rank row on tab 0.
        /// </summary>
        private STRanking _myRankInfo;
        private GridItemRanking _myRank;
        private GameObject _empty;
        private GameObject _myRankEmpty;
        private UIRankTop _rankTop;
        private UILabel _txtTitle;

        /// <summary>
        /// Each star response clears and rebuilds all four lists. The Top lists hold only entries
        /// ranked below 4 and feed UIRankTop, while the full lists feed the scroll view.
        /// </summary>
        private List<BaseModel> _starRanking = new List<BaseModel>();
        private List<BaseModel> _starTopRaking = new List<BaseModel>();
        private List<BaseModel> _globalRanking = new List<BaseModel>();
        private List<BaseModel> _globalTopRanking = new List<BaseModel>();

        public UIRank()
        {
        }

        protected override void _onAwake()
        {
            base._onAwake();


            this._txtTitle = Finder.findChild<UILabel>(this.transform,
                    "Container_0/foundation/frame/spWindowTitle/spBg/Label_Title");
            this._txtTitle.text = Languages.instance.find("RANKING_TITLE");
            this._txtRemainTime = Finder.findChild<UILabel>(this.transform,
                "Container_0/etc/txtRemainTime");
            this._btnClose = Finder.findChild<ButtonForNGUI>(this.transform,
                "Container_0/foundation/btnClose");
            this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickCloseBtn);

            // Tabs are found as tab_0 to tab_3, and each index equals its array slot, so
            // _onClickTab can use the index both to highlight the tab and to choose the switch
            // case.
            this._btnTabs = new Tab[4];
            for (int count = 0; count < this._btnTabs.Length; count++)
            {
                this._btnTabs[count] = Finder.findChild<Tab>(this.transform, "Container_0/tab_" + count);
                this._btnTabs[count].index = count;
                this._btnTabs[count].onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickTab);
            }

            this._scrollview = Finder.findChild<EndlessScrollView2>(this.transform,
                "Container_0/scrollview");
            // When the direct path finds no scroll view, the copy under the camera is used and
            // moved to the ScrollView layer; otherwise the found one goes to the UI layer.
            if(null == this._scrollview) {
                this._scrollview = Finder.findChild<EndlessScrollView2>(this.transform,
                "Container_0/camera/scrollview");
                LayerManager.ChangeLayers(this._scrollview.transform, "ScrollView");
            }
            else {
                LayerManager.ChangeLayers(this._scrollview.transform, "UI");
            }
            
            // The scroll view creates GridItemRanking cells from the template at itemOrigin, 130
            // units apart. The template is hidden so that only the generated cells are visible.
            this._scrollview.itemType = typeof(GridItemRanking);
            this._scrollview.padding = 0;
            this._scrollview.cellSpaceY = 130;
            this._scrollview.itemOrigin = Finder.findChild(this._scrollview.transform, "grid/itemOrigin");
            this._scrollview.itemOrigin.gameObject.SetActive(false);

            // This fixed row outside the scroll view shows the player's own entry, with the button
            // effect turned off.
            this._myRank = Finder.findChild<GridItemRanking>(this.transform, "Container_0/myRank");
            this._myRank.effect = BUTTON_EFFECT.NONE;

            this._rankTop = Finder.findChild<UIRankTop>(this.transform, "Container_0/rankTop");
            this._myRankEmpty = Finder.findChild<GameObject>(this.transform, "Container_0/myRankEmpty");

            // Handed to the scroll view as its empty-state object.
            this._empty = Finder.findChild(this._scrollview.transform, "empty").gameObject;
            this._scrollview.empty = this._empty;
            
        }

        /// <summary>
        /// Both requests are sent one after the other, and _initialized is set before either
        /// response arrives. Tabs 2 and 3 have no data until the league callback has stored its
        /// arrays.
        /// </summary>
        public override void init()
        {
            base.init();
            this._reqRankingList();
            this._reqLeagueRank();

            this._initialized = true;
        }

        /// <summary>
        /// Splits the seconds into days, hours and minutes and drops the leading zero units. For
        /// example, 3725 s is 0 d 1 h 2 m, which gives the hour and minute strings. 90061 s is 1 d
        /// 1 h 1 m, which gives all three. 59 s gives only the minute string with 0. Seconds are
        /// never shown.
        /// </summary>
        private void _displayRemainTime(long remainSec)
        {
            string strRemainTime = string.Empty;
            TimeSpan timeSpan = System.TimeSpan.FromSeconds(remainSec);

            if (0 >= timeSpan.Days && 0 >= timeSpan.Hours) {
                strRemainTime = string.Format(Languages.instance.find("REMAIN_MIN"), timeSpan.Minutes);
            } else if (0 >= timeSpan.Days) {
                strRemainTime = string.Format(Languages.instance.find("REMAIN_HOUR1"), timeSpan.Hours);
                strRemainTime += string.Format(Languages.instance.find("REMAIN_MIN"), timeSpan.Minutes);
            }else {
                strRemainTime = string.Format(Languages.instance.find("REMAIN_DAY1"), timeSpan.Days);
                strRemainTime += string.Format(Languages.instance.find("REMAIN_HOUR1"), timeSpan.Hours);
                strRemainTime += string.Format(Languages.instance.find("REMAIN_MIN"), timeSpan.Minutes);
            }
            this._txtRemainTime.text = Languages.instance.find("WORLD_LABEL_GATE_TIMETEXT") + " : " + strRemainTime;
        }
        

        private void _reqRankingList()
        {
            Http http = new Http();
            http.send("social/starRanking", "get", _onLoadRankingList);
        }

        /// <summary>
        /// Stores the reward countdown, rebuilds the star and global model lists from the response,
        /// refreshes the countdown label, and then simulates a click on tab 0 so that the global
        /// ranking is displayed first.
        /// </summary>
        private void _onLoadRankingList(Response res)
        {
            this._nextRewardTimestamp = res.result.nextRewardTimestamp;
            this._nextRewardRemainSec = res.result.nextRewardRemainSec;


            this._starRanking.Clear();
            this._starTopRaking.Clear();
            this._globalRanking.Clear();
            this._globalTopRanking.Clear();

            _myRankInfo = res.result.globalMyRanking;

            // The mine check comes before the rank filter. An own entry with a negative rank still
            // fills the my-rank row on tab 1 but is left out of the list.
            for (int i = 0; i < res.result.starRanking.Length; i++)
            {
                STRanking starRank = res.result.starRanking[i];

                if(starRank.mine) {
                    _myRankInfoStar = starRank;
                }
                if(starRank.rank < 0) {
                    continue;
                }
                // Ranks below 4 also go to the podium list, and every non-negative entry goes to
                // the full list, so the top entries appear in both.
                if (starRank.rank < 4)
                {
                    _starTopRaking.Add(new BaseModel());
                    this._starTopRaking[_starTopRaking.Count - 1]["ranking"] = starRank;
                }
                this._starRanking.Add(new BaseModel());
                this._starRanking[this._starRanking.Count - 1]["ranking"] = starRank;
                // The row's heart button follows the friend's enableHeartSend flag.
                this._starRanking[this._starRanking.Count - 1]["enableHeartSend"] = starRank.gameFriend.enableHeartSend;
            }

            // The global list is optional. When it is null, both global lists stay empty after the
            // Clear calls above.
            if (null != res.result.globalStarRanking) {
                for (int i = 0; i < res.result.globalStarRanking.Length; i++) {
                    STRanking starRank = res.result.globalStarRanking[i];

                    if (starRank.rank < 0) {
                        continue;
                    }
                    if (starRank.rank < 4) {
                        _globalTopRanking.Add(new BaseModel());
                        this._globalTopRanking[_globalTopRanking.Count - 1]["ranking"] = starRank;
                    }
                    this._globalRanking.Add(new BaseModel());
                    this._globalRanking[this._globalRanking.Count - 1]["ranking"] = starRank;
                    // Global rows always store false here, so setRankText hides the heart button
                    // on them.
                    this._globalRanking[this._globalRanking.Count - 1]["enableHeartSend"] = false;
                }
            }            

            this._displayRemainTime(this._nextRewardRemainSec);
            // A synthetic click event routes through the same handler a real tab press uses, which
            // resets the scroll view and highlights tab 0.
            this._onClickTab(new MouseEvent2D()
            {
                target = this._btnTabs[0],
                type = TouchState.MOUSE_CLICK
            });
        }


        /// <summary>
        /// Resets the scroll view, highlights only the pressed tab, fills the view for that tab's
        /// data set, and then displays it from the first item.
        /// </summary>
        private void _onClickTab(MouseEvent2D evt)
        {
            Tab evtTab = evt.target as Tab;
            // Events whose target is not a Tab are ignored, so the scroll view is left unchanged.
            if (null == evtTab)
            {
                return;
            }
            // The reset comes before the new models are set, so that rows from the previous tab
            // are not reused as they were.
            this._scrollview.reset();
            for (int count = 0; count < _btnTabs.Length; count++)
            {
                this._btnTabs[count].activate(false);
            }
            this._btnTabs[evtTab.index].activate(true);
            switch (evtTab.index)
            {
                case 0:
                {
                    this.setGlobalRanking();
                    break;
                }
                case 1:
                {
                    this.setStarRanking();                    
                    break;
                }
                case 2:
                    {
                        this.setBattleRank(_arrWeeklyRank, this._myWeeklyRank);
                        break;
                    }
                case 3:
                    {
                        this.setBattleRank(_arrLeagueRank, this._myLeagueRank);
                        break;
                    }
            }
            this._scrollview.display(0);
        }

        /// <summary>
        /// Creates the my-rank row's param on first use, points it at the star entry flagged mine,
        /// and gives the scroll view and podium the prebuilt star lists.
        /// </summary>
        private void setStarRanking()
        {
            if(null == this._myRank.param)
            {
                this._myRank.param = new BaseModel();
            }
            this._myRank.param["ranking"] = _myRankInfoStar;
            this._myRank.display();

            this._scrollview.setModels(this._starRanking);
            this._rankTop.SetModels(this._starTopRaking);
            this._displayRemainTime(this._nextRewardRemainSec);
        }

        /// <summary>
        /// Same steps as setStarRanking but with the global lists, and with globalMyRanking in the
        /// my-rank row.
        /// </summary>
        private void setGlobalRanking()
        {
            if (null == this._myRank.param) {
                this._myRank.param = new BaseModel();
            }
            this._myRank.param["ranking"] = _myRankInfo;
            this._myRank.display();

            this._scrollview.setModels(
                this._globalRanking);
            this._rankTop.SetModels(this._globalTopRanking);
            this._displayRemainTime(this._nextRewardRemainSec);
        }

        private void _reqLeagueRank()
        {
            // Turns on the loading indicator, which _onLoadWeeklyBattle turns off when the
            // response comes back.
            PreLoader.instance.miniLoading(true);
            Http http = new Http();
            http.send("match/league/ranking", "get", _onLoadWeeklyBattle);
        }


        /// <summary>
        /// Builds fresh model lists from the stored league array on each tab click, because league
        /// data is stored raw rather than as models. Entries ranked below 4 also go to the podium.
        /// </summary>
        private void setBattleRank(STUserMatch[] arrRank, STUserMatch myRank)
        {

            List<BaseModel> lstModel = new List<BaseModel>();
            List<BaseModel> lstTopModel = new List<BaseModel>();

            // With no league data yet, the method returns after _onClickTab has already reset the
            // scroll view, so the list shows no rows and the my-rank row and podium keep their
            // previous content.
            if (null == arrRank)
            {
                return;
            }
            for(int count = 0; count < arrRank.Length; count++) {
                var data = arrRank[count].matchRanking;
                if(data.ranking < 4) {
                    lstTopModel.Add(new BaseModel());
                    lstTopModel[lstTopModel.Count - 1]["ranking"] = data;
                }
                lstModel.Add(new BaseModel());
                // Indexing by count works because exactly one model is added per loop pass.
                lstModel[count]["ranking"] = data;
            }
            if (null == this._myRank.param)
            {
                this._myRank.param = new BaseModel();
            }
            this._myRank.param["ranking"] = myRank.matchRanking;
            this._myRank.display();

            this._scrollview.setModels(lstModel);
            this._scrollview.display(0);

            this._rankTop.SetModels(lstTopModel);
            // League tabs show the league countdown instead of the star reward countdown.
            this._displayRemainTime(this._nextRewardBattleReaminSec);
            PreLoader.instance.miniLoading(false);
        }

        /// <summary>
        /// Copies the league countdown and both league arrays with their own-rank entries. Nothing
        /// is displayed until tab 2 or 3 is pressed.
        /// </summary>
        private void _onLoadWeeklyBattle(Response res)
        {
            this._nextRewardBattleReaminSec = res.result.nextLeagueRemainSec;
            this._arrWeeklyRank = res.result.normalLeagueRankings;
            this._myWeeklyRank = res.result.normalLeagueMyRanking;
            this._arrLeagueRank = res.result.leagueScoreRankings;
            this._myLeagueRank = res.result.leagueScoreMyRanking;
            PreLoader.instance.miniLoading(false);
        }

        private class Tab : ButtonForNGUI
        {
            protected override void _onAwake()
            {
                base._onAwake();
            }


            /// <summary>
            /// Marks the tab by swapping its sprite: tab_01 when active and tab_02 otherwise.
            /// </summary>
            public void activate(bool isActive)
            {
                if (isActive)
                {
                    this.GetComponent<UISprite>().spriteName = "tab_01";
                }
                else
                {
                    this.GetComponent<UISprite>().spriteName = "tab_02";
                }
            }
        }

        private void _onClickCloseBtn(MouseEvent2D evt)
        {
            this.hide();
        }

        /// <summary>
        /// One row that can show either a star ranking entry or a league match entry. It is used by
        /// the scroll view cells, by the fixed my-rank row and by UIRankingReward.
        /// </summary>
        internal class GridItemRanking : GridItemBase2
        {
            private UILabel _txtName;
            private UILabel _txtRank;
            private UILabel _txtScore;
            private UISprite _spRank;
            private UISprite _spBG;
            private UITexture _spChar;
            private UISprite _spFrame;
            private UITexture _profilePic;
            private Color _originBgColor;
            private ButtonForNGUI _btnSendHeart;
            private UISprite _spMeFrame;
            private UISprite _spStar;

            /// <summary>
            /// setParam fills one of these two fields from param["ranking"], and every branch that
            /// reads them checks _stRanking first.
            /// </summary>
            private STRanking _stRanking;
            private STMatchRanking _stMatchRanking;

            protected UILabel txtName
            {
                get
                {
                    return this._txtName;
                }
            }

            /// <summary>
            /// 이 항목을 보여질 랭킹
            /// </summary>
            public STRanking SetRanking
            {
                get {
                    return this._stRanking;
                }
                set {
                    this._stRanking = value;
                }
            }
            public STMatchRanking SetMatchRanking
            {
                get {
                    return this._stMatchRanking;
                }
                set
                {
                    this._stMatchRanking = value;
                }
            }

            protected override void _onAwake()
            {
                base._onAwake();
                this.initInstances();
            }

            /// <summary>
            /// Caches the child widgets once. It also records the background's starting colour so
            /// that odd rows can restore it.
            /// </summary>
            private void initInstances()
            {
                this._txtName = Finder.findChild<UILabel>(base.transform, "txtName");
                this._txtRank = Finder.findChild<UILabel>(base.transform, "txtRank");
                this._txtScore = Finder.findChild<UILabel>(base.transform, "txtScore");
                this._spRank = Finder.findChild<UISprite>(base.transform, "spRank");
                this._spBG = Finder.findChild<UISprite>(base.transform, "spBG");
                this._originBgColor = this._spBG.color;
                this._profilePic = Finder.findChild<UITexture>(base.transform, "profilePic");
                this._btnSendHeart = Finder.findChild<ButtonForNGUI>(base.transform, "btnSendHeart");
                this._btnSendHeart.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickBtn);
                this._spMeFrame = Finder.findChild<UISprite>(base.transform, "me");
                this._spStar = Finder.findChild<UISprite>(base.transform, "spStar");
                this._spChar = Finder.findChild<UITexture>(base.transform, "spChar");
                this._spFrame = Finder.findChild<UISprite>(base.transform, "profilePic/spFrame");
            }

            private void _onClickBtn(MouseEvent2D evt)
            {
                // Only a click on the heart button sends a request.
                if(this._btnSendHeart == evt.target)
                {
                    this._reqSendHeart();
                }
            }

            /// <summary>
            /// Sends a heart to the friend of the displayed entry, taking the mid from the star
            /// entry when one is set and otherwise from the match entry.
            /// </summary>
            private void _reqSendHeart()
            {
                string recieverMid = string.Empty;
                if(null != this._stRanking) {
                    recieverMid = this._stRanking.gameFriend.mid;
                }else {
                    recieverMid = this._stMatchRanking.gameFriend.mid;
                }
                Http http = new Http();
                http["receiverMid"] = recieverMid;
                http.send("post/send/heart", "get", _onLoadSendHeart);
            }

            /// <summary>
            /// After the send succeeds, shows a notification with the friend's name. It then sets
            /// the heart flag to false in this row's model and in the cached friend entry, and
            /// redisplays the row so that the button is hidden.
            /// </summary>
            private void _onLoadSendHeart(Response res)
            {
                string name = string.Empty;
                if (null != this._stRanking) {
                    name = this._stRanking.gameFriend.displayName;
                }else {
                    name = this._stMatchRanking.gameFriend.displayName;
                }
                WindowParam param = new WindowParam();
                param["msg"] = Languages.instance.find("HEART_SENT", new object[] { name });
                WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", param);
                // setRankText reads this flag, so the redisplay below turns the heart button off.
                this.param["enableHeartSend"] = false;

                string recieverMid = string.Empty;
                if (null != this._stRanking) {
                    recieverMid = this._stRanking.gameFriend.mid;
                } else {
                    recieverMid = this._stMatchRanking.gameFriend.mid;
                }
                STGameFriend temp;
                // The cached friend is looked up by the same mid. If no cached friend exists, only
                // this row's model is updated.
                temp = UserDB.instance.findGameFriend(recieverMid);
                if(null != temp) {
                    temp.enableHeartSend = false;
                }
                

                this.display();
            }

            /// <summary>
            /// Reads param["ranking"] as an STRanking first and, if that cast fails, as an
            /// STMatchRanking. With no param or no ranking value, both fields are cleared, and
            /// setUI then hides the row.
            /// </summary>
            private void setParam()
            {
                if(null == this.param || null == this.param["ranking"])
                {
                    this._stRanking = null;
                    this._stMatchRanking = null;
                }
                else
                {
                    this._stRanking = this.param["ranking"] as STRanking;
                    if(null == this._stRanking)
                    {
                        this._stMatchRanking = this.param["ranking"] as STMatchRanking;
                    }
                }
            }

            /// <summary>
            /// Called when the scroll view assigns a model. display repeats setParam, so the fields
            /// are correct whichever path updates the row.
            /// </summary>
            protected override void _onSetModel()
            {
                this.setParam();
            }

            public override void display()
            {
                this.setParam();
                
                this.setUI();
            }

            /// <summary>
            /// Hides and clears the row when there is no entry. Otherwise it fills the name,
            /// picture, grade frame, rank, score, character and own-row styling from whichever
            /// entry type is set.
            /// </summary>
            private void setUI()
            {
                if (null == this._stRanking && null == this._stMatchRanking)
                {
                    this.gameObject.SetActive(false);
                    this._txtName.text = string.Empty;
                    // A rank of -1 makes setRankText show "-" with no rank icon.
                    this.setRankText(-1, 0, string.Empty, false);

                    this._spStar.spriteName = "ic_stageicon";
                }
                else
                {
                    this.gameObject.SetActive(true);
                    if (null != this._stRanking)
                    {
                        MonoConsole.log("set stRannking Info");
                        this._spStar.spriteName = "ic_stageicon";
                        this._txtName.text = this._stRanking.displayName;
                        
                        string pictureURL;
                        // A Facebook id takes priority over the stored picture URL, which is
                        // unescaped first. An empty result clears the picture instead of loading
                        // one.
                        if (!string.IsNullOrEmpty(this._stRanking.gameFriend.facebookId))
                        {
                            pictureURL = FBManager.Instance.GetPictureURL(this._stRanking.gameFriend.facebookId);
                        }
                        else
                        {
                            pictureURL = WWW.UnEscapeURL(this._stRanking.pictureUrl);
                        }


                        if (string.IsNullOrEmpty(pictureURL))
                        {
                            this._profilePic.mainTexture = null;
                        }
                        else
                        {
                            ProfileLoaderManager.instance.load(this._stRanking.mid, pictureURL, this._profilePic);
                        }

                        // The frame sprite name is built by appending the league grade's ToString
                        // value.
                        this._spFrame.spriteName = "profile_frame_grade_" + _stRanking.leagueGrade.ToString();

                        // The row counts as the player's own only if the entry is flagged mine and
                        // its display name matches the player's profile name. With no profile, ?.
                        // gives null, Equals returns false, and the row is styled as someone
                        // else's.
                        var isMine = this._stRanking.mine;
                        if (isMine) {
                            isMine = this._stRanking.displayName.Equals(Player.instance.profile?.name);
                        }
                        this.setRankText(this._stRanking.rank, this._stRanking.score,
                            this._stRanking.character.ToString(), isMine);
                        
                    }
                    else
                    {
                        MonoConsole.log("stRanking is null");
                        // Match entries use a different star icon from star ranking entries.
                        this._spStar.spriteName = "ic_stageicon2";
                        var gameFriend = this._stMatchRanking.gameFriend;
                        this._txtName.text = gameFriend.displayName;

                        string pictureURL = string.Empty;
                        // Picture source in order of priority: the entry's own Facebook id, then
                        // the friend's Facebook id, then the friend's unescaped picture URL. If
                        // none is set, the picture is cleared.
                        if(!string.IsNullOrEmpty(this._stMatchRanking.facebookId)) {
                            pictureURL = FBManager.Instance.GetPictureURL(this._stMatchRanking.facebookId);
                        }else if(!string.IsNullOrEmpty(gameFriend.facebookId)) {
                            pictureURL = FBManager.Instance.GetPictureURL(gameFriend.facebookId);
                        }else if (!string.IsNullOrEmpty(gameFriend.pictureUrl))
                        {
                            pictureURL = WWW.UnEscapeURL(gameFriend.pictureUrl);
                        }
                        if (string.IsNullOrEmpty(pictureURL))
                        {
                            this._profilePic.mainTexture = null;
                        }
                        else
                        {
                            ProfileLoaderManager.instance.load(gameFriend.mid, pictureURL, this._profilePic);
                        }
                        var temp = this._stMatchRanking.gameFriend.userCharacter.character;

                        this._spFrame.spriteName = "profile_frame_grade_" + _stMatchRanking.gameFriend.leagueGrade.ToString();
                        var isMine = this._stMatchRanking.mine;
                        if(isMine)
                        {
                            isMine = gameFriend.displayName.Equals(Player.instance.profile?.name);
                        }
                        this.setRankText(this._stMatchRanking.ranking, this._stMatchRanking.score, 
                            temp.ToString(), isMine);
                    }
                }


            }

            /// <summary>
            /// Shows the rank by range. Ranks at or below 0 show "-", ranks 1 to 3 show the sprite
            /// ic_rank_1 to ic_rank_3 with no text, and 4 or more show the number, so rank 12 shows
            /// "12". The method then styles score, character and own-row colour, and toggles the
            /// heart button.
            /// </summary>
            private void setRankText(int nRank, int score, string strCharCode, bool isMine)
            {
                if(nRank <= 0) {
                    this._spRank.enabled = false;
                    this._txtRank.text = "-";
                }else if(nRank < 4) {
                    this._txtRank.text = string.Empty;
                    this._spRank.spriteName = "ic_rank_" + nRank.ToString();
                    this._spRank.enabled = true;
                }else {
                    this._txtRank.text = nRank.ToString();
                    this._spRank.spriteName = null;
                    this._spRank.enabled = false;
                }

                // Both entries are null only on the empty branch of setUI. In that case the score,
                // character texture, name and "me" frame are cleared too.
                if (null == this._stRanking && null == this._stMatchRanking)
                {
                    this._spRank.enabled = false;
                    this._txtScore.text = string.Empty;
                    this._spChar.mainTexture = null;
                    this._txtName.text = string.Empty;
                    if (null != this._spMeFrame)
                    {
                        this._spMeFrame.gameObject.SetActive(false);
                    }
                }
                else 
                {
                    this._txtScore.text = score.ToString();
                    this._spChar.mainTexture = CharacterInspector.instance.getTexture(strCharCode);

                    // The player's own row gets a different name colour and shows the "me" frame
                    // when that child exists.
                    if (isMine)
                    {
                        this._txtName.color = GlobalUtils.newColorWith255(34, 172, 209, 255);
                        if (null != this._spMeFrame)
                        {
                            this._spMeFrame.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        this._txtName.color = GlobalUtils.newColorWith255(142, 82, 59, 255);
                        if (null != this._spMeFrame)
                        {
                            this._spMeFrame.gameObject.SetActive(false);
                        }
                    }
                }

                

                // Rows alternate background by modelIndex parity: even rows get the fixed colour
                // and odd rows get back the colour recorded in initInstances.
                if(0 == (this.modelIndex % 2))
                {
                    this._spBG.color = new Color((51.0f / 51.0f), (235.0f / 255.0f), (204.0f / 255.0f));
                }
                else
                {
                    this._spBG.color = this._originBgColor;
                }

                // The button is changed only when the model has an enableHeartSend value. Rows
                // whose model never sets one, such as the my-rank row, keep the button as it was.
                if (null != this.param["enableHeartSend"])
                {
                    this._btnSendHeart.gameObject.SetActive(Convert.ToBoolean(this.param["enableHeartSend"]));
                }
            }


            /// <summary>
            /// Shows a game friend's name and picture, but takes rank, score and character from
            /// _stRanking, so it needs _stRanking to be set. Ownership here is decided by comparing
            /// the friend's mid with the player's mid.
            /// </summary>
            private void setUI(STGameFriend gameFriend)
            {
                this._txtName.text = gameFriend.displayName;
                if (string.IsNullOrEmpty(gameFriend.pictureUrl))
                {
                    this._profilePic.mainTexture = null;
                }
                else
                {
                    ProfileLoaderManager.instance.load(gameFriend.mid, gameFriend.pictureUrl, this._profilePic);
                }

                this.setRankText(this._stRanking.rank, this._stRanking.score, this._stRanking.character.ToString(),
                this._stRanking.mine);
                this._txtScore.text = _stRanking.score.ToString();
                if (null != gameFriend.userCharacter)
                {
                    this._spChar.mainTexture = CharacterInspector.instance.getTexture(gameFriend.userCharacter.character);
                }
                else
                {
                    MonoConsole.error("userCharacter cannot be null");
                }

                if (0 == (this.modelIndex % 2))
                {
                    this._spBG.color = new Color((51.0f / 51.0f), (235.0f / 255.0f), (204.0f / 255.0f));
                }
                else
                {
                    this._spBG.color = this._originBgColor;
                }

                if (null != this.param["enableHeartSend"])
                {
                    this._btnSendHeart.gameObject.SetActive(Convert.ToBoolean(this.param["enableHeartSend"]));
                }

                if (this._stRanking.gameFriend.mid == Player.instance.m.mid)
                {
                    this._txtName.color = GlobalUtils.newColorWith255(34, 172, 209, 255);
                    if (null != this._spMeFrame)
                    {
                        this._spMeFrame.gameObject.SetActive(true);
                    }
                }
                else
                {
                    this._txtName.color = GlobalUtils.newColorWith255(142, 82, 59, 255);
                    if (null != this._spMeFrame)
                    {
                        this._spMeFrame.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shows the first three entries of a ranking list as podium slots, named stage1 to stage3,
    /// each with an animated avatar and a name.
    /// </summary>
    public class UIRankTop : MonoObject
    {
        private RankElement[] _arrRank = new RankElement[3];


        protected override void _onAwake()
        {
            base._onAwake();

            for(int i = 0; i < _arrRank.Length; ++i) {
                this._arrRank[i] = Finder.findChild<RankElement>(this.transform,
                    "stage" + (i + 1).ToString());
            }
        }

        private void init()
        {
            for (int i = 0; i < this._arrRank.Length; ++i)
            {
                this._arrRank[i].init();
            }
        }

        /// <summary>
        /// Clears all three slots first, so that slots beyond the list's length stay empty. Entries
        /// past the third are ignored. A star entry gives its character directly, while a match
        /// entry takes it from the nested character object.
        /// </summary>
        public void SetModels(List<BaseModel> listInfo)
        {
            this.init();
            for(int i = 0; i < listInfo.Count; ++i) {

                var temp = listInfo[i]["ranking"] as STRanking;
                var temp2 = listInfo[i]["ranking"] as STMatchRanking;
                if (i < this._arrRank.Length) {
                    if (null == temp && null == temp2)
                    {
                        this._arrRank[i].init();
                    }
                    else if (null != temp)
                    {
                        this._arrRank[i].SetUI(temp.character, temp.displayName);
                    }
                    else if (null != temp2)
                    {
                        this._arrRank[i].SetUI(temp2.character.character, temp2.gameFriend.displayName);
                    }
                }
            }
            MonoConsole.log("top rank setmodels");
        }

        private class RankElement : MonoObject
        {
            private UILabel _txtName;
            private GameObject _spine;

            protected override void _onAwake()
            {
                base._onAwake();

                this._txtName = Finder.findChild<UILabel>(this.transform, "txtName");
                this._spine = Finder.findChild(this.transform, "spine").gameObject;
            }

            /// <summary>
            /// Removes the avatar from the spine object and blanks the name, leaving the slot
            /// empty.
            /// </summary>
            public void init()
            {
                AvatarSystem.instance.clear(this._spine);
                this._txtName.text = string.Empty;

            }

            /// <summary>
            /// Loads the avatar named by the character code, sets its sorting order to 105, and
            /// loops its win animation.
            /// </summary>
            public void SetUI(EnumCharacter nCharCode, string strName)
            {
                EnumCharacter charCode = nCharCode;
                AvatarSystem.instance.change(this._spine, charCode.ToString(), false);
                AvatarSystem.instance.SetOrderinlayer(_spine, 105);
                AvatarSystem.instance.play(this._spine, "win", true);
                this._txtName.text = strName;
            }
        }
    }
}
