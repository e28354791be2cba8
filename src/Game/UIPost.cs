/*
 * A post window with five tabs, each backed by its own list-item template. _onAwake wires the
 * close button and the tabs and hides the templates. init then sets each tab's new-mark from the
 * window parameters and opens the first tab. Choosing a tab resets and destroys the
 * EndlessScrollView2 component on the shared scroll view, highlights only that tab, and adds the
 * list component for that tab along with its template and the shared empty-state object. The tab
 * index, the template order and the EnumPostNewType order must stay aligned.
 */
using UnityEngine;
using System;
using Evrera;

namespace Game
{
    public class UIPost : MonoWindow
	{
		private ButtonForNGUI _btnClose;

		private Tab[] _btnTabs;
		private UILabel[] _txtTabNames;
		private GameObject _scrollview;
		private Transform[] _originItems;
		private GameObject _empty;

		private ButtonForNGUI _btnrequest;

		///////////////////////////////////////////////////
		#region implementation
        public UIPost()
		{ 
		}

        protected override void _onAwake()
        {
            base._onAwake();
            _initInstances();
        }

		public override void init()
		{
			base.init();

			// Tab i reads the window parameter named after EnumPostNewType value i, so tab 2 reads
			// "newMessage".
			for (int i = 0; i < _btnTabs.Length; ++i) 
			{
                var tab = (EnumPostNewType)i;
				var isNewMark = System.Convert.ToBoolean(base.param[tab.ToString()]);
				if (_btnTabs[i] != null) {
                    _btnTabs[i].isNew(isNewMark);
				}

			}
			// Opening the first tab here builds the initial list and also clears tab 0's new-mark,
			// because _onClickTab hides the mark of the tab it opens.
			_onClickTab(new MouseEvent2D() { target = _btnTabs[0], type = TouchState.MOUSE_CLICK });

			_initialized = true;
		}

		private void _initInstances()
		{
            _originItems = new Transform[] {
                Finder.findChild(transform, "scrollview/grid/itemOriginHeart"),
				Finder.findChild(transform, "scrollview/grid/itemOriginGift"),
				Finder.findChild(transform, "scrollview/grid/itemOriginMessage"),
				Finder.findChild(transform, "scrollview/grid/itemOriginJoin"),
				Finder.findChild(transform, "scrollview/grid/itemOriginHeartRequest")
			};

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
			_btnClose.onMouseClick = _onClickClose;

			// There is one tab per template, looked up as "tab_0" through "tab_4".
			_btnTabs = new Tab[_originItems.Length];
			_txtTabNames = new UILabel[_btnTabs.Length];

			for (int nTab = 0; nTab < _btnTabs.Length; ++nTab) {
				_btnTabs[nTab] = Finder.findChild<Tab> (transform, "tab_" + nTab);
				_btnTabs[nTab].index = nTab;
				_btnTabs[nTab].effect = BUTTON_EFFECT.SCALE;
				_btnTabs[nTab].onMouseClick = _onClickTab;
				_btnTabs[nTab].GetComponent<UISprite> ().spriteName = "tab_02";
				_btnTabs [nTab].isNew (false);
				_btnTabs [nTab].activate (false);
				_txtTabNames[nTab] = Finder.findChild <UILabel> (_btnTabs [nTab].transform, "txt");
			}

			// Only the GameObject is kept. The EndlessScrollView2 found here is reset and
			// destroyed by the first tab click.
			_scrollview = Finder.findChild <EndlessScrollView2> (transform, "scrollview").gameObject;
			_empty = Finder.findChild(transform, "scrollview/empty").gameObject;
			_empty.SetActive(false);

			for (int i = 0; i < _originItems.Length; ++i) {
				// Templates stay hidden. They are only handed to the list components as
				// itemOrigin.
				_originItems [i].gameObject.SetActive (false);
			}
		}

