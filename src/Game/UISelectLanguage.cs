/*
 * Language picker window: on awake it clones a template button once per supported language into a
 * grid of four per line and hides the template. It preselects the first tab, or the tab matching
 * the nation saved in LocalCache. Clicking a tab moves the highlight. OK applies the chosen
 * language, stores it back into LocalCache, reloads the localized atlas and hides the window.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

using Evrera;
using Api;
using UI;

namespace Game
{
	public class UISelectLanguage : MonoWindow
	{
		/// <summary>
		/// Language button whose sprite name is built from its nation code and active state, e.g.
		/// "ko" active gives "im_ko_1" and inactive gives "im_ko_0".
		/// </summary>
		private class Tab : ButtonForNGUI
		{
			private UISprite _spImg;
			private bool _isActive;
			private string _strNation = string.Empty; public string Nation { get { return _strNation; } }
			public bool IsActive { get { return _isActive; } }

			protected override void _onAwake() {
				base._onAwake();
				_spImg = GetComponent<UISprite>();
			}

			public void SetInit (string strNation, bool isActive = false) {
				_strNation = strNation;

				activate(isActive);
			}

			public void activate(bool isActive) {
				_isActive = isActive;
				if (isActive) {
					_spImg.spriteName = "im_" + _strNation + "_1";
				} else {
					_spImg.spriteName = "im_" + _strNation + "_0";
				}
			}
		}

		/// <summary>
		/// Tab order and grid order follow this array, and _nSelectIdx indexes into it through
		/// _listTab.
		/// </summary>
		string[] _arrNation = new string[]
		{
			LanguageType.en.ToString(),
			LanguageType.ind.ToString(),
			LanguageType.th.ToString(),
			LanguageType.ko.ToString(),
			LanguageType.jp.ToString(),
			LanguageType.cn_s.ToString(),
			LanguageType.cn_t.ToString(),
		};

		private List<Tab> _listTab = new List<Tab>();

		/// <summary>
		/// -1 means no tab is highlighted yet, so onClickTab has nothing to turn off.
		/// </summary>
		private int _nSelectIdx = -1;

		public ButtonForNGUI _btnOK { get; set; }

		protected override void _onAwake() {
			base._onAwake();

			initInstances();
		}

		private void initInstances() {
			_btnOK = Finder.findChild<ButtonForNGUI>(transform, "Container_0/btnOk");
			_btnOK.onMouseClick += (MouseEvent2D evt) => {
				onClickOK();
			};
			_btnOK.SetText("txt", Languages.instance.find("BTN_OK"));

			UILabel labelType = Finder.findChild<UILabel>(transform, "Container_0/foundation/spWindowTitle/spBg/Label_Title");
			labelType.text = Languages.instance.find("LANGUAGE");

			UIGrid grid = Finder.findChild<UIGrid>(transform, "Container_0/grid");
			Transform btnItemTrans = Finder.findChild(transform, "Container_0/grid/btnItem");
			for ( int i = 0; i < _arrNation.Length; ++i ) {

				// Each clone is reset to the grid's local origin with unit scale before the grid
				// lays it out.
				Transform goItem = Instantiate( btnItemTrans ); 
				goItem.SetParent(grid.transform);
				goItem.localPosition = Vector3.zero;
				goItem.localRotation = Quaternion.identity;
				goItem.localScale = Vector3.one;
				goItem.gameObject.name = "btn_" + i.ToString();

				Tab tb		= goItem.gameObject.AddComponent<Tab>();
				// The click handler captures tb, which is new on each pass, so every tab reports
				// its own index rather than the loop's final value.
				tb.index	 = i;
				tb.SetInit(_arrNation[i], false);
				tb.onMouseClick += (MouseEvent2D evt) => {
					onClickTab(tb.index);
				};

				_listTab.Add( tb );
			}

			grid.maxPerLine = 4;
			btnItemTrans.gameObject.SetActive( false );

			grid.Reposition();

			LocalCache.instance.load();
			if (String.IsNullOrEmpty(LocalCache.instance.m.selectNation)) {
				_nSelectIdx = 0;	
			} else {
				for (int i = 0; i < _listTab.Count; i++) {
					// First tab whose nation contains the saved value wins, so a saved "cn" would
					// select cn_s, which comes before cn_t.
					if (_listTab[i].Nation.Contains(LocalCache.instance.m.selectNation)) {
						_nSelectIdx = i;
						break;
					}
				}
			}
			onClickTab(_nSelectIdx);

			_initialized = true;
		}

		private void onClickOK() {
			param["ok"] = true; 

			// The saved nation is read back from Languages.instance.language after setting it, not
			// copied from the tab. The cache is loaded before editing so the save starts from the
			// stored data.
			Languages.instance.SetLanguageType(_listTab[_nSelectIdx].Nation);
			LocalCache.instance.load();
			LocalCache.instance.m.selectNation = Languages.instance.language.ToString();
			LocalCache.instance.save();

			GameSystem.instance.localizeAtlas.ReloadMaterial();
			GameSystem.instance.localizeAtlas.ApplyLocalize();

			hide();
		}

		private void onClickTab(int nIdx) {
			if ( 0 <= _nSelectIdx ) {
				_listTab[_nSelectIdx].activate(false);
			}
			_listTab[nIdx].activate(true);

			_nSelectIdx = nIdx; 
		}
	}
}
