/*
 * Wires a row of NGUI tab buttons, found by name under a parent, so that clicking one brightens
 * it, dims the rest and reports its index. InitTab must run first: it finds children named
 * tabLocation plus a zero-based index and leaves only tab 0 bright.
 */
using UnityEngine;

namespace Game
{
	public class Tabs
	{
		public delegate void __onClickTab(int index);
		public Tabs.__onClickTab onClickTab;
		private Tabs.Tab[] _tabList;

		public Tabs()
		{
		}

		public void InitTab(Transform parent, string tabLocation, int tabCount, Tabs.__onClickTab func)
		{
			this.onClickTab = func;
			this._tabList = new Tabs.Tab[tabCount];
			for (int i = 0; i < this._tabList.Length; i++)
			{
				// Child names are the prefix with the index appended, e.g. prefix "tab" and count
				// 3 give tab0, tab1 and tab2.
				this._tabList[i] = Finder.findChild<Tabs.Tab>(parent, tabLocation + i);
				this._tabList[i].index = i;
				this._tabList[i].onMouseClick = new Evrera.ButtonForNGUI.__onMouseEvent(this._onClickTab);
				if (i != 0)
				{
					this._tabList[i].activate(false);
				}
			}
		}

		private void _onClickTab(Evrera.MouseEvent2D evt)
		{
			Tabs.Tab tab = evt.target as Tabs.Tab;
			if (tab == null)
			{
				return;
			}
			for (int i = 0; i < this._tabList.Length; i++)
			{
				this._tabList[i].activate(false);
			}
			this._tabList[tab.index].activate(true);
			this.onClickTab(tab.index);
		}

		private class Tab : Evrera.ButtonForNGUI
		{
			public Tab()
			{
			}

			protected override void _onAwake()
			{
				base._onAwake();
			}

			public void activate(bool isActive)
			{
				if (isActive)
				{
					base.GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				}
				else
				{
					base.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f);
				}
			}
		}
	}
}