		private void _onClickTab(MouseEvent2D evt)
        {
            var xButton = evt.target;
            if (null == xButton)
            {
                return;
            }

            // DestroyImmediate removes the old component at once. A deferred Destroy would leave
            // it on the object, still findable by GetComponent, while the new list is added.
            if (null != _scrollview.GetComponent<EndlessScrollView2>())
            {
                _scrollview.GetComponent<EndlessScrollView2>().reset();
                UnityEngine.Object.DestroyImmediate(_scrollview.GetComponent<EndlessScrollView2>());
            }

			for (int i = 0; i < _btnTabs.Length; ++i) 
			{
				_btnTabs[i].activate(false);
			}

			// Opening a tab clears its new-mark, and only the chosen tab is left active.
			_btnTabs[xButton.index].isNew(false);
			_btnTabs[xButton.index].activate(true);
			// An index outside 0 to 4 leaves the scroll view with no list component.
			switch (xButton.index)
			{
				case 0:
					// AddComponent returns the new list, so itemOrigin is set on it directly. The
					// next line looks the list up again to set empty.
					_scrollview.AddComponent<PostHeartScrollview>().itemOrigin = _originItems[0];
					_scrollview.GetComponent<PostHeartScrollview>().empty = _empty;
					break;
				case 1:
					_scrollview.AddComponent<PostGiftScrollview>().itemOrigin = _originItems[1];
					_scrollview.GetComponent<PostGiftScrollview>().empty = _empty;
					break;
				case 2:
					_scrollview.AddComponent<PostMessageScrollview>().itemOrigin = _originItems[2];
					_scrollview.GetComponent<PostMessageScrollview>().empty = _empty;
					break;
				case 3:
					// Opening the join tab also resets the player's haveShownCoopInvitation flag.
					Player.instance.haveShownCoopInvitation = false;
					_scrollview.AddComponent<PostInviteScrollview>().itemOrigin = _originItems[3];
					_scrollview.GetComponent<PostInviteScrollview>().empty = _empty;
					break;
				case 4:
					_scrollview.AddComponent<PostHeartRequestScrollview>().itemOrigin = _originItems[4];
					_scrollview.GetComponent<PostHeartRequestScrollview>().empty = _empty;
					break;
			}
		}

        private void _onClickClose(MouseEvent2D evt)
        {
            hide();
        }
		#endregion
		///////////////////////////////////////////////////
		#region internal-class
		private class Tab : ButtonForNGUI
		{
			/// <summary>
			/// Both children are found in _onAwake, and activate and isNew rely on them.
			/// </summary>
			public GameObject icon;
			public GameObject newMark;

			protected override void _onAwake()
			{
				base._onAwake();

				icon = Finder.findChild(transform, "icon").gameObject;
				newMark = Finder.findChild(transform, "new").gameObject;
			}

			/// <summary>
			/// The selected tab shows its icon and the "tab_01" sprite; the others hide the icon
			/// and use "tab_02".
			/// </summary>
			public void activate(bool isActive)
			{
				icon.SetActive(isActive);

				if(isActive)
				{
					GetComponent<UISprite>().spriteName = "tab_01";
				}
				else
				{
					GetComponent<UISprite>().spriteName = "tab_02";
				}
			}

            public void isNew(bool isNewMark)
            {
                // A null newMark is logged instead of being used.
                if (newMark != null)
                {
                    newMark.SetActive(isNewMark);
                }
                else
                {
                    MonoConsole.log("newMark is null");
                }
            }
		}
        /// <summary>
        /// init uses these value names as window parameter keys, and their order maps to tab
        /// indices 0 to 4.
        /// </summary>
        private enum EnumPostNewType
        {
            newHeart,
            newGift,
            newMessage,
            newJoin,
            newHeartRequest,
        }

		#endregion
        ///////////////////////////////////////////////////
        #region Callback
        public delegate void NewNotifi(bool[] arr);
        #endregion
    }
}
