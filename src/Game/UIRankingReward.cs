/*
 * Shows the result of the last weekly star ranking. init reads the rankings and rewards from the
 * window parameters, writes the player's rank message, lays out one reward icon per reward, and
 * fills a scroll view with UIRank.GridItemRanking rows. The player's rank comes from the first
 * ranking entry flagged mine. Reward icons are clones of a hidden template, and each is told the
 * total count, so a single reward gets its own layout.
 */
namespace Game {
    using Api;
    using Evrera;
    using System;
    using System.Collections.Generic;
    using Evrera.Net;
    using UI;
    using UnityEngine;

    public class UIRankingReward : MonoWindow
    {
        private ButtonForNGUI _btnClose;
        private UILabel _txtMyRanking;
        private STRanking[] _rankings;
        private STGoodsList[] _rewards;
        private ItemReward[] _rewardItems;
        private EndlessScrollView2 _scrollview;
        private UILabel _txtRewardpost;
        private UILabel _txtStaticMyRanking;

        public UIRankingReward() {
        }

        protected override void _onAwake() {
            base._onAwake();

            this._btnClose = Finder.findChild<ButtonForNGUI>(this.transform, "btnClose");
            this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickCloseButton);

            this._txtMyRanking = Finder.findChild<UILabel>(this.transform, "txtMyRanking");
            _txtRewardpost = Finder.findChild<UILabel>(this.transform,
                "txtRewardpost");
            _txtStaticMyRanking = Finder.findChild<UILabel>(this.transform,
                "txtStaticMyRanking");

            this._scrollview = Finder.findChild<EndlessScrollView2>(this.transform,
                "camera/scrollview");
            // Reuses the ranking row from UIRank, so these rows also show the heart button when a
            // friend's flag allows it.
            this._scrollview.itemType = typeof(UIRank.GridItemRanking);
            this._scrollview.padding = 35;
            this._scrollview.cellSpaceY = 140;
            this._scrollview.itemOrigin = Finder.findChild(this._scrollview.transform, "grid/itemOrigin");
            this._scrollview.itemOrigin.gameObject.SetActive(false);
        }

        public override void init() {
            base.init();
            // Both arrays come from the window param under these keys, and the methods below use
            // them directly.
            this._rankings = this.param["lastWeekStarRankings"] as STRanking[];
            this._rewards = this.param["lastWeekRankingRewards"] as STGoodsList[];
            // Ranks below 4 choose a text key by appending the rank, so rank 2 uses
            // COMPETITION_RESULT_RANK2. Higher ranks share the RANK4 key, and the rank number is
            // passed as the format argument in both cases. If no entry is flagged mine,
            // _getMyRanking returns -1, which also takes the first branch.
            if (this._getMyRanking() < 4) {
                this._txtMyRanking.text = string.Format(Languages.instance.find("COMPETITION_RESULT_RANK" + this._getMyRanking()), this._getMyRanking());
            } else {
                this._txtMyRanking.text = string.Format(Languages.instance.find("COMPETITION_RESULT_RANK4"), this._getMyRanking());
            }
            this._txtStaticMyRanking.text = Languages.instance.find("RANKING_REWARD_MINE");
            this._txtRewardpost.text = Languages.instance.find("RANKING_REWARD_TIP");
            this._generateRewardItems();
            this._generateRankingItems();

            SoundManager.instance.play("se_0");
            LayerManager.ChangeLayers(this._scrollview.transform, "ScrollView");
            this._initialized = true;
        }

        /// <summary>
        /// Clones the reward template once per reward and spaces the clones one item width apart,
        /// centred on x = 0. With 3 rewards of width 85: 42.5 - 127.5 + 85 * count gives -85, 0 and
        /// 85. A single reward lands at 0. The template is then hidden.
        /// </summary>
        private void _generateRewardItems() {
            this._rewardItems = new ItemReward[this._rewards.Length];
            GameObject orgItemBG = Finder.findChild(this.transform, "itemBG/itemOrigin").gameObject;
            int itemSize = this._getItemSize(orgItemBG);
            for (int count = 0; count < this._rewardItems.Length; count++) {
                this._rewardItems[count] =
                    UnityEngine.Object.Instantiate<GameObject>(orgItemBG).AddComponent<ItemReward>();
                this._rewardItems[count].transform.parent = orgItemBG.transform.parent;
                this._rewardItems[count].localX = (itemSize * 0.5f) +
                    this._rewardItems.Length * -itemSize * 0.5f + itemSize * count;
                this._rewardItems[count].localY = orgItemBG.transform.localPosition.y;
                this._rewardItems[count].localZ = orgItemBG.transform.localPosition.z;
                this._rewardItems[count].transform.localScale = orgItemBG.transform.localScale;
                this._rewardItems[count].itemCode = this._rewards[count].goodsType;
                this._rewardItems[count].amount = this._rewards[count].amount;
                this._rewardItems[count].setItemsLength(this._rewardItems.Length);
            }
            orgItemBG.SetActive(false);
        }

