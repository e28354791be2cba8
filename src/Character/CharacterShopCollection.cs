/*
 * Builds a window that lists character collections and lets the player claim each collection's
 * reward. On init the window requests collection metadata from the server. The response handler
 * builds one ContainerCharacterCollection per collection key, holding up to four character codes,
 * a reward goods entry and whether the reward was already claimed. It hands that list to the
 * endless scroll view, which creates a GridItemCharCollectionData row per model. Each row fills
 * four GridCompoCharacterCollection slots and enables its reward button only when every listed
 * character is owned and the reward is unclaimed. Clicking the button sends a reward request, and
 * on success the row flags its model as claimed and redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Evrera;
using Evrera.Net;
using Api;
using Game;

namespace Character
{
    public class CharacterShopCollection : MonoWindow
    {
        /// <summary>
        /// Row view for one collection model. display reads _stCollectionData, which only
        /// _onSetModel assigns, so the model must be set before display runs.
        /// </summary>
        internal class GridItemCharCollectionData : GridItemBase2
        {
            /// <summary>
            /// Four slot components whose index matches the index into the model's _characters
            /// array.
            /// </summary>
            private GridCompoCharacterCollection[] _compoCharacterCollection;

            private ContainerCharacterCollection _stCollectionData;

            private ButtonForNGUI _btnGet;
            private UILabel _txtBtn;

            private UISprite _sprComplete;
            private UILabel _txtTitle;

            private UISprite _sprRewardItem;
            private UILabel _txtRewardAmount;

            protected override void _onAwake()
            {
                base._onAwake();

                // Child objects must be named Compo1 to Compo4; slot index i looks up
                // "Compo{i+1}", so slot 0 is Compo1.
                _compoCharacterCollection = new GridCompoCharacterCollection[4];
                for (int i = 0; i < 4; i++)
                {

                    string strObjName = string.Format("Compo{0}", i + 1);
                    _compoCharacterCollection[i] = Finder.findChild<GridCompoCharacterCollection>(transform, strObjName);
                }

                _btnGet = Finder.findChild<ButtonForNGUI>(transform, "btnReward");
                _btnGet.spriteNameDisable = "tab_05";
                _btnGet.onMouseClick = _onMouseClick;
                // The 0.7 scale is applied again in every display branch, so the button keeps this
                // size whichever state it ends in.
                _btnGet.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                _txtBtn = Finder.findChild<UILabel>(transform, "btnReward/Label");

                _txtTitle = Finder.findChild<UILabel>(transform, "Label");
                _sprRewardItem = Finder.findChild<UISprite>(transform, "Item_Item");
                _txtRewardAmount = Finder.findChild<UILabel>(transform, "Item_Item/txtAmount");

                _sprComplete = Finder.findChild<UISprite>(transform, "Item_Item/complete");
            }

            protected override void _onSetModel()
            {
                // param must be a ContainerCharacterCollection. The as-cast yields null for any
                // other type, and display would then throw on its first field access.
                _stCollectionData = param as ContainerCharacterCollection;
            }

            public override void display()
            {
                // nCharCount counts non-zero slots and nHaveChar counts the ones the player owns;
                // equal counts mean the collection is complete. Example: codes {5,7,0,0} with only
                // 5 owned gives count 2 and have 1, so the button stays disabled.
                int nCharCount = 0;
                int nHaveChar = 0;
                for (int i = 0; i < 4; i++)
                {
                    if(_stCollectionData._characters[i] != 0)
                    {
                        nCharCount++;
                        _compoCharacterCollection[i].gameObject.SetActive(true);
                        // The integer code is cast to EnumCharacter and its name is used as the
                        // lookup key, because findOwnCharacter(string) compares against each owned
                        // character's enum ToString.
                        var pUserCharData = CharacterInspector.instance.findOwnCharacter(((EnumCharacter)_stCollectionData._characters[i]).ToString());

                        if (pUserCharData != null)
                            nHaveChar++;

                        // A null pUserCharData (not owned) makes the slot draw the portrait at
                        // half alpha.
                        _compoCharacterCollection[i].SetCompoData(i, pUserCharData, _stCollectionData._characters[i], modelIndex);
                        _compoCharacterCollection[i].SetParentGrid(this);
                    }
                    else
                    {
                        _compoCharacterCollection[i].gameObject.SetActive(false);
                    }
                }

                // The reward icon comes from the item table row for the goods type, so that row
                // must exist for every collection reward.
                MCsvItem pItem = ProductInspector.instance.findItemRow(_stCollectionData._Goods.goodsType);                
                
                _sprRewardItem.spriteName = pItem.imgcode;
                _txtRewardAmount.text = _stCollectionData._Goods.amount.ToString();
                
                // The complete marker is hidden first and shown only in the complete-and-claimed
                // branch below.
                _sprComplete.gameObject.SetActive(false);
                // Three states result. Complete and claimed gives a disabled button, "RW_COMP" and
                // the marker. Complete and unclaimed gives an enabled "RW_GET". Incomplete gives a
                // disabled "RW_GET". A collection with all four codes zero counts as complete,
                // since 0 equals 0.
                if(nCharCount == nHaveChar)
                {
                    if(_stCollectionData.bGetReward)
                    {
                        _btnGet.enable = false;
                        _sprComplete.gameObject.SetActive(true);
                        _btnGet.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                        _txtBtn.text = Languages.instance.find("RW_COMP");
                    }
                    else
                    {
                        _btnGet.enable = true;
                        _btnGet.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                        _txtBtn.text = Languages.instance.find("RW_GET");
                    }
                }
                else
                {
                    _btnGet.enable = false;
                    _txtBtn.text = Languages.instance.find("RW_GET");
                    _btnGet.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                }
                // Title key is derived from the collection key, e.g. "COLLECTION3" becomes
                // "COLLECTION_3" before the localisation lookup.
                string strTitle = _stCollectionData.strType.Replace("COLLECTION","COLLECTION_");
                _txtTitle.text = Languages.instance.find(strTitle);
            }

            private void _onMouseClick(MouseEvent2D evt)
            {
                // No completeness check happens here; the request goes out whenever this click
                // handler fires.
                _requestReward();
            }

            /// <summary>
            /// Shown when the server answers 200 with any msg other than SUCCESS.
            /// </summary>
            private void showNotEnoughChar()
            {
                WindowParam param = new WindowParam();
                param["msg"] = Languages.instance.find("NOT_ENOUGH_STAR");
                param.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(param);
            }

            private void _requestReward()
            {
                // An empty collection key sends nothing.
                if(_stCollectionData.strType == string.Empty)
                {
                    return;
                }

                Http http = new Http();
                // Sends the full key including "COLLECTION", whereas the meta loader compares the
                // rewarded list against keys with "COLLECTION" removed.
                http["characterCollection"] = _stCollectionData.strType.ToString();
                http.send("character/collection/reward", "get", _onResponseRequestReward);
            }

            /// <summary>
            /// Responses with a code other than 200 are ignored, leaving the row unchanged.
            /// </summary>
            private void _onResponseRequestReward(Api.Response res)
            {
                if (res.code == 200)
                {
                    if (res.msg == "SUCCESS")
                    {
                        // Flagged locally so the redraw shows the claimed state without reloading
                        // the metadata.
                        _stCollectionData.bGetReward = true;

                        WindowParam param = new WindowParam();
                        param["title"] = Languages.instance.find("RW_DONE");
                        // Only the first rewarded goods entry is shown in the result window.
                        param["goodsType"] = res.result.characterCollectionRewarded[0].goodsType;
                        param["amount"] = res.result.characterCollectionRewarded[0].amount;
                        param.aniType = WindowAniType.THREAD_DROP;
                        WindowsManager.instance.show<UIItemPurchaseResultWindow>("storyworld/ui_itemPurchaseResult", param);

                        display();
                    }
                    else
                    {
                        showNotEnoughChar();
                    }
                    display();
                }
            }
        }

        /// <summary>
        /// One character slot in a row. It shows the portrait at full alpha if owned, at half alpha
        /// if not owned, and hides it for code 0.
        /// </summary>
        internal class GridCompoCharacterCollection : MonoBehaviour
        {
            private GameObject _spine;
            private UITexture _textureChar;
            /// <summary>
            /// Stays -1 until SetCompoData receives an owned character, then holds that slot's
            /// index.
            /// </summary>
            private int nCompoIndex;
            
            private GridItemCharCollectionData gridParent;

            private void Awake()
            {
                nCompoIndex = -1;
                // The Item_Char child is hidden on wake and never shown in this class.
                _spine = Finder.findChild(transform, "Item_Char").gameObject;


                if (_spine != null)
                {
                    _spine.gameObject.SetActive(false);
                }
	            _textureChar = Finder.findChild<UITexture>(transform, "texture_Char");
            }

            public void SetCompoData(int nIndex, STUserCharacter Char, int Charcode, int nModelId)
            {
				// The portrait is set from the character code before the ownership checks, so
				// owned and unowned slots show the same image.
				_textureChar.mainTexture = CharacterInspector.instance.getTexture(((EnumCharacter)Charcode).ToString());
                                
                if (Char != null)
                {
                    nCompoIndex = nIndex;
                    UITexture texture = _textureChar.GetComponent<UITexture>();
                    texture.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
                else if (Charcode != 0)
                {
                    // Reactivated here in case an earlier call with code 0 hid the texture object.
                    _textureChar.gameObject.SetActive(true);
                    UITexture texture = _textureChar.GetComponent<UITexture>();
                    texture.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                }
                else
				{
					_textureChar.gameObject.SetActive(false);
				}
            }

            public void SetParentGrid(GridItemCharCollectionData parent)
            {
                gridParent = parent;
            }
        }

        /// <summary>
        /// Model for one collection: the server key, four character codes where 0 means an empty
        /// slot, the reward goods, and the claimed flag.
        /// </summary>
        private class ContainerCharacterCollection : BaseModel
        {
            public string strType;
            public int[] _characters = new int[4];
            public STGoodsList _Goods = new STGoodsList();
            public bool bGetReward;
        }

        ButtonForNGUI _btnClose;
        EndlessScrollView2 _scrollview;

        /// <summary>
        /// Receives one model per metadata key in the load callback and is handed to the scroll
        /// view.
        /// </summary>
        List<BaseModel> _listCharacterCollection;
        /// <summary>
        /// Holds the rewarded collection names in the form the server sends them, i.e. the keys
        /// without "COLLECTION".
        /// </summary>
        List<string> _rewardedCollection;
        UIPanel _panelBG;

        UIPanel _panelScroll;
        Vector2 _vecScrollViewPos;
        protected override void _onAwake()
        {
            base._onAwake();

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "BG/btnClose");
            _btnClose.onMouseClick = _onClickCloseBtn;

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
            // Tells the scroll view which row class to attach to each cloned item.
            _scrollview.itemType = (typeof(GridItemCharCollectionData));

            _scrollview.padding = 56.75f;
            _scrollview.cellSpaceY = 227f;

            Transform trsOrigin = Finder.findChild(_scrollview.transform, "grid/itemOrigin");
            _panelScroll = _scrollview.GetComponent<UIPanel>();
            _vecScrollViewPos = _panelScroll.GetViewSize();
            _scrollview.itemOrigin = trsOrigin;
            // The template object is hidden so only its clones appear in the list.
            _scrollview.itemOrigin.gameObject.SetActive(false);

            _listCharacterCollection = new List<BaseModel>();
            _rewardedCollection = new List<string>();
            _panelBG = Finder.findChild<UIPanel>(transform, "BG");
        }
        
        /// <summary>
        /// The metadata request only starts here; the list is filled in
        /// _onLoadCharacterCollectionList when the response arrives.
        /// </summary>
        public override void init()
        {
            base.init();

            _reqCharacterCollectionList();

            // The BG panel sorts 50 above the window's own UIPanel.
            _panelBG.sortingOrder = gameObject.GetComponent<UIPanel>().sortingOrder + 50;
        }

        private void _reqCharacterCollectionList()
        {
            Http http = new Http();
            http.send("character/collection/meta", "get", _onLoadCharacterCollectionList);
        }

        /// <summary>
        /// Unlike the reward handler, this callback does not check res.code before reading
        /// res.result.
        /// </summary>
        private void _onLoadCharacterCollectionList(Api.Response res)
        {
            int nCounting = 0;
            foreach (KeyValuePair<string, int[]> item in res.result.characterCollectionMetas)
            {
                ++nCounting;
                ContainerCharacterCollection _newCharacterCollection = new ContainerCharacterCollection();
                _newCharacterCollection.strType = item.Key;

                //멤버별 캐릭터 넣어준다.
                int[] arrCharacter = item.Value;
                // Pads or truncates to four slots, e.g. [11,12] becomes [11,12,0,0], and any codes
                // past the fourth are dropped.
                for (int i = 0; i < 4; i++)
                {
                    if(i < arrCharacter.Length)
                    {
                        _newCharacterCollection._characters[i] = arrCharacter[i];
                    }
                    else
                    {
                        _newCharacterCollection._characters[i] = 0;
                    }
                }

                // Takes the first goods entry of the matching key. With no match, _Goods keeps the
                // empty STGoodsList created with the model.
                foreach (KeyValuePair<string, STGoodsList[]> charGoods in res.result.characterCollectionRewards)
                {
                    if (_newCharacterCollection.strType == charGoods.Key)
                    {
                        _newCharacterCollection._Goods = charGoods.Value[0];
                        break;
                    }
                }

                bool bCollect = false;
                // Removes "COLLECTION" from the key before comparing, e.g. key "COLLECTION2"
                // matches rewarded entry "2".
                for (int i = 0; i < res.result.rewardedCharacterCollections.Length; i++)
                {
                    string changeStr = item.Key.Replace("COLLECTION", string.Empty);
                    if (changeStr == res.result.rewardedCharacterCollections[i])
                    {
                        bCollect = true;
                        break;
                    }
                }

                _newCharacterCollection.bGetReward = bCollect;

                _listCharacterCollection.Add(_newCharacterCollection);
            }

            _rewardedCollection.Clear();

            for (int i = 0; i < res.result.rewardedCharacterCollections.Length; i++)
            {
                _rewardedCollection.Add(res.result.rewardedCharacterCollections[i]);
            }

            // setModels must come before display so the scroll view builds rows from the new list.
            _scrollview.setModels(_listCharacterCollection);
            _scrollview.display();
            _vecScrollViewPos = _panelScroll.GetViewSize();
            _initialized = true;
        }
       
        protected override void _onUpdate()
        {
            base._onUpdate();
        }
      
        public bool CheckIsRewaded(int nIdex)
        {
            return false;
        }
        
        /// <summary>
        /// Close only hides the window.
        /// </summary>
        private void _onClickCloseBtn(MouseEvent2D evt)
        {
            hide();
        }
    }
}
