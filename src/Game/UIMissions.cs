/*
 * Runs the missions window, which has three tabs: daily quests, achievements and a rank tab.
 * Picking the daily or achievement tab resets the endless scroll view and requests that list from
 * the server. Every entry except the last becomes a sorted grid row, and the last entry drives the
 * matching total progress panel above the list. When a row claims its reward, it reports back
 * through callFromGridItem; the window then flags that model as complete, sorts again, resyncs the
 * list and refreshes the panel. The rank tab opens the platform achievement screen for logged-in
 * players and closes the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Evrera.Net;
using Api;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Game
{
    public class UIMissions : MonoWindow {
        /// <summary>
        /// Sent as the type code in place of a single quest or achievement type when a total
        /// progress panel claims its all-clear reward through dailyquest/reward or achieve/reward.
        /// </summary>
        private static readonly int ALL_CLEAR_TYPE = 100;

        /// <summary>
        /// Each value doubles as the index of a tab child named tab_0 to tab_2, and _onClickTab
        /// casts a tab's index back to this enum. Num sizes the tab array.
        /// </summary>
        private enum TabState             
        {
            None = -1,
            Daily = 0,
            Achievment,
            Rank,
            Num,
        }

        /// <summary>
        /// Tab button that swaps between an active and an inactive sprite and shows or hides a
        /// child marker named iconN, which _checkNewComplete uses for unclaimed rewards.
        /// </summary>
        private class Tab : ButtonForNGUI
        {
            private GameObject _iconN;
            private UISprite _sprite;
            protected override void _onAwake()
            {
                base._onAwake();
                _iconN = Finder.findChild(transform, "iconN").gameObject;
                _sprite = GetComponent<UISprite>();
            }
            public void activate(bool isActive)
            {
                _sprite.spriteName = isActive ? "tab_01" : "tab_02";
            }
            public void isNew(bool bNew)
            {
                _iconN.SetActive(bNew);
            }
        }        

        /// <summary>
        /// Header panel shared by the daily and achievement tabs. Awake finds the receive button,
        /// title, progress bar and count label, and each subclass fills them from the server's
        /// total entry. A click on the receive button is passed to onReqReward unless the panel is
        /// already complete.
        /// </summary>
        private abstract class TotalProgressBase : MonoBehaviour
        {
            public delegate void __onReqReward();
            /// <summary>
            /// Set by the window to the matching all-clear request method, so a click on the panel
            /// starts a reward request.
            /// </summary>
            public __onReqReward onReqReward;

            protected ButtonForNGUI _btnReceive;
            protected UILabel _txtTitle;
            protected UILabel _txtCount;
            protected UISlider _progressbar;
            /// <summary>
            /// Once true, _onClickBtn ignores every click, so a claimed total cannot be requested
            /// again.
            /// </summary>
            protected bool _isComplete;

            protected virtual void Awake()
            {
                _btnReceive = Finder.findChild<ButtonForNGUI>(transform, "btnReceive");
                _btnReceive.onMouseClick = _onClickBtn;
                _txtTitle = Finder.findChild<UILabel>(transform, "txtTitle");
                _progressbar = Finder.findChild<UISlider>(transform, "progressbar");
                _txtCount = Finder.findChild<UILabel>(_progressbar.transform, "txtCount");
                // Makes sure the bar starts out visible; the daily subclass hides it again once
                // the target is reached or claimed.
                _progressbar.gameObject.SetActive(true);
            }
            public virtual void complete()
            {
                _isComplete = true;
            }
            protected void _onClickBtn(MouseEvent2D evt)
            {
                if (_isComplete)
                {
                    return;
                }
                if (onReqReward != null)
                {
                    onReqReward();
                }
            }
        }

        /// <summary>
        /// Daily total panel. Its receive button stays hidden until the total target is reached,
        /// then becomes a clickable claim button, and after the claim it shows a disabled COMPLETE
        /// label.
        /// </summary>
        private class DailyTotalProgress : TotalProgressBase
        {
            private UISprite _spReward;
            private UILabel _txtRewardCount;

            protected override void Awake()
            {
                base.Awake();
                // Hidden until updateProgress finds the total reached or claimed.
                _btnReceive.gameObject.SetActive(false);
                _spReward = Finder.findChild<UISprite>(transform, "spReward");
                _txtRewardCount = Finder.findChild<UILabel>(_spReward.transform, "txtRewardCount");
                _txtRewardCount.text = "-";                
            }
            /// <summary>
            /// Fills the panel from the last daily entry. For example, progress 3 of max 5 gives a
            /// bar at 0.6 with the button still hidden. At 5 of 5 the bar hides and the claim
            /// button appears. At -1 the panel is treated as already claimed.
            /// </summary>
            public void updateProgress(STDailyQuest st)
            {
                _txtTitle.text = Languages.instance.find("DAILY_TITLE");
                int currentProgress = st.progress;
                int maxProgress = st.maxProgress;
                // A negative progress is the server's claimed marker, so the bar is drawn full
                // (for example -1 of 5 shows 5 / 5) rather than negative.
                currentProgress = currentProgress < 0 ? maxProgress : currentProgress;
                _progressbar.value = (float)currentProgress / maxProgress;
                _txtCount.text = _getPrettyTxtCount(currentProgress, maxProgress);

                MCsvItem item = ProductInspector.instance.findItemRow(st.rewardGoodsType);
                _spReward.spriteName = item.imgcode;
                _txtRewardCount.text = "x " + st.rewardAmount;

                // Only exactly -1 counts as claimed here, while the bar above treats any negative
                // value as full. Claimed leads to the disabled COMPLETE state, and a reached but
                // unclaimed total leads to the clickable claim button.
                _isComplete = st.progress.Equals(-1);
                if (_isComplete)
                {
                    _progressbar.gameObject.SetActive(false);
                    complete();
                }
                else if (currentProgress == maxProgress)
                {
                    _progressbar.gameObject.SetActive(false);
                    _setBtnReceive(Languages.instance.find("RECEIVE_REWARD"));
                }
            }
            public override void complete()
            {
                base.complete();

                _setBtnReceive("COMPLETE");
            }
            /// <summary>
            /// Shows the button with the given text. The collider is enabled only while the panel
            /// is not complete, so the COMPLETE label cannot be tapped but the claim label can.
            /// </summary>
            private void _setBtnReceive(string receive)
            {
                _btnReceive.gameObject.SetActive(true);
                Finder.findChild<UILabel>(_btnReceive.transform, "txt").text = receive;
                _btnReceive.GetComponent<BoxCollider>().enabled = !_isComplete;
            }
        }

        /// <summary>
        /// Achievement total panel. It draws one goal mark per reward threshold in a grid and one
        /// guide line per threshold along the bar. The receive button is enabled only while some
        /// threshold has been reached but not yet rewarded.
        /// </summary>
        private class AchieveTotalProgress : TotalProgressBase
        {
            /// <summary>
            /// One reward threshold in the grid. updateUI derives two flags from the current
            /// progress and the last rewarded progress, and the parent panel reads both to drive
            /// the guide lines and the receive button.
            /// </summary>
            private class ItemGoalMark : MonoBehaviour
            {
                private UISprite _spGift;
                private GameObject _spRewardCheck;
                private UILabel _txtGoal;
                private UILabel _txtAmount;
                private GameObject _spBlack;
                private UISprite _spBG;
                private bool _isReward;
                private bool _isCondition;
                private int _goal;

                public int goal
                {
                    set
                    {
                        _goal = value;
                        _txtGoal.text = _goal.ToString();
                    }
                }
                public bool isReward
                {
                    get
                    {
                        return _isReward;
                    }
                }
                public bool isCondition
                {
                    get
                    {
                        return _isCondition;
                    }
                }
                public string itemCode
                {
                    set
                    {
                        MCsvItem item = ProductInspector.instance.findItemRow(value);
                        _spGift.spriteName = item.imgcode;
                    }
                }
                public int amount
                {
                    set
                    {
                        _txtAmount.text = "x" + value;
                    }
                }
                void Awake()
                {
                    _spGift = Finder.findChild<UISprite>(transform, "spGift");
                    _spRewardCheck = Finder.findChild(transform, "spCheck").gameObject;
                    _txtGoal = Finder.findChild<UILabel>(transform, "txtGoal");
                    _txtAmount = Finder.findChild<UILabel>(transform, "txtIconCount");
                    _spBlack = Finder.findChild(transform, "spBlack").gameObject;
                    _spBG = Finder.findChild<UISprite>(transform, "bg");
                    _spRewardCheck.SetActive(false);
                }
                /// <summary>
                /// Example with goals 10, 20 and 30, current progress 25 and last rewarded 10. Goal
                /// 10 is rewarded and gets the check and dark overlay. Goal 20 is reached but not
                /// rewarded, so it gets the green background. Goal 30 is neither.
                /// </summary>
                public void updateUI(int currentProgress, int lastRewardedAchieveProgress)
                {
                    _isReward = _goal <= lastRewardedAchieveProgress;
                    _spRewardCheck.SetActive(_isReward);
                    _spBlack.SetActive(_isReward);
                    _isCondition = _goal <= currentProgress;
                    // Reached goals get a light green background and all others stay white,
                    // whether or not they have been rewarded.
                    _spBG.color = _isCondition ? new Color(191f / 255f, 1f, 193f / 255f) : Color.white;
                }
            }

            private UILabel _txtReceive;
            private STAchieve _achieve;
            /// <summary>
            /// Keyed by the goal threshold as a decimal string, which int.Parse turns back into a
            /// number. Only the first goods entry of each value is shown on a mark.
            /// </summary>
            private Dictionary<string, STGoodsList[]> _achieveRewards;
            /// <summary>
            /// Highest progress value whose reward has already been claimed. Every goal at or below
            /// it counts as rewarded.
            /// </summary>
            private int _lastRewardedAchieveProgress;
            private Transform _pfGoalMark;
            private Transform _pfGuideLine;
            private bool _hasGoalMark;
            private bool _hasGuideLine;
            /// <summary>
            /// This list and the next are filled in the same enumeration order of the same rewards
            /// dictionary, so index i in each refers to the same goal. _updateGuideLine depends on
            /// that.
            /// </summary>
            private List<ItemGoalMark> _itemGoalMarks = new List<ItemGoalMark>();
            private List<UISprite> _itemGuideLineChecks = new List<UISprite>();

            public int lastRewardedAchieveProgress
            {
                get
                {
                    return _lastRewardedAchieveProgress;
                }
                set
                {
                    _lastRewardedAchieveProgress = value;
                }
            }
            protected override void Awake()
            {
                base.Awake();
                // The button starts disabled with the disabled sprite until _updateBtnReceive
                // finds a claimable goal.
                _btnReceive.spriteNameDisable = "btn_dis_achi_02";
                _btnReceive.enable = false;
                _txtReceive = Finder.findChild<UILabel>(_btnReceive.transform, "txt");
                _txtReceive.text = "-";
                _pfGoalMark = Finder.findChild(transform, "goalMarkOrigin");
                _pfGoalMark.gameObject.SetActive(false);
                _pfGuideLine = Finder.findChild(transform, "guideLineOrigin");
                _pfGuideLine.gameObject.SetActive(false);
            }
            /// <summary>
            /// Reuses the rewards dictionary and last rewarded value stored by the three-argument
            /// overload, so that overload must have run at least once before this one is called.
            /// </summary>
            public void updateProgress(STAchieve ac)
            {
                updateProgress(ac, _achieveRewards, _lastRewardedAchieveProgress);
            }
            public void updateProgress(STAchieve ac, Dictionary<string, STGoodsList[]> achieveRewards, int lastRewardedAchieveProgress)
            {
                _achieve = ac;
                _achieveRewards = achieveRewards;
                _lastRewardedAchieveProgress = lastRewardedAchieveProgress;
                // The state above is stored first, so if no CSV row matches the achievement key,
                // the stored values change but the visible panel does not.
                AchieveInspector.MCsvAchieve row = AchieveInspector.instance.findAchieveCsv(_getStrIndex(ac));
                if (row == null)
                {
                    return;
                }
                _txtTitle.text = row.title;
                int currentProgress = ac.progress;
                int maxProgress = ac.maxProgress;
                currentProgress = currentProgress < 0 ? maxProgress : currentProgress;

                _progressbar.value = (float)currentProgress / maxProgress;
                // NGUI color markup tints the current value and leaves the maximum in the default
                // color.
                _txtCount.text = string.Format("[88CCFFFF]{0}[-]/{1}", currentProgress, maxProgress);

                // Both generate steps run only on the first call. The update order matters:
                // _updateGuideLine reads the isCondition values that _updateGoalMark has just set,
                // and _updateBtnReceive reads both flags.
                _generateGoalMark();
                _generateGuideLine();
                _updateGoalMark();
                _updateGuideLine();
                _updateBtnReceive();
                // When every mark has been rewarded, the button stays disabled even though
                // _updateBtnReceive has already run.
                if (_isAllReward())
                {
                    _btnReceive.enable = false;
                }
                _txtReceive.text = Languages.instance.find("POST_GET");
            }
            /// <summary>
            /// Builds the goal marks once per panel instance, guarded by _hasGoalMark. Later calls
            /// with a different rewards dictionary do not rebuild them.
            /// </summary>
            private void _generateGoalMark()
            {
                if (_hasGoalMark)
                {
                    return;
                }
                _hasGoalMark = true;
                UIGrid grid = Finder.findChild<UIGrid>(transform, "Grid");
                foreach (KeyValuePair<string, STGoodsList[]> kv in _achieveRewards)
                {
                    // Every key must parse as an integer, or int.Parse throws and the loop stops
                    // partway through.
                    int goal = int.Parse(kv.Key);
                    float ratio = (float)goal / _achieve.maxProgress;
                    GameObject itemGoalMark = (GameObject)Instantiate(_pfGoalMark.gameObject);
                    itemGoalMark.transform.parent = grid.transform;
                    itemGoalMark.transform.localScale = Vector3.one;
                    itemGoalMark.transform.localPosition = Vector3.zero;
                    // The clone is activated before AddComponent so that ItemGoalMark.Awake runs
                    // right away and finds the child labels and sprites that the goal, itemCode
                    // and amount setters write to.
                    itemGoalMark.SetActive(true);
                    ItemGoalMark m = itemGoalMark.AddComponent<ItemGoalMark>();
                    m.goal = goal;
                    m.itemCode = kv.Value[0].goodsType;
                    m.amount = kv.Value[0].amount;
                    _itemGoalMarks.Add(m);
                }
                // Lets the NGUI grid lay out all the new marks at once, since each was placed at
                // the origin.
                grid.Reposition();
            }
            /// <summary>
            /// Builds one guide line per threshold, once per panel instance, placing each along the
            /// bar in proportion to its goal.
            /// </summary>
            private void _generateGuideLine()
            {
                if (_hasGuideLine)
                {
                    return;
                }
                _hasGuideLine = true;
                Vector3 startPos = Finder.findChild(transform, "startPos").localPosition;
                Vector3 endPos = Finder.findChild(transform, "endPos").localPosition;
                foreach (KeyValuePair<string, STGoodsList[]> kv in _achieveRewards)
                {
                    int goal = int.Parse(kv.Key);
                    float ratio = (float)goal / _achieve.maxProgress;
                    GameObject itemGoalLine = (GameObject)Instantiate(_pfGuideLine.gameObject);
                    itemGoalLine.transform.parent = transform;
                    itemGoalLine.transform.localScale = Vector3.one;
                    // x is interpolated between the startPos and endPos markers by goal /
                    // maxProgress. For example, with start -200, end 200, goal 30 and max 120, the
                    // ratio is 0.25 and x is -100. y is fixed at 32.
                    itemGoalLine.transform.localPosition = new Vector3(Mathf.Lerp(startPos.x, endPos.x, ratio), 32f, 0f);
                    itemGoalLine.SetActive(true);
                    UISprite line = itemGoalLine.transform.Find("check").GetComponent<UISprite>();
                    _itemGuideLineChecks.Add(line);
                }
            }
            private void _updateGoalMark()
            {
                for (int i = 0; i < _itemGoalMarks.Count; ++i)
                {
                    _itemGoalMarks[i].updateUI(_getCurrentProgress(), _lastRewardedAchieveProgress);
                }
            }
            /// <summary>
            /// The check on each guide line is shown only when the goal mark at the same index has
            /// been reached.
            /// </summary>
            private void _updateGuideLine()
            {
                for (int i = 0; i < _itemGuideLineChecks.Count; ++i)
                {
                    _itemGuideLineChecks[i].enabled = _itemGoalMarks[i].isCondition;
                }
            }
            /// <summary>
            /// Enables the button if at least one mark is reached and not yet rewarded. Rewarded
            /// marks are skipped even when reached. The label outline turns green when the button
            /// is enabled and grey-blue otherwise.
            /// </summary>
            private void _updateBtnReceive()
            {
                bool enable = false;
                for (int i = 0; i < _itemGoalMarks.Count; ++i)
                {
                    if (_itemGoalMarks[i].isReward)
                    {
                        continue;
                    }
                    if (_itemGoalMarks[i].isCondition)
                    {
                        enable = true;
                    }
                }
                _btnReceive.enable = enable;
                _txtReceive.effectColor = enable ? new Color(33f / 255f, 145f / 255f, 45f / 255f) : new Color(104f / 255f, 154f / 255f, 158f / 255f);
            }
            /// <summary>
            /// Returns true when no mark is unrewarded, which includes the case where there are no
            /// marks at all.
            /// </summary>
            private bool _isAllReward()
            {
                for (int i = 0; i < _itemGoalMarks.Count; ++i)
                {
                    if (!_itemGoalMarks[i].isReward)
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Same negative-as-full rule as the bar, applied to the stored achievement.
            /// </summary>
            public int _getCurrentProgress()
            {
                return (_achieve.progress < 0) ? _achieve.maxProgress : _achieve.progress;
            }
        }        

        /// <summary>
        /// Base list row for daily quests and achievements. Each subclass fills its title and
        /// description, then calls _doDisplayAfter. A row is in one of three states: in progress
        /// (below max), claimable (at max and not complete) or complete (negative progress, or
        /// flagged complete by the window).
        /// </summary>
        private abstract class GridItemBaseMission : GridItemBase2
        {
            protected UILabel _txtTitle;
            protected UILabel _txtDesc;
            protected UILabel _txtProgressCount;
            protected UILabel _txtAmount;
            protected UISprite _spBG;
            protected UISprite _spCheck;
            protected UISlider _progress;
            protected ButtonForNGUI _btnReceive;
            protected UISprite _spRewardIcon;
            protected UILabel _txtComplete;
            protected Color _originBgColor;
            private bool _isComplete;
            protected bool _isInProgress;
            private Vector3 _initSpRewardPos;
            private Vector3 _initTxtAmountPos;
            /// <summary>
            /// Pixels that the reward icon and amount label move down while a row is still in
            /// progress.
            /// </summary>
            private static readonly int DIFF_POS_Y = 8;

            /// <summary>
            /// Setting this to true also clears _isInProgress, so the click handlers block any
            /// further claim on the row.
            /// </summary>
            protected bool isComplete 
            {
                get
                {
                    return _isComplete;
                }
                set
                {
                    _isComplete = value;
                    if (_isComplete)
                    {
                        _isInProgress = false;
                    }
                }
            }
            protected abstract override void _onSetModel();
            protected abstract void _onClickGetReward(MouseEvent2D evt);
            protected override void _onAwake()
            {
                base._onAwake();
                _txtTitle = Finder.findChild<UILabel>(transform, "spTitleFrame/txtTitle");
                _txtDesc = Finder.findChild<UILabel>(transform, "spTitleFrame/txtDesc");
                _spBG = Finder.findChild<UISprite>(transform, "spBG");
                _progress = Finder.findChild<UISlider>(transform, "progressbar");
                _spCheck = Finder.findChild<UISprite>(transform, "icon/spCheck");
                _spCheck.gameObject.SetActive(false);
                _txtProgressCount = Finder.findChild<UILabel>(_progress.transform, "txtCount");
                _btnReceive = Finder.findChild<ButtonForNGUI>(transform, "btnReceive");
                _btnReceive.onMouseClick += _onClickGetReward;
                _btnReceive.effect = BUTTON_EFFECT.NONE;
                _spRewardIcon = Finder.findChild<UISprite>(_btnReceive.transform, "spReward");
                _txtAmount = Finder.findChild<UILabel>(_btnReceive.transform, "txtAmount");                
                _txtComplete = Finder.findChild<UILabel>(_btnReceive.transform, "txtComplete");
                _txtComplete.gameObject.SetActive(false);
                _originBgColor = _spBG.color;

                _initSpRewardPos = _spRewardIcon.transform.localPosition;
                _initTxtAmountPos = _txtAmount.transform.localPosition;
            }
            public override void display()
            {
            }
            /// <summary>
            /// Works out the state from the raw values first, then updates the layout, bar, reward
            /// icon, amount and row background in that order. The fields are assigned directly here
            /// rather than through the isComplete setter.
            /// </summary>
            protected void _doDisplayAfter(int progress, int maxProgress, string itemId, int amount)
            {
                _isComplete = _getIsComplete(progress);
                _isInProgress = _getIsInProgress(_isComplete, progress, maxProgress);
                _done(_isComplete, _isInProgress);
                _setProgressBar(progress, maxProgress);
                _setSpRewardIcon(itemId);
                _setTxtAmount(amount);
                _checkSpBGColor();
            }
            /// <summary>
            /// Example with max 5: progress 3 is in progress, progress 5 is claimable, and -1 or a
            /// complete flag means done.
            /// </summary>
            private bool _getIsInProgress(bool isComplete, int progres, int maxProgress)
            {
                if (isComplete)
                {
                    return false;
                }
                return progres < maxProgress;
            }
            /// <summary>
            /// In-progress rows shift the icon and amount down by DIFF_POS_Y from their original
            /// positions, and other rows restore them. The yellow button sprite appears only for
            /// claimable rows. Completed rows swap the reward icon and amount for the complete text
            /// and the check icon.
            /// </summary>
            private void _done(bool isDone, bool isInProgress)
            {
                if (isInProgress)
                {
                    Vector3 pos = _initSpRewardPos;
                    pos.y -= DIFF_POS_Y;
                    _spRewardIcon.transform.localPosition = pos;
                    Vector3 pos2 = _initTxtAmountPos;
                    pos2.y -= DIFF_POS_Y;
                    _txtAmount.transform.localPosition = pos2;
                }
                else
                {
                    _spRewardIcon.transform.localPosition = _initSpRewardPos;
                    _txtAmount.transform.localPosition = _initTxtAmountPos;
                }
                if (isDone || _isInProgress)
                {
                    _btnReceive.GetComponent<UISprite>().spriteName = "btn_dis_achi";
                }
                else
                {
                    _btnReceive.GetComponent<UISprite>().spriteName = "btn_yellow";
                }
                _spRewardIcon.gameObject.SetActive(!isDone);
                _txtAmount.gameObject.SetActive(!isDone);
                _txtComplete.gameObject.SetActive(isDone);
                _spCheck.gameObject.SetActive(isDone);
            }
            /// <summary>
            /// The complete flag on the model is written by the window after a successful claim, so
            /// a row drawn from a reused model shows as done even if its progress value has not
            /// changed.
            /// </summary>
            private bool _getIsComplete(int progress)
            {
                if (0 > progress || (param["complete"] != null && Convert.ToBoolean(param["complete"])))
                {
                    return true;
                }
                return false;
            }
            private void _checkSpBGColor()
            {
                // Rows with an even modelIndex get a cream tint and odd rows keep the background
                // color captured in _onAwake, which gives alternating row colors.
                if (modelIndex % 2 == 0)
                {
                    _spBG.color = new Color(255f / 255f, 235f / 255f, 204f / 255f);
                }
                else
                {
                    _spBG.color = _originBgColor;
                }
            }
            private void _setSpRewardIcon(string itemId)
            {
                MCsvItem row = ProductInspector.instance.findItemRow(itemId);
                _spRewardIcon.spriteName = row.imgcode;
                // Resets the sprite to its native pixel size first, so the 0.75 scale is applied
                // to the same base size whatever image is set.
                _spRewardIcon.MakePixelPerfect();
                _spRewardIcon.transform.localScale = Vector3.one * 0.75f;
            }
            private void _setTxtAmount(int amount)
            {
                _txtAmount.text = "x" + amount;
            }
            private void _setProgressBar(int progress, int maxProgress)
            {
                // A negative progress is drawn as a full bar; for example -1 of 4 shows 4 / 4 and
                // a value of 1.
                progress = (progress < 0) ? maxProgress : progress;
                _progress.value = (float)progress / maxProgress;
                _txtProgressCount.text = _getPrettyTxtCount(progress, maxProgress);                
            }
        }

        /// <summary>
        /// List row for one daily quest. Its title and description come from language keys built
        /// from the quest type, and claiming sends that type to dailyquest/reward.
        /// </summary>
        private class GridItemDailyQuest : GridItemBaseMission
        {
            private STDailyQuest _daily;

            protected override void _onSetModel()
            {
                _daily = param as STDailyQuest;
            }
            public override void display()
            {
                base.display();
                gameObject.SetActive(true);

                _txtTitle.text = Languages.instance.find("NAME_DM_" + _daily.dailyQuestType);
                // The localized description has its placeholder replaced with the target count.
                _txtDesc.text = Languages.instance.exchange(Languages.instance.find("DESC_DM_" + _daily.dailyQuestType), _daily.maxProgress.ToString());

                _doDisplayAfter(_daily.progress, _daily.maxProgress, _daily.rewardGoodsType, _daily.rewardAmount);
            }
            protected override void _onClickGetReward(MouseEvent2D evt)
            {
                // Only claimable rows send a request; in-progress and completed rows ignore the
                // tap.
                if (isComplete || _isInProgress)
                {
                    return;
                }
                Http http = new Http();
                http["dailyQuestTypeCode"] = _daily.dailyQuestType;
                http.send("dailyquest/reward", "get", _onLoadDailyQuestRewardGet);
            }
            private void _onLoadDailyQuestRewardGet(Response res)
            {
                // A missing dailyQuestAllClear in the result is treated as a failed claim, and the
                // row stays unchanged.
                if (res.result.dailyQuestAllClear == null)
                {
                    return;
                }
                AchieveInspector.MCsvDaily row = AchieveInspector.instance.findDailyCsv(_getStrIndex(_daily));
                List<STGoodsList> goodsList = new List<STGoodsList>();
                STGoodsList g = new STGoodsList();
                g.goodsType = _daily.rewardGoodsType;
                g.amount = _daily.rewardAmount;                
                goodsList.Add(g);

                string desc = Languages.instance.exchange(Languages.instance.find("DESC_DM_" + _daily.dailyQuestType), _daily.maxProgress.ToString());
                string title = Languages.instance.find("NAME_DM_" + _daily.dailyQuestType);
                ProductInspector.instance.showRewardPop(title, desc, 1, goodsList, true);
                // Goes through the setter, which also clears the in-progress flag, so repeat taps
                // are ignored before the window refreshes the list.
                isComplete = true;

                // Message to the window: modelIndex says which model to flag as complete, the
                // all-clear entry refreshes the daily total panel, and tabState chooses which
                // panel gets it.
                BaseModel response = new BaseModel();
                response["modelIndex"] = modelIndex;
                response["dailyQuestAllClear"] = res.result.dailyQuestAllClear;
                response["tabState"] = TabState.Daily;
                if (callFromGridItem != null)
                {
                    callFromGridItem(response);
                }
            }
        }

        /// <summary>
        /// List row for one achievement, the same as the daily row but keyed by achievement type
        /// and claimed through achieve/reward.
        /// </summary>
        private class GridItemAchieve : GridItemBaseMission
        {
            private STAchieve _achieve;

            protected override void _onSetModel()
            {
                _achieve = param as STAchieve;
            }
            public override void display()
            {
                base.display();
                gameObject.SetActive(true);

                _txtTitle.text = Languages.instance.find("NAME_ACV_" + _achieve.achieveType);
                _txtDesc.text = Languages.instance.exchange(Languages.instance.find("DESC_ACV_" + _achieve.achieveType), _achieve.maxProgress.ToString());

                _doDisplayAfter(_achieve.progress, _achieve.maxProgress, _achieve.rewardGoodsType, _achieve.rewardAmount);
            }
            protected override void _onClickGetReward(MouseEvent2D evt)
            {
                if (isComplete || _isInProgress)
                {
                    return;
                }
                Http http = new Http();
                http["achieveTypeCode"] = _achieve.achieveType;
                http.send("achieve/reward", "get", _onLoadAchieveQuestRewardGet);
            }
            /// <summary>
            /// The popup, completion and window callback happen only when the result includes
            /// achieveAllClear; otherwise the tap has no visible effect.
            /// </summary>
            private void _onLoadAchieveQuestRewardGet(Response res)
            {
                if (res.result.achieveAllClear != null)
                {
                    List<STGoodsList> goodsList = new List<STGoodsList>();
                    STGoodsList g = new STGoodsList();
                    g.goodsType = _achieve.rewardGoodsType;
                    g.amount = _achieve.rewardAmount;
                    goodsList.Add(g);

                    string desc = Languages.instance.exchange(Languages.instance.find("DESC_ACV_" + _achieve.achieveType), _achieve.maxProgress.ToString());
                    string title = Languages.instance.find("NAME_ACV_"+_achieve.achieveType);
                    ProductInspector.instance.showRewardPop(title, desc, 1, goodsList, true);
                    isComplete = true;

                    BaseModel response = new BaseModel();
                    response["modelIndex"] = modelIndex;
                    response["achieveAllClear"] = res.result.achieveAllClear;
                    response["tabState"] = TabState.Achievment;
                    if (callFromGridItem != null)
                    {
                        callFromGridItem(response);
                    }
                }
            }
        }

        private ButtonForNGUI _btnClose;
        private Tab[] _btnTabs;
        private long _dailyQuestResetRemainSeconds;
        private List<BaseModel> _models;
        private EndlessScrollView2 _scrollview;
        bool bFirst = true;
        Transform[] _originItems;
        DailyTotalProgress _dailyTotalProgress;
        AchieveTotalProgress _achieveTotalProgress;
        UILabel _txtTitle;
        /// <summary>
        /// _initInstances has to run first because _checkNewComplete indexes the tab array that it
        /// builds. The synthetic click then opens the daily tab and requests its list.
        /// </summary>
        public override void init()
        {
            base.init();
            _initInstances();
            _checkNewComplete();
            // Passing the first tab as the target sends the same path as a real tap, so the tab
            // highlight, panels and request all follow _onClickTab.
            _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[0] });            
            _initialized = true;
        }        
        private void _initInstances()
        {
            _txtTitle = Finder.findChild<UILabel>(transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
            _txtTitle.text = Languages.instance.find("MISSION_TITLE");
            _initBtn();
            _initScrollView();
            _initTotalProgress();
        }       
        /// <summary>
        /// Reads the player's unclaimed reward flags into the tab markers. The rank tab never shows
        /// one.
        /// </summary>
        private void _checkNewComplete()
        {
            _btnTabs[0].isNew(Player.instance.m.hasNewDailyQuestReward);
            _btnTabs[1].isNew(Player.instance.m.hasNewAchievementReward);
            _btnTabs[2].isNew(false);
        }
        private void _initBtn()
        {
            _btnTabs = new Tab[(int)TabState.Num];
            for (int i = 0; i < _btnTabs.Length; ++i)
            {
                _btnTabs[i] = Finder.findChild<Tab>(transform, "tab_" + i);
                // The index is what _onClickTab casts back to TabState, so tab_i must match the
                // enum order.
                _btnTabs[i].index = i;
                _btnTabs[i].onMouseClick = _onClickTab;
                _btnTabs[i].activate(false);
                _btnTabs[i].isNew(false);
            }
            // Row templates kept hidden in the scroll grid. _onClickTab gives the scroll view the
            // first two as cloning origins.
            _originItems = new Transform[3]
            {
                Finder.findChild(transform, "scrollview/grid/itemOriginDailyQuest"),
                Finder.findChild(transform, "scrollview/grid/itemOriginAchieve"),
                Finder.findChild(transform, "scrollview/grid/itemNone")
            };
            for (int i = 0; i < _originItems.Length; ++i)
            {
                _originItems[i].gameObject.SetActive(false);
            }
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            _btnClose.onMouseClick = _onClickCloseBtn;
        }
        private void _initScrollView()
        {
            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
            _scrollview.callFromGridItem = _callFromGridItem;
            // Scroll layout in NGUI units: the list padding and the vertical step between rows.
            _scrollview.padding = 57f;
            _scrollview.cellSpaceY = 130f;
        }
        private void _initTotalProgress()
        {
            // Both panels start hidden, and _onClickTab shows the one that matches the selected
            // tab.
            _dailyTotalProgress = Finder.findChild<DailyTotalProgress>(transform, "dailyTotalProgress");
            _dailyTotalProgress.onReqReward = _reqDailyQuestAllClearRewardGet;
            _dailyTotalProgress.gameObject.SetActive(false);

            _achieveTotalProgress = Finder.findChild<AchieveTotalProgress>(transform, "achieveTotalProgress"); 
            _achieveTotalProgress.onReqReward = _reqAchieveQuestAllClearRewardGet;
            _achieveTotalProgress.gameObject.SetActive(false);
        }      
        /// <summary>
        /// Runs after a row's claim succeeds. It flags the reported model as complete, sorts again
        /// so that row drops among the completed ones, pushes the list to the scroll view and
        /// refreshes the tab markers and the matching total panel.
        /// </summary>
        private void _callFromGridItem(BaseModel m)
        {
            // modelIndex is the row's position in _models as last handed to the scroll view. The
            // sort below can change positions, so this index is only valid before sorting.
            int modelIndex = Convert.ToInt32(m["modelIndex"]);
            for (int i = 0; i < _models.Count; ++i)
            {
                if (i == modelIndex)
                {
                    _models[i]["complete"] = true;
                }
            }
            _sortingReceiveModels();
            _scrollview.setModels(_models);
            _scrollview.sync();
            _checkNewComplete();

            // The tab state was stored as a boxed enum, so it is read back as a nullable. A model
            // without the key leaves both panels alone.
            TabState? state = m["tabState"] as TabState?;
            if (state.HasValue)
            {
                if (state == TabState.Daily && state.HasValue)
                {
                    if (m["dailyQuestAllClear"] != null)
                    {
                        _dailyTotalProgress.updateProgress(m["dailyQuestAllClear"] as STDailyQuest);
                    }
                }
                else if (state == TabState.Achievment && state.HasValue)
                {
                    if (m["achieveAllClear"] != null)
                    {
                        _achieveTotalProgress.updateProgress(m["achieveAllClear"] as STAchieve);
                    }
                }
            }
        }
        /// <summary>
        /// Asks for the daily all-clear reward by sending ALL_CLEAR_TYPE as the quest type code.
        /// </summary>
        private void _reqDailyQuestAllClearRewardGet()
        {
            Http http = new Http();
            http["dailyQuestTypeCode"] = UIMissions.ALL_CLEAR_TYPE;
            http.send("dailyquest/reward", "get", _onLoadDailyQuestAllClearRewardGet);
        }
        public void _reqAchieveQuestAllClearRewardGet()
        {
            Http http = new Http();
            http["achieveTypeCode"] = UIMissions.ALL_CLEAR_TYPE;
            http.send("achieve/reward", "get", _onLoadAchieveQuestAllClearRewardGet);
        }

        /// <summary>
        /// The panel is marked complete before the response is checked, so the button becomes
        /// disabled even when the result holds no reward data.
        /// </summary>
        private void _onLoadDailyQuestAllClearRewardGet(Response res)
        {
            _dailyTotalProgress.complete();
            if (res.result.dailyQuestAllClear != null)
            {
                AchieveInspector.MCsvDaily row = AchieveInspector.instance.findDailyCsv(_getStrIndex(res.result.dailyQuestAllClear));
                List<STGoodsList> goodsList = new List<STGoodsList>();
                STGoodsList g = new STGoodsList();
                g.goodsType = res.result.dailyQuestAllClear.rewardGoodsType;
                g.amount = res.result.dailyQuestAllClear.rewardAmount;
                goodsList.Add(g);

                string title = Languages.instance.find("NAME_ACV_STAMP");
                ProductInspector.instance.showRewardPop(title, string.Empty, 1, goodsList, true);

                _checkNewComplete();
            }
        }

        /// <summary>
        /// Stores the new last rewarded value before calling the one-argument updateProgress, which
        /// reads it when it refreshes the marks and the button.
        /// </summary>
        private void _onLoadAchieveQuestAllClearRewardGet(Response res)
        {
            _achieveTotalProgress.lastRewardedAchieveProgress = res.result.lastRewardedAchieveProgress;
            _achieveTotalProgress.updateProgress(res.result.achieveAllClear);

            STGoodsList[] goodsList = res.result.achieveRewarded;
            AchieveInspector.MCsvAchieve row = AchieveInspector.instance.findAchieveCsv(_getStrIndex(res.result.achieveAllClear));
            // Shows one reward popup per claimed goods entry, so claiming several reached
            // thresholds at once opens several popups.
            for (int i = 0; i < goodsList.Length; ++i)
            {
                List<STGoodsList> goodsList2 = new List<STGoodsList>();
                goodsList2.Add(goodsList[i]);
                string title = Languages.instance.find("NAME_ACV_STAMP");
                ProductInspector.instance.showRewardPop(title, string.Empty, 1, goodsList2, true);
            }

            _checkNewComplete();
        }        

        /// <summary>
        /// Only clicks on a Tab are handled. It highlights that tab, clears the list, then chooses
        /// a row type, template and panel and requests the matching list.
        /// </summary>
        private void _onClickTab(MouseEvent2D evt)
        {
            Tab t = evt.target as Tab;
            if (null == t)
            {
                return;
            }

            for (int i = 0; i < _btnTabs.Length; ++i)
            {
                _btnTabs[i].activate(false);
            }
            _btnTabs[t.index].activate(true);

            _btnTabs[2].transform.Find("icon_google").gameObject.SetActive(true);

            // The scroll view is reset before the row type and template change, so old rows are
            // not reused with the new type.
            _scrollview.reset();
            switch ((TabState)t.index)
            {
                case TabState.Daily:
                    _scrollview.itemType = typeof(GridItemDailyQuest);
                    _scrollview.itemOrigin = _originItems[0];                    
                    _dailyTotalProgress.gameObject.SetActive(true);
                    _achieveTotalProgress.gameObject.SetActive(false);
                    _reqDailyQuest();
                    break;
                case TabState.Achievment:
                    _scrollview.itemType = typeof (GridItemAchieve);
                    _scrollview.itemOrigin = _originItems[1];                    
                    _dailyTotalProgress.gameObject.SetActive(false);
                    _achieveTotalProgress.gameObject.SetActive(true);
                    _reqAchieveQuest();
                    break;
                // The rank tab leaves the list and panels as they are. It opens the platform
                // achievement screen unless the player logged in as a guest, then hides the
                // window.
                case TabState.Rank:
                    _reqShowRankPage();
                    break;
                default:
                    MonoConsole.error("invalid type");
                    break;
            }
        }

        private void _reqDailyQuest()
        {
            Http http = new Http();
            http.send("dailyquest/list", "get", _onLoadDailyQuest);
        }

        private void _reqAchieveQuest()
        {
            Http http = new Http();
            http.send("achieve/list", "get", _onLoadAchieveQuest);
        }
        
        public void AuthenticateFunc(Action<UIStatus> callback)
        {
            if (callback != null)
            {
            }
        }

        private void _reqShowRankPage()
        {
            Debug.Log("_reqShowRankPage : Google / IOS Out PUt !!");
            if (Player.instance.loginType != LoginType.GUEST)
            {
                AndroidPlugins.Inst.ShowAchivement();
            }
            hide();
        }

        /// <summary>
        /// The server's last daily entry is the all-clear total, so it goes to the panel while
        /// _settingModels lists only the entries before it. The array needs at least one element.
        /// </summary>
        private void _onLoadDailyQuest(Response res)
        {
            _settingModels(res.result.dailyQuests);
            _dailyQuestResetRemainSeconds = res.result.dailyQuestResetRemainSeconds;
            _dailyTotalProgress.updateProgress(res.result.dailyQuests[res.result.dailyQuests.Length - 1]);            
        }
        /// <summary>
        /// Same split as the daily list: the last achievement is the total, and it is given the
        /// threshold rewards and the last rewarded progress.
        /// </summary>
        private void _onLoadAchieveQuest(Response res)
        {
            _settingModels(res.result.achieveList);
            STAchieve total = res.result.achieveList[res.result.achieveList.Length - 1];
            Dictionary<string, STGoodsList[]> achieveRewards = res.result.achieveRewards;
            int lastRewardedAchieveProgress = res.result.lastRewardedAchieveProgress;
            _achieveTotalProgress.updateProgress(total, achieveRewards, lastRewardedAchieveProgress);
        }        

        /// <summary>
        /// Order: unfinished rows before completed ones. Among unfinished rows, claimable ones come
        /// first, then rows ordered by type. Completed rows are ordered by type. For example, with
        /// daily types 1 (in progress), 2 (claimable) and 3 (complete), the order becomes 2, 1, 3.
        /// </summary>
        private void _sortingReceiveModels()
        {
            for (int i = 0; i < _models.Count; ++i)
            {
                // isReceive is stored on each model before sorting because the comparator reads it
                // from the model rather than computing it.
                _models[i]["isReceive"] = _computeModelReceive(i);
            }
            _models.Sort((x, y) =>
            {
                bool isComplete1, isComplete2;
                _computeModelComplete(x, y, out isComplete1, out isComplete2);
                if (!isComplete1 && isComplete2)
                {
                    return -1;
                }
                else if (isComplete1 && !isComplete2)
                {
                    return 1;
                }

                int type1, type2;
                _computeModelType(x, y, out type1, out type2);
                if (isComplete1 && isComplete2)
                {
                    return type1.CompareTo(type2);
                }

                // With either flag missing, the pair falls back to type order.
                if (x["isReceive"] == null || y["isReceive"] == null)
                {
                    return type1.CompareTo(type2);
                }

                bool isReceive1 = Convert.ToBoolean(x["isReceive"]);
                bool isReceive2 = Convert.ToBoolean(y["isReceive"]);
                if (!isReceive1 && isReceive2)
                {
                    return 1;
                }
                else if (isReceive1 && !isReceive2)
                {
                    return -1;
                }                
                return type1.CompareTo(type2);
            });
        }
        /// <summary>
        /// A row flagged complete is never claimable. Otherwise it is claimable when its progress
        /// equals its max and is not the -1 claimed marker.
        /// </summary>
        private bool _computeModelReceive(int i)
        {            
            if (_models[i]["complete"] != null && Convert.ToBoolean(_models[i]["complete"]))
            {
                return false;
            }
            if (_models[i] is STDailyQuest)
            {
                STDailyQuest st = _models[i] as STDailyQuest;
                return st.progress != -1 && st.progress == st.maxProgress;
            }
            else if (_models[i] is STAchieve)
            {
                STAchieve st = _models[i] as STAchieve;
                return st.progress != -1 && st.progress == st.maxProgress;
            }
            return false;
        }
        /// <summary>
        /// The complete flag takes precedence over progress, and without it only exactly -1 counts
        /// as complete. A pair of mixed model types leaves both values false.
        /// </summary>
        private void _computeModelComplete(BaseModel x, BaseModel y, out bool isComplete1, out bool isComplete2)
        {
            isComplete1 = false;
            isComplete2 = false;
            if (x is STDailyQuest && y is STDailyQuest)
            {
                if (x["complete"] != null)
                {
                    isComplete1 = Convert.ToBoolean(x["complete"]);
                }
                else
                {
                    isComplete1 = (x as STDailyQuest).progress.Equals(-1);
                }
                if (y["complete"] != null)
                {
                    isComplete2 = Convert.ToBoolean(y["complete"]);
                }
                else
                {
                    isComplete2 = (y as STDailyQuest).progress.Equals(-1);
                }
            }
            else if (x is STAchieve && y is STAchieve)
            {
                if (x["complete"] != null)
                {
                    isComplete1 = Convert.ToBoolean(x["complete"]);
                }
                else
                {
                    isComplete1 = (x as STAchieve).progress.Equals(-1);
                }
                if (y["complete"] != null)
                {
                    isComplete2 = Convert.ToBoolean(y["complete"]);
                }
                else
                {
                    isComplete2 = (y as STAchieve).progress.Equals(-1);
                }
            }
        }
        /// <summary>
        /// Both types stay 0 for a mixed pair, so such pairs compare as equal in the type step.
        /// </summary>
        private void _computeModelType(BaseModel x, BaseModel y, out int type1, out int type2)
        {
            type1 = 0;
            type2 = 0;
            if (x is STDailyQuest && y is STDailyQuest)
            {
                STDailyQuest st1 = x as STDailyQuest;
                STDailyQuest st2 = y as STDailyQuest;
                type1 = st1.dailyQuestType;
                type2 = st2.dailyQuestType;
            }
            else if (x is STAchieve && y is STAchieve)
            {
                STAchieve st1 = x as STAchieve;
                STAchieve st2 = y as STAchieve;
                type1 = st1.achieveType;
                type2 = st2.achieveType;
            }
        }
        /// <summary>
        /// Replaces the list with a new one, so the scroll view gets a fresh list.
        /// </summary>
        private void _settingModels(BaseModel[] models)
        {
            if (null != _models)
            {
                _models.Clear();
            }
            _models = null;
            _models = new List<BaseModel>();
            // Stops one short so the trailing total entry never becomes a row. An empty array
            // leaves the list empty.
            for (int i = 0; i < models.Length - 1; ++i)
            {
                _models.Add(models[i]);
            }
            _sortingReceiveModels();
            _scrollview.setModels(_models);
            _scrollview.display();
        }     

        private void _onClickCloseBtn(MouseEvent2D evt)
        {            
            hide();
        }

        /// <summary>
        /// NGUI markup that colors the maximum, for example 3 / [fff54e]5[-].
        /// </summary>
        private static string _getPrettyTxtCount(int current, int max)
        {
            return string.Format("{0} / [fff54e]{1}[-]", current, max);
        }
        /// <summary>
        /// Builds the key used for CSV lookups, for example daily type 3 becomes DQ_3 and
        /// achievement type 3 becomes ACV_3.
        /// </summary>
        private static string _getStrIndex(STDailyQuest st)
        {
            return "DQ_" + st.dailyQuestType;
        }
        private static string _getStrIndex(STAchieve ac)
        {
            return "ACV_" + ac.achieveType;
        }       
    }
}