        /// <summary>
        /// Uses the width of the template's bg sprite as the spacing, or 85 when that sprite is
        /// missing.
        /// </summary>
        private int _getItemSize(GameObject itemOrigin, int defaultSize = 85) {
            var go = Finder.findChild<UISprite>(itemOrigin, "bg");
            if (null == go)
            {
                return defaultSize;
            }
            return go.width;
        }

        /// <summary>
        /// Builds one model per ranking entry and copies the friend's heart flag so the row can
        /// show or hide its send button.
        /// </summary>
        private void _generateRankingItems() {
            this._scrollview.reset();

            List<BaseModel> lstFriends = new List<BaseModel>();
            for (int i = 0; i < _rankings.Length; i++)
            {
                lstFriends.Add(new BaseModel());
                lstFriends[i]["ranking"] = _rankings[i];
                lstFriends[i]["enableHeartSend"] = this._rankings[i].gameFriend.enableHeartSend;
            }
            this._scrollview.setModels(lstFriends);
            this._scrollview.display(0);
        }
        

        /// <summary>
        /// Returns the index of the first entry flagged mine, or -1 if there is none.
        /// </summary>
        private int _getRankingMineIndex() {
            for (int count = 0; count < this._rankings.Length; count++) {
                if (this._rankings[count].mine) {
                    return count;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the rank of the first entry flagged mine, or -1 if there is none.
        /// </summary>
        private int _getMyRanking() {
            for (int count = 0; count < this._rankings.Length; count++) {
                if (this._rankings[count].mine) {
                    return this._rankings[count].rank;
                }
            }
            return -1;
        }

        private void _onClickCloseButton(MouseEvent2D evt) {
            this.hide();
        }

        /// <summary>
        /// One reward slot that shows an item icon and an amount, with two preset layouts chosen by
        /// how many rewards are shown.
        /// </summary>
        private class ItemReward : MonoObject
        {
            private UISprite _spIcon;
            private UILabel _txtValue;
            private static readonly int ITEM_SIZE = 95;
            private static readonly int MANY_ITEM_FONT_SIZE = 24;
            private static readonly int ONE_ITEM_FONT_SIZE = 34;

            private Vector3 spIconManyPos
            {
                get
                {
                    return new Vector3(0, 20, 0);
                }
            }
            private Vector3 txtValManyPos
            {
                get
                {
                    return new Vector3(-5, -10, 0);
                }
            }
            private Vector3 spIconOnePos
            {
                get
                {
                    return new Vector3(-60, 12.9f, 0);
                }
            }
            private Vector3 txtValOnePos
            {
                get
                {
                    return new Vector3(-4, 12, 0);
                }
            }

            /// <summary>
            /// A null code clears the icon. A known code sets the item's image and sizes the icon
            /// to ITEM_SIZE. A code with no matching row leaves the icon unchanged.
            /// </summary>
            public string itemCode {
                set {
                    if (null == value) {
                        this._spIcon.spriteName = null;
                        return;
                    }
                    MCsvItem row = ProductInspector.instance.findItemRow(value);
                    if (null != row) {
                        this._spIcon.spriteName = row.imgcode;
                       this._spIcon.width = ITEM_SIZE;
                       this._spIcon.height = ITEM_SIZE;
                    }
                }
            }

            public int amount {
                set {
                    // Amounts of zero or less show no text. A positive amount shows as "x" plus
                    // the number, so 5 shows "x5".
                    if (value <= 0) {
                        this._txtValue.text = string.Empty;
                        return;
                    }
                    this._txtValue.text = "x" + value;
                }
            }

            protected override void _onAwake() {
                base._onAwake();
                this._spIcon = Finder.findChild<UISprite>(this.transform, "sprite");
                this._txtValue = Finder.findChild<UILabel>(this.transform, "txt");
            }

            /// <summary>
            /// A single reward uses a left-aligned, larger label with the icon moved to the left.
            /// Two or more rewards use a centred, smaller label with the text below the icon.
            /// </summary>
            public void setItemsLength(int num)
            {
                if(num == 1)
                {
                    this._setItemLengthOne();
                }
                else
                {
                    this._setItemLengthMany();
                }
            }

            private void _setItemLengthMany()
            {
                this._txtValue.pivot = UIWidget.Pivot.Center;
                this._txtValue.fontSize = MANY_ITEM_FONT_SIZE;

                this._spIcon.transform.localPosition = spIconManyPos;
                this._txtValue.transform.localPosition = txtValManyPos;
            }
            
            private void _setItemLengthOne()
            {
                this._txtValue.pivot = UIWidget.Pivot.Left;
                this._txtValue.fontSize = ONE_ITEM_FONT_SIZE;

                this._spIcon.transform.localPosition = spIconOnePos;
                this._txtValue.transform.localPosition = txtValOnePos;
            }
        }
    }
}
