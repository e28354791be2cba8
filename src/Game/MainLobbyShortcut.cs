/*
 * Slides a world-select list in and out of the lobby and fills it with one model per world. Both
 * toggle buttons route to _onClickToggle, which tweens the panel toward the positions given to
 * SetOriginPos. Opening registers the panel with MonoContainerManager first, and closing
 * unregisters it when the tween ends. updateItems derives each world's lock state, current-world
 * flag and earned grades from Player data, and item clicks are forwarded to onItemMouseEvent.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
	public class MainLobbyShortcut : MonoContainer
	{
		float _fOriginX;
		bool _isOpen;

		EndlessScrollView2 _scrollview;
		ButtonForNGUI _btnToggleOpen;
		ButtonForNGUI _btnToggle;

		protected override void _onAwake()
		{
			base._onAwake();

			// The open button is found under the parent transform, outside this panel, while the
			// close button is a child of the scroll view.
			_btnToggleOpen = Finder.findChild<ButtonForNGUI>(transform.parent.transform, "btnToggle_open");
			_scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
			_btnToggle = Finder.findChild<ButtonForNGUI>(_scrollview.transform, "btnToggle_close");

			// Both buttons share _onClickToggle, which tells them apart by event target.
			_btnToggleOpen.onMouseEvent = _onClickToggle;
			_btnToggle.onMouseEvent = _onClickToggle;
			_btnToggle.effect = BUTTON_EFFECT.NONE;

			_scrollview.padding = 68f;
			_scrollview.cellSpaceY = 800f;
			_scrollview.onMouseEventItem = _onItemMouseEvent;

			_fOriginX = transform.localPosition.x;
		}

		protected override void _onDestroy()
		{
			base._onDestroy();
			_scrollview.onMouseEventItem = null;
		}

		public ButtonForNGUI.__onMouseEvent onItemMouseEvent;

		public int worldNum;

		Vector3 _vecClose;
		Vector3 _vecOpen;

		int _nMaxWorld = 0;

		/// <summary>
		/// Call this before the panel opens or closes; until then both targets are Vector3.zero.
		/// </summary>
		public void SetOriginPos(Vector3 vecPosClose, Vector3 vecPosOpen )
		{
			_vecClose = vecPosClose;
			_vecOpen = vecPosOpen;
		}

		public void updateItems(int nMaxStage)
		{
			_nMaxWorld = nMaxStage / 15;
			BaseModel[] models = new BaseModel[CMath.ceiling(nMaxStage / 15)];
			for (int i = 0; i < models.Length; ++i)
			{
				if (models[i] == null)
					models[i] = new BaseModel();

				// Worlds after the player's active world are locked, and the active world itself
				// is flagged as current below.
				if (i > Player.instance.m.activeWorld)
				{
					models[i]["locked"] = true;
				}
				else
				{
					models[i]["locked"] = false;
				}
				models[i]["worldNum"] = i;
				models[i]["starsMax"] = 45;

				if (Player.instance.m.activeWorld == i)
				{
					models[i]["isCurrentWorld"] = true;
				}
				else
				{
					models[i]["isCurrentWorld"] = false;
				}


				// Sums the clear grades of the world's 15 stages; e.g. world 2 covers indices
				// 30..44, and indices past the end of clearGrades add nothing.
				int clearGrades = 0;
				for (int j = 0; j < 15; j++)
				{
					if (i * 15 + j <= Player.instance.clearGrades.Length - 1)
					{
						clearGrades += Player.instance.clearGrades[i * 15 + j];
					}
				}

				models[i]["starsGained"] = clearGrades;
			}

			// Reversed so the last world comes first in the models handed to the scroll view.
			Array.Reverse(models);
			_scrollview.setModels(models);
			_scrollview.display(0);
		}

		void _onItemMouseEvent(MouseEvent2D evt)
		{
			if (evt.type != TouchState.MOUSE_CLICK)
			{
				return;
			}

			GridItemBase2 view = evt.target as GridItemBase2;
			// A click that did not land on a grid item closes the panel instead of being
			// forwarded.
			if (null == view)
			{
				_close();
				return;
			}

			if (onItemMouseEvent != null)
			{
				onItemMouseEvent(evt);
			}
		}

		void _onClickToggle(MouseEvent2D evt)
		{
			if (evt.target == _btnToggle && evt.type == TouchState.MOUSE_CLICK) {
				_close ();
			}
			if (evt.target == _btnToggleOpen && evt.type == TouchState.MOUSE_CLICK) {
				_open ();
			}
		}

		System.Collections.IEnumerator _setTimeoutOpen() {
			yield return new WaitForSeconds(0.4f);
		}

		void _open() {
			MonoContainerManager.instance.add(this);
			transform.DOLocalMove(_vecOpen, 0.3f);
		}

		/// <summary>
		/// The panel is removed from MonoContainerManager only once the 0.3 s tween finishes.
		/// </summary>
		void _close() {
			transform.DOLocalMove(_vecClose, 0.3f).OnComplete(_closeCallBack);
		}

		void _closeCallBack() {
			MonoContainerManager.instance.remove(this);
		}
	}
}
