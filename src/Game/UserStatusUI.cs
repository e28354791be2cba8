/*
 * Gives static access to one shared UserStatusPanel. _window returns the cached panel if there is
 * one. Otherwise it searches the scene under two name spellings, and as a last step instantiates
 * the panel from an asset bundle, parents it under the UI camera and places it near the top. load
 * and window both go through _window, while ShowPanel uses _w without checking it.
 */
using UnityEngine;

using Evrera;
using Api;

namespace Game
{
	public class UserStatusUI
	{
		static private UserStatusPanel _w;

		static public void load()
		{
			_window();
		}

		static public void ShowPanel(bool bshow)
		{
			_w.ShowPanel (bshow);
		}

		static public UserStatusPanel window()
		{
			return _window();
		}

		static public void update(Api.Response res)
		{
			// update does nothing until the panel has been loaded.
			if (null == _w)
			{
				return;
			}

			_w.onLoadServiceInfo(res);
		}

		static private UserStatusPanel _window()
		{
			if (null == _w)
			{
				_w = Finder.find<UserStatusPanel>("userStatusPanel");
			}

			if (null == _w)
			{
				_w = Finder.find<UserStatusPanel>("UserStatusPanel");
			}

			if (null == _w)
			{
				GameObject obj;
				obj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/ui_userStatusPanel2018")) as GameObject;
				_w = obj.GetComponent<UserStatusPanel>();
				if (null == _w)
				{
					_w = obj.AddComponent<UserStatusPanel>();
				}

				UICamera _uiCamerafs = WindowsManager.instance.uiCamera;

				if (null != _uiCamerafs)
				{
					// If there is no UI camera, the panel keeps its default parent and the local
					// position below is applied there.
					_w.transform.parent = _uiCamerafs.transform;
				}

				_w.transform.localPosition = new Vector3 (0f, 615f, 0f);
				_w.transform.localScale = Vector3.one;
			}

			return _w;
		}
	}
}
