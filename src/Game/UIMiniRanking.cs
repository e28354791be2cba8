/*
 * Shows a horizontal mini ranking with up to four slots, and offers a Facebook login button while
 * the player has no Facebook id. init(arr) first toggles the button and grid based on that id. It
 * then fills four slots from arr, moves the player's own entry into the last slot, and passes the
 * models to the inherited scroll view. Each GridItem treats its param as an STRanking and shows a
 * "nobody" placeholder when it is not one. The login button leads through login, saving the user
 * id on the player, fetching the friend list and posting it to social/facebook/put. On success the
 * button is hidden and a reward or already-linked message is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Evrera;
using Evrera.Net;
using Facebook.Unity;
using Api;
using Character;

namespace Game
{
    public class UIMiniRanking : EndlessScrollView2
    {

        /// <summary>
        /// Number of slots shown; the last slot (index 3) is where the player's own entry is
        /// placed.
        /// </summary>
        static int MAX_MINIRANKING_DISPLAY = 4;

        class GridItem : GridItemBase2
        {
            UITexture _texture;
            GameObject _spine;

            UISprite _spRank;
            UILabel _txtName;
            UILabel _txtRank;
            UILabel _txtScore;

            STRanking _stRanking;

            UISprite _spBG;

            Transform _nobody;

            UISprite _profile;

            /// <summary>
            /// Index 0 of these arrays is the style for the player's own entry in the last slot,
            /// and index 1 is the style for every other entry.
            /// </summary>
            string[] _BgName = new string[] { "box_round_01", "box_round_02" };
            Color[] _NameColor = new Color[] { new Color(81 / 255.0f, 37 / 255.0f, 34 / 255.0f), new Color(1f, 1f, 1f) };
            Color[] _ScoreColor = new Color[] { new Color(81 / 255.0f, 37 / 255.0f, 34 / 255.0f), new Color(248 / 255.0f, 190 / 255.0f, 67 / 255.0f) };

            protected override void _onAwake()
            {
                base._onAwake();

				_profile = Finder.findChild<UISprite>(transform, "profile");
				_texture = Finder.findChild<UITexture>(transform, "profile/texture");
				_spRank = Finder.findChild<UISprite>(transform, "spRank");
				_txtName = Finder.findChild<UILabel>(transform, "txtName");
				_txtRank = Finder.findChild<UILabel>(transform, "txtRank");
				_txtScore = Finder.findChild<UILabel>(transform, "txtScore");
				_spBG = Finder.findChild<UISprite>(transform, "bg");
				_nobody = Finder.findChild(transform, "nobody");
                if (null != _nobody)
                {
                    _nobody.gameObject.SetActive(false);
                }

                // The avatar spine is optional; its renderer is placed two sorting steps above the
                // parent panel so it draws over the panel.
                if (null != Finder.findChild(transform, "spine"))
                {
					_spine = Finder.findChild(transform, "spine").gameObject;
					_spine.GetComponent<MeshRenderer>().sortingOrder = mother.GetComponent<UIPanel>().sortingOrder + 2;
                }
            }

            protected override void _onSetModel()
            {
                // The filler BaseModels made in init are not STRanking, so this gives null and
                // display shows the placeholder.
                _stRanking = param as STRanking;
            }

            public void onSetModel()
            {
                _onSetModel();
            }

            /// <summary>
            /// Removes spaces from the picture URL, waits for the download, and then puts the
            /// result on the profile texture.
            /// </summary>
            public IEnumerator loadTexture(string strUrl, Texture2D tex)
            {
                strUrl = strUrl.Replace(" ", string.Empty);

                WWW www = new WWW(strUrl);
                yield return www;

                if (www.isDone)
                {
                    _texture.mainTexture = www.texture;
                }
            }

            public override void display()
            {
                // An empty slot clears every text and hides the avatar, profile and rank sprite,
                // but keeps the row itself visible.
                if (_stRanking == null)
                {
                    if (null != _nobody)
                    {
                        _nobody.gameObject.SetActive(true);
                    }
                    if (_txtRank != null) _txtRank.text = string.Empty;
                    if (_txtName != null) _txtName.text = string.Empty;
                    if (_txtScore != null) _txtScore.text = string.Empty;
                    if (_spine != null) _spine.SetActive(false);
                    if (_texture != null) _texture.gameObject.SetActive(false);
                    if (_profile != null) _profile.gameObject.SetActive(false);
                    if (_spRank != null) _spRank.gameObject.SetActive(false);
                    return;
                }

                gameObject.SetActive(true);
                if (null != _nobody) _nobody.gameObject.SetActive(false);
                if (_texture != null) _texture.gameObject.SetActive(true);
                if (_profile != null) _profile.gameObject.SetActive(true);
                if (_spRank != null) _spRank.gameObject.SetActive(true);

                    // The Facebook picture is loaded only when the friend has a Facebook id and
                    // FBManager returns a non-empty URL.
                    if (!string.IsNullOrEmpty(_stRanking.gameFriend.facebookId))
                    {
                        string strUrl = BaseSingleton<FBManager>.Instance.GetPictureURL(_stRanking.gameFriend.facebookId);
                        if (!string.IsNullOrEmpty(strUrl))
                        {
						if (_texture != null) StartCoroutine(loadTexture(strUrl, (Texture2D)_texture.mainTexture));
                        }
                    }


                    // The rank sprite is named by rank, and the number label is shown only above
                    // rank 3. For example, rank 2 shows only the sprite, while rank 7 also shows
                    // "7".
                    if (_spRank != null) _spRank.spriteName = "ic_rank_" + _stRanking.rank;
					if (_txtName != null) _txtName.text = GlobalUtils.shortDisplayName(_stRanking.gameFriend.displayName, 5);
					if (_txtScore != null) _txtScore.text = GlobalUtils.numberWithCommas(_stRanking.score);

                    if (_txtRank != null)
                    {
						_txtRank.gameObject.SetActive(true);
                        if(3 < _stRanking.rank){
                            _txtRank.text = _stRanking.rank.ToString();
                        }else {
                            _txtRank.text = string.Empty;
                        }
                    }

                    // These colors for the player's own entry are set again by the style block at
                    // the end of display.
                    if (_stRanking.gameFriend.mid == Player.instance.m.mid)
                    {
                        if (_spBG != null) _spBG.spriteName = "box_round_01";
						if (_txtName != null) _txtName.color = new Color(57 / 255.0f, 32 / 255.0f, 0 / 255.0f);
						if (_txtScore != null) _txtScore.color = new Color(57 / 255.0f, 32 / 255.0f, 0 / 255.0f);
                    }

                    if (_spine != null)
                    {
                        _spine.SetActive(false);

                        // The avatar body is switched first; then the player gets their own
                        // equipped parts, and other entries get no equipment.
                        if (_stRanking.gameFriend.userCharacter != null) AvatarSystem.instance.change(_spine, _stRanking.gameFriend.userCharacter.character.ToString(), false);
                        if (_stRanking.gameFriend.mid == Player.instance.m.mid && _stRanking.gameFriend.userCharacter != null)
                        {
                            AvatarSystem.instance.equipMyCharacterParts(_spine, _stRanking.gameFriend.userCharacter.character.ToString(), "idle", true, 1);
                        }
                        else if (_stRanking.gameFriend != null && _stRanking.gameFriend.userCharacter != null)
                        {
                            AvatarSystem.instance.equip(_spine, null);
                        }

                        // The avatar is moved to the "Window" sorting layer and plays its looping
                        // idle animation before it is shown.
                        _spine.GetComponent<MeshRenderer>().sortingLayerName = "Window";
                        AvatarSystem.instance.play(_spine, "idle", true, 1);

                        _spine.SetActive(true);
                    }
                    if (_profile != null) _profile.spriteName = "profile_frame_grade_" + _stRanking.clearGrade;

                    // Style 0 applies only when the entry is the player's and sits in the last
                    // slot. For example, the player ranked ninth and moved into slot 3 gets style
                    // 0. Any other entry gets style 1.
                    int nStyle = (_stRanking.mid == Player.instance.m.mid && modelIndex == MAX_MINIRANKING_DISPLAY - 1) ? 0 : 1;
                    if (_txtName != null) _txtName.color = _NameColor[nStyle];
                    if (_spBG != null) _spBG.spriteName = _BgName[nStyle];
                    if (_txtScore != null) _txtScore.color = _ScoreColor[nStyle];
            }
        }

        ButtonForNGUI _btnFB;
		GameObject _grid;
        /// <summary>
        /// Filled by a successful Facebook login and sent with the friend list in _onGetFBFriends.
        /// </summary>
        string _strFBID = string.Empty;

        protected override void _onAwake()
        {
            base._onAwake();

            // Facebook is initialised when this view wakes, before the login button can be
            // pressed.
            BaseSingleton<FBManager>.Instance.Init(() => {
                MonoConsole.log("FBInit");
            });
            
			_btnFB = Finder.findChild<ButtonForNGUI>(transform, "fbbtn");
            _btnFB.onMouseClick += (MouseEvent2D evt) => {
                _onFBLogin();
            };

			_grid = Finder.findChild(transform, "grid").gameObject;

			itemOrigin = Finder.findChild(transform, "grid/itemOrigin");
			itemOrigin.gameObject.SetActive(false);
			// Layout for the horizontal strip: edge padding and 170 units between slots.
			padding = 45.0f;
			cellSpaceX = 170.0f;
			scrollType = EndlessScrollView2.EnumScrollType.HORIZONTAL;

            // The "empty" label gets the no-ranking message here, and resetUI later blanks or
            // restores it.
            empty = Finder.findChild(transform, "empty").gameObject;
            if(empty != null)
            {
                UILabel uiLabel = empty.GetComponent<UILabel>();
                if(uiLabel != null)
                {
                    uiLabel.text = Languages.instance.find("MINIRANK_NOBODY");
                }
            }
            empty.SetActive(false);

            itemType = typeof(GridItem);
        }

        void _onFBLogin()
        {
            BaseSingleton<FBManager>.Instance.LoginFB(_onLoginResult);
        }

        void _onLoginResult(ILoginResult res)
        {
            // A login error is only logged, and the flow stops before any id is stored.
            if (string.IsNullOrEmpty(res.Error) == false)
            {
                MonoConsole.log("facebook login err : " + res.Error);
                return;
            }
            _strFBID = res.AccessToken.UserId;

            // Storing the id on the player makes resetUI treat the account as linked on its next
            // run.
            Player.instance.m.facebookId = _strFBID;

            BaseSingleton<FBManager>.Instance.GetMyFriendList(_onGetFBFriends);
        }

        void _onGetFBFriends(BaseModel m)
        {
            Http h = new Http();
            // Sends the user id, the picture URL and the friend ids from the friend-list result.
            h["facebookId"] = _strFBID;
            h["facebookPicUrl"] = m["picUrl"];
            h["facebookFriendIds"] = m["friend"];

            h.send("social/facebook/put", "post", _onCompleteConnectFB);
        }

		void _onCompleteConnectFB(Response res)
		{
			// Only a 200 "SUCCESS" response changes the UI; any other response leaves the button
			// visible.
			if (res.code == 200 && res.msg == "SUCCESS")
			{
				if(_btnFB != null)
                    _btnFB.gameObject.SetActive(false);

                // A reward list shows the reward popup; without one, the player is told the
                // account was already linked.
                if (res.result.facebookLinkRewards != null)
                {
                    //res.result.facebookLinkRewards 추가
                    WindowParam w = new WindowParam();
                    w["msg"] = Languages.instance.find("FB_LOGIN_REWARD");
                    
                    w["item"] = res.result.facebookLinkRewards;
                    
                    WindowsManager.instance.dialogue<UIFBRewadPop>("ui/ui_fbRewadPopup", w);
                }
                else {
                    WindowsManager.instance.ShowMsgDialog(Languages.instance.find("FACEBOOK_ALREADY"));
                }
			}
		}

        void resetUI()
        {
            // With no Facebook id, the login button is shown, the grid is hidden and the empty
            // message is blanked; with an id, all three are reversed.
            if (string.IsNullOrEmpty(Player.instance.m.facebookId))
            {
                if (_btnFB != null)
                    _btnFB.gameObject.SetActive(true);

                if (_grid != null)
                    _grid.gameObject.SetActive(false);

                if (empty != null)
                {
                    UILabel uiLabel = empty.GetComponent<UILabel>();
                    if (uiLabel != null)
                    {
                        uiLabel.text = string.Empty;   
                    }
                }

            }
            else {
                if (_btnFB != null)
                    _btnFB.gameObject.SetActive(false);

                if (_grid != null)
					_grid.gameObject.SetActive(true);

                if (empty != null)
                {
                    UILabel uiLabel = empty.GetComponent<UILabel>();
                    if (uiLabel != null)
                    {
                        uiLabel.text = Languages.instance.find("MINIRANK_NOBODY");
                    }
                }
            }
        }

        public void init(BaseModel[] arr)
        {            
            resetUI();
            
            // A null array goes straight to setModels, and display is skipped.
            if(arr == null){
                setModels(arr);
                return;
            }

            List<BaseModel> _listmodel = new List<BaseModel>();
            BaseModel _myranking = null;

            // Four filler models start as placeholders, so slots with no ranking show "nobody".
            for(int i=0;i<MAX_MINIRANKING_DISPLAY;i++)
            {
                _listmodel.Add(new BaseModel());
            }
            // All entries are scanned to find the player's own, but only the first four are copied
            // into slots.
            for (int i = 0; i < arr.Length ; i++)
            {
                STRanking _strank = arr[i] as STRanking;    

                if(_strank.mid == Player.instance.m.mid)
                    _myranking = arr[i] as BaseModel;

                if (i < _listmodel.Count)
                {
                    _listmodel[i] = arr[i];
                }
            }

            // The player's entry takes the last slot. For example, with ten entries and the player
            // at index 7, the slots become entries 0, 1 and 2 followed by the player.
            if (_myranking != null)
            {
                _listmodel[_listmodel.Count - 1] = _myranking;
            }

			// An empty array is passed as it is, with no filler slots.
			if (arr.Length <= 0)
			{
				setModels(arr);
			}
			else {
				setModels(_listmodel.ToArray());
			}

            // The strip always starts from the first slot.
            display(0);
        }
    }
}
