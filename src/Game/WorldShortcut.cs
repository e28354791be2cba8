using System;
using Evrera;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// The world list of the 3D world map: the lobby's shortcut panel (one row per world with its
	/// stars, locked past the active world), opened and closed by its toggle; a tap on a world is
	/// passed to onItemMouseEvent.
	/// </summary>
	public class WorldShortcut : MainLobbyShortcut
	{
		/// <summary>
		/// The panel is laid out closed and opens to the left by the width of its list.
		/// </summary>
		protected override void _onAwake()
		{
			base._onAwake();

			Finder.findChild<EndlessScrollView2>(transform, "scrollview").itemType = typeof(GridItem);
			float width = Finder.findChild<UIPanel>(transform, "scrollview").baseClipRegion.z;
			SetOriginPos(transform.localPosition, transform.localPosition - new Vector3(width, 0f, 0f));
		}

		/// <summary>
		/// One world: its number from 1, its stars of the most, a mark on the current world and a
		/// lock past it. A locked world takes no tap.
		/// </summary>
		class GridItem : GridItemBase2
		{
			UILabel _txtWorld;
			UILabel _txtStar;
			GameObject _current;
			GameObject _lock;

			protected override void _onAwake()
			{
				base._onAwake();
				_txtWorld = Finder.findChild<UILabel>(transform, "txtWorld");
				_txtStar = Finder.findChild<UILabel>(transform, "txtStar");
				_current = Finder.findChild(transform, "current").gameObject;
				_lock = Finder.findChild(transform, "lock").gameObject;
			}

			protected override void _onSetModel()
			{
			}

			public override void display()
			{
				if (param == null)
					return;

				bool locked = Convert.ToBoolean(param["locked"]);
				_txtWorld.text = (Convert.ToInt32(param["worldNum"]) + 1).ToString();
				_txtStar.text = param["starsGained"] + "/" + param["starsMax"];
				_current.SetActive(Convert.ToBoolean(param["isCurrentWorld"]));
				_lock.SetActive(locked);
				enable = !locked;
			}
		}
	}
}
