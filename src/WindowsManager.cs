/*
 * Keeps a stack of open UI windows and a list of window requests, and shows a shared dimming panel
 * behind the top window. Requests from show and dialogue become STWindowQueue entries, each with
 * an id from one counter. _queueWindow builds the newest entry at once when asked to; otherwise it
 * builds the oldest entry, and only when no window is open. Each built window sits 100 depth and
 * sorting order above the current top. Its queue entry stays until _threadClose removes both by
 * id, fires onClose and tries the queue again. The manager is a lazily created singleton kept
 * across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evrera;
using System;
public class WindowsManager : MonoBehaviour, IMemory
{
	/// <summary>
	/// Raised with true when _activateDimned fades the dimmer in, and with false by
	/// deactivateDimned and DisappearDimmed.
	/// </summary>
	public static Action<bool> onDimmedActiveEventHandler;
	
	/***********************************************************
	 * for singleton
	 ***********************************************************/
	private static WindowsManager _instance;
	
	/// <summary>
	///	 my list window
	/// </summary>
	private List<MonoWindow> _listWindow;
	
	/// <summary>
	/// Holds entries for open windows as well as pending ones; an entry leaves only when its window
	/// closes, so with no window open every entry here is pending.
	/// </summary>
	private List<STWindowQueue> _listQueue;
	/// <summary>
	/// Created on first use by _createDimnedIfNotExist and kept just under the top window (depth
	/// -50, sorting order -5).
	/// </summary>
	private UIPanel				_dimned;
	/// <summary>
	/// Built on the first visible NetworkSearching call, then only toggled active and reused.
	/// </summary>
	private NetworkSearchingWin	_netSearchingWin;
	/// <summary>
	/// Cache for uiCamera; clear() drops it so the next access looks the camera up again.
	/// </summary>
	private UICamera			_mainCamera;
	
	/// <summary>
	/// The instance getter's AddComponent runs Awake right away, so both lists exist before any
	/// other member uses them.
	/// </summary>
	public void Awake()
	{
		_listWindow = new List<MonoWindow>();
		_listQueue	= new List<STWindowQueue>();
	}
	
	/// <summary>
	/// Hidden by every show() call and shown again by Update after hide() arms the timer.
	/// </summary>
	public GameObject showActiveGroup;

	private float _chkTimer = 0.0f;
	/// <summary>
	/// Set by hide(w) and cleared by show(), so a new show within the delay cancels the pending
	/// restore.
	/// </summary>
	private bool _modeEnable = false;

	/// <summary>
	/// Shared id counter, pre-incremented, so the first id handed out is 0; queue entries and
	/// windows are paired through these ids.
	/// </summary>
	private int _id = -1;

	public bool _showActiveCheck = true;
	/// <summary>
	/// Example: after hide arms the timer, frames add up deltaTime until the sum passes 0.3 s; then
	/// showActiveGroup takes _showActiveCheck and the timer is disarmed until the next hide.
	/// </summary>
	public void Update()
	{
		if (_modeEnable)
		{
			_chkTimer += Time.deltaTime;
			if (_chkTimer > 0.3f)
			{
				if (null != showActiveGroup)
				{
					showActiveGroup.SetActive(_showActiveCheck);
				}
				_modeEnable = false;
			}
		}
	}

	public void beingDeveloped()
	{
		// 서비스 중이 아닙니다.
		WindowParam prm = new WindowParam();
		// The message comes from the localized table rather than a fixed string.
		prm["msg"]		= Languages.instance.find("NOT_SERVICED");
		prm.aniType		= WindowAniType.THREAD_DROP;
		ShowMsgDialog(prm);	
	}
	
	/// <summary>
	/// onClose is cleared first so the hide coroutines started here fire no callbacks; by the time
	/// they finish, both lists are already empty, so they find nothing to remove.
	/// </summary>
	public void reset()
	{
		for (int i=0; i<_listWindow.Count; i++)
		{
			if (null != _listWindow[i].param)
				_listWindow[i].param.onClose = null;
			_listWindow[i].hide();
			_listWindow[i] = null;
		}

		_listWindow.Clear();
		
		for (int i=0; i<_listQueue.Count; i++)
		{
			_listQueue[i] = null;
		}
		
		_listQueue.Clear();
	}
	
	
	/// <summary>
	/// Touch input is off while the overlay is visible and back on when it is hidden.
	/// </summary>
	public void NetworkSearching(bool visible, string text = "")
	{
		if (visible && null == _netSearchingWin)
		{
			GameObject go = (GameObject)Instantiate(AssetBundleManager.instance.loadFromFile("ui/pref_networkSearching"));
			_netSearchingWin = go.AddComponent<NetworkSearchingWin>();
			_netSearchingWin.name = "NetworkLoading";
			_netSearchingWin.transform.parent = uiCamera.transform;
			_netSearchingWin.transform.localScale = Vector3.one;
			_netSearchingWin.transform.localPosition = Vector3.zero;
			if(text!=string.Empty)
			{
				_netSearchingWin.SetText(text);
			}
			
			LayerManager.ChangeLayers(_netSearchingWin.transform, uiCamera.gameObject.layer);

			// A collider over the 720 by 1280 area lets the overlay take UI touches meant for
			// windows behind it.
			BoxCollider bColl = _netSearchingWin.gameObject.AddComponent<BoxCollider>();
			bColl.size = new Vector3(720, 1280, 1);
		}
		
		// Hiding before the overlay was ever built returns here, leaving the touch flags
		// unchanged.
		if (null == _netSearchingWin)
			return;
		// Each call puts the overlay one step above the current top window, using the same values
		// the next window would get.
		if(null != _netSearchingWin.GetComponent<UIPanel>())
		{
			_netSearchingWin.GetComponent<UIPanel>().depth = _nextDepth;
			_netSearchingWin.GetComponent<UIPanel>().sortingOrder = _nextSortingOrder;
		}
		_netSearchingWin.gameObject.SetActive(visible);
		
		if (visible)
		{
			if(text != string.Empty)
				_netSearchingWin.SetText(text);
			MonoTouch.instance.enable = false;
			InGameMultiTouch.instance.enable = false;
		}
		else
		{
			MonoTouch.instance.enable = true;
			InGameMultiTouch.instance.enable = true;
		}
	}
	/***********************************************************
	 * for destroy
	 ***********************************************************/
	public void OnDestroy()
	{
		destroy();
	}
	
	public void destroy()
	{
		clear();
	}
	

	
	/// <summary>
	/// IMemory
	/// length for list count
	/// </summary>
	public int length
	{
		get
		{
			return _listWindow.Count;
		}
	}

	public void showMiniProfile(string strMid, WindowParam.__onClose onCloseCallBack )
	{
		WindowParam prm = new WindowParam();
		prm.aniType = WindowAniType.POP;
		prm["mid"] = strMid;
		prm.onClose = onCloseCallBack;

		// With immediately and overlap both true, each call queues and builds a new profile window
		// even if one is already open.
		instance.show<Game.UIMiniProfile_Couple>("ui/ui_miniProfile_new", prm, true, true);
	}
	
	public void showMiniProfile( Api.STGameFriend friend, WindowParam.__onClose onCloseCallBack )
	{
		WindowParam prm = new WindowParam();
		prm.aniType = WindowAniType.POP;
		// Passes the friend object under "gameFriend" instead of an id under "mid".
		prm["gameFriend"] = friend;
		prm.onClose = onCloseCallBack;
		
		instance.show<Game.UIMiniProfile_Couple>("ui/ui_miniProfile_new", prm, true, true);
	}
	
	public void ShowMsgDialog(string strMsg, WindowParam.__onClose close = null, WindowAniType aniType = WindowAniType.POP)
	{
		WindowParam prm = new WindowParam();
		prm["msg"] = strMsg;
		prm.aniType = aniType;
		if(close != null)
			prm.onClose = close;
		
		ShowMsgDialog(prm);
	}
	
	public void ShowMsgDialog(WindowParam prm)
	{
		// Picks the prefab folder by app version. Example: nVersion 1 with fVersion 2.5 loads from
		// "ui/"; nVersion 2 loads from "basic/".
		if(AppInfo.instance.nVersion <= 1 && AppInfo.instance.fVersion <= 2.9)
			this.dialogue<Game.DialogueBaseWindow>("ui/ui_dialogueBaseWindow", prm, true);
		else
			this.dialogue<Game.DialogueBaseWindow>("basic/ui_dialogueBaseWindow", prm, true);
	}
	
	public void ShowMsgAskDialog(string strMsg, WindowParam.__onClose close, WindowAniType aniType = WindowAniType.POP)
	{
		WindowParam prm = new WindowParam();
		prm["msg"] = strMsg;
		prm.aniType = aniType;
		prm.onClose = close;
		
		ShowMsgAskDialog(prm);
	}
	
	public void ShowLawMessageOpen()
	{
		WindowParam prm = new WindowParam();
		prm.aniType = WindowAniType.POP;
		
		this.dialogue<Game.DialogueJapanLawMessage>("ui/ui_japannotice2018", prm, true);
	}
	
	public void ShowMsgAskDialog(WindowParam prm)
	{
		// Same version rule as ShowMsgDialog, choosing between the two-button prefab folders.
		if(AppInfo.instance.nVersion <= 1 && AppInfo.instance.fVersion <= 2.9)
			this.dialogue<Game.Dialogue2ButtonWindow>("ui/ui_dialogue2ButtonWindow", prm, true);
		else
			this.dialogue<Game.Dialogue2ButtonWindow>("basic/ui_dialogue2ButtonWindow", prm, true);
	}
	
	public void ShowLackOfHeartWindow(WindowParam prm)
	{
		this.dialogue<Game.LackOfHeartWindow>("basic/ui_dialogue2ButtonCloseWindow", prm, true);
	}
	
	public void ShowMiniLoad()
	{
		this.dialogue<GameObject>("ui/loading/pref_miniLoading", null, true);
	}
	
	public void HideMiniLoad()
	{
		// Closes whatever next(true) returns, which is the loading window only when it is the
		// topmost match.
		hide();
	}
	
	
	/// <summary>
	/// All clean
	/// </summary>
	public void clear()
	{
		// Only references are dropped here; the window objects are neither hidden nor destroyed.
		if (null != _listWindow)
		{
			for (int i=0; i<_listWindow.Count; i++)
			{
				_listWindow[i] = null;
			}
			_listWindow.Clear();
		}
		
		if (null != _listQueue)
		{
			for (int i=0; i<_listQueue.Count; i++)
			{
				_listQueue[i].clear();
			}
			_listQueue.Clear();
		}
		// With these cleared, uiCamera is looked up again and a new dimmer is built on next use.
		_mainCamera = null;
		_dimned = null;
	}
	
	public void RemoveWindowExceptSelectOne(MonoWindow w)
	{
		if (null != _listWindow)
		{
			for (int i=0; i<_listWindow.Count; i++)
			{
				// Windows are matched by GameObject name, which generateWindow sets to the asset
				// name, so every window from the same asset as w is kept.
				if (w.name != _listWindow[i].name)
				{
					_listWindow[i].hide();
					_listWindow[i] = null;
				}
			}
			// Removes the slots nulled above, together with their queue entries.
			_removeNullWindowsFromList();
		}
	}
	
	/***********************************************************
	 * for clone
	 ***********************************************************/
	public object clone()
	{
		return null;
	}
	
	/***********************************************************
	 * for singleton
	 ***********************************************************/
	public static WindowsManager instance
	{
		get
		{
			// Created under the name "@WindowsManager" and marked to survive scene loads.
			if (null == _instance)
			{
				_instance = new GameObject("@"+typeof(WindowsManager).Name).AddComponent<WindowsManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	///	get current window
	/// </summary>
	/// <returns></returns>
	public MonoWindow current()
	{
		//현재 윈도를 찾는다.
		
		if (null == _listWindow || 0 == _listWindow.Count)
			return null;
		
		// The last entry is the top window; _goToHighestDepth moves a window here when it raises
		// it.
		return _listWindow[_listWindow.Count - 1];
	}
	
	/// <summary>
	/// no response util close
	/// </summary>
	/// <param name="strAssetName">
	/// A <see cref="System.String"/>
	/// </param>
	public void notify<T>(string strAssetName, WindowParam param=null)
	{
		STWindowQueue queue = new STWindowQueue();
		queue.assetName	= strAssetName;
		queue.param		= param;
		// The window built here is added to neither list, so current(), next(), hide() and the
		// dimmer do not track it.
		queue.id		= ++_id;
		queue.type		= typeof(T);
		
		_generateWindow(queue);
	}
	
	public void notify(string msg)
	{
		WindowParam param = new WindowParam();
		param["msg"] = msg;
		this.notify<UINotification>("ui/ui_notifyWindow", param);
	}
	
	/// <summary>
	/// Removes one null entry per pass and recurses until none is left, dropping that window's queue
	/// entry.
	/// </summary>
	private void _removeNullWindowsFromList()
	{
		// Handles both a slot set to null and a window whose Unity object is destroyed while the
		// reference remains.
		bool null_founded = false;
		
		for (int i=0; i<_listWindow.Count; i++)
		{
			if (null == _listWindow[i])
			{
				// A destroyed window still has its id, so its queue entry is found by id; for a
				// null reference the queue entry at the same index is assumed to belong to it.
				int qi = (object)_listWindow[i] != null ? _listQueue.FindIndex(e => e.id == _listWindow[i].id) : i;
				MonoContainerManager.instance.remove(_listWindow[i]);
				_listWindow.RemoveAt(i);
				if (qi >= 0 && qi < _listQueue.Count)
					_listQueue.RemoveAt(qi);
				null_founded = true;
				break;
			}
		}
		
		if (true == null_founded)
		{
			_removeNullWindowsFromList();
		}
	}
	
	/// <summary>
	///	get next window from last
	/// </summary>
	/// <returns></returns>
	public MonoWindow next(bool enableAutoClose)
	{
		if (null == _listWindow || 0 == _listWindow.Count)
			return null;
		
		// Scans from the top down. Example: if the top window has autoCloseViaCancelKey false and
		// the one below has no param, next(true) returns the lower one.
		for (int i=_listWindow.Count-1; -1<i; --i)
		{
			if (null != _listWindow[i])
			{
				if (null == _listWindow[i].param || enableAutoClose == _listWindow[i].param.autoCloseViaCancelKey)
				{
					return _listWindow[i];
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// close last(current) window
	/// </summary>
	public void hide()
	{
		MonoWindow wnd = next(true);
		if (null != wnd)
		{
			hide(wnd);
		}
	}
	
	/// <summary>
	/// window close it's selft
	/// </summary>
	/// <param name="w">
	/// A <see cref="MonoWindow"/>
	/// </param>
	public void hide(MonoWindow w)
	{
		// Closing runs as a coroutine, so both lists still hold w when this method returns.
		StartCoroutine(_threadClose(w));
		
		// A param with "lobbyCharacter" set to false skips re-arming the showActiveGroup restore.
		if(w.param != null && w.param["lobbyCharacter"] != null && !Convert.ToBoolean(w.param["lobbyCharacter"]))
			return;
		
		// At most one queue entry (normally the closing window's own) means the stack is emptying,
		// so the restore timer starts.
		if(_listQueue.Count <= 1 )
			_modeEnable = true;
	}
	
	IEnumerator _threadClose(MonoWindow w)
	{
		StopCoroutine(w.threadClose());

		// The window's own close routine finishes before its entries are removed from the lists.
		yield return StartCoroutine(w.threadClose());

		
		//delete a item from _listItem
		for (int i=0; i<_listQueue.Count; i++)
		{
			// The entries are found by the shared id, not by position.
			if (_listQueue[i].id == w.id)
			{
				_listQueue.Remove(_listQueue[i]);
				break;
			}
		}
		
		for (int i=0; i<_listWindow.Count; i++)
		{
			if (_listWindow[i].id == w.id)
			{
				MonoContainerManager.instance.remove(_listWindow[i]);
				_listWindow.Remove(_listWindow[i]);
				break;
			}
		}
		
		if (w.param != null)
		{
			if (null != w.param.onClose)
			{
				w.param.onClose(w.param);
				// Cleared after the call so the callback runs at most once per window.
				w.param.onClose = null;
			}
		}
		
		if (w != null)
		{
			w.destroy();
		}
		// With immediately false, a pending request opens only if no window remains.
		_queueWindow(false, true, true);
		yield return null;
	}

	public MonoWindow getMother(Transform trans)
	{
		MonoWindow windows = null;
		// The search starts at the parent, so a MonoWindow on trans itself is not returned; it
		// returns null if the root is reached first.
		Transform parent = trans.parent;
		while (null == windows)
		{
			if (null == parent)
				break;
				
			if (null != parent.GetComponent<MonoWindow>())
			{
				windows = parent.GetComponent<MonoWindow>();
				break;
			}
			parent = parent.parent;
		}
		
		return windows;
	}
	
	public void onActiveDimned()
	{
		if (null != _dimned)
		{
			// Only activates the object; its alpha is left as it is.
			_dimned.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Builds and shows a window right away, outside the queue and both lists, and returns its T
	/// component or null when the asset is missing.
	/// </summary>
	public T generateWindow<T>( string assetName, WindowParam prm = null )
	{
		UnityEngine.Object asset = AssetBundleManager.instance.loadFromFile(assetName);
		if (null == asset)
		{
			MonoConsole.warnning(new object[]{ "404 not found", assetName });
			return (T)(object)(null);
		}
		
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(asset);
		go.transform.parent			= uiCamera.transform;
		// Each stacked window steps 50 units along z. Example: with two windows open, the new one
		// sits at z = -150.
		go.transform.localPosition	= new Vector3(0, 0, -50 * (_listWindow.Count+1));
		go.transform.localScale		= Vector3.one;
		// The prefab root needs a UIPanel; this path does not check for one.
		go.transform.GetComponent<UIPanel>().depth = _nextDepth;
		go.transform.GetComponent<UIPanel>().sortingOrder = _nextSortingOrder;
		LayerManager.ChangeLayers(go.transform, "None");
		go.name						= assetName;
		
		System.Type t = typeof(T);
		// The component is looked up by type name and added only when missing.
		if (null == go.GetComponent(t.Name))
		{
			go.AddComponent(t);
		}
			
		MonoWindow w = go.GetComponent<MonoWindow>();
		if (null != w)
		{
			w.id					= ++_id;
			w.param					= prm;
			w.onInitialized			= _onWindowInitialized;
			w.init();
			w.show();
			return go.GetComponent<T>();
		}
		
		MonoConsole.error(new object[]{ "type is not monowindow" });
		return (T)(object)(null);
	}

	public void unknownError()
	{
		// 알 수 없는 에러 발생
		WindowParam prm = new WindowParam();
		// A fixed message string is used here rather than one from the localized table.
		prm["msg"]		= "데이터 에러가 발생했습니다.";
		prm.aniType		= WindowAniType.THREAD_DROP;
		ShowMsgDialog(prm);
	}
	
	public void error( string str, SCENE sceneName )
	{
		WindowParam prm = new WindowParam();
		prm["msg"]		= "err parsing";
		prm.aniType		= WindowAniType.THREAD_DROP;
		ShowMsgDialog(prm);
	}

	public void dialogue<T>( string strAssetName, WindowParam param=null, bool isAssetLoad = true )
	{
		if (null != param)
		{
			// Any non-null param gets POP, replacing the animation the caller chose.
			param.aniType = WindowAniType.POP;
		}
		
		STWindowQueue queue = new STWindowQueue();
		queue.assetName	= strAssetName;
		queue.param		= param;
		queue.id		= ++ _id;
		queue.type		= typeof(T);
		
		_listQueue.Add(queue);
		// Dialogues always open at once on top of the stack with dimming; isAssetLoad chooses
		// between the asset bundle and Resources.
		_queueWindow(true, true, isAssetLoad);
	}

	public void show<T>( string strAssetName, WindowParam param=null, bool immediately=false, bool overlap=true )
	{
		_chkTimer = 0.0f;
		_modeEnable = false;

		if (null != showActiveGroup)
		{
			showActiveGroup.SetActive(false);
		}

		MonoWindow window = this._findWindow<T>(); 
		// With overlap false and a window of T already open, that window is raised, given the new
		// param and refreshed, and no new queue entry is made.
		if (!overlap && null != window )
		{
			_goToHighestDepth(window);
			window.param = param;
			window.refresh();
			window.reOpen();
		}
		else
		{
			STWindowQueue queue = new STWindowQueue();
			queue.assetName	= strAssetName;
			queue.param		= param;
			queue.id		= ++_id;
			queue.type		= typeof(T);
			queue.overlap	= overlap;

			_listQueue.Add(queue);

			bool useDimmedTmp = true;

			if (null != param)
			{
				object val = param["isUseDimned"];
				if (null != val)
				{
					// "isUseDimned" must hold a bool, since it is cast directly.
					useDimmedTmp = (bool)val;
				}
			}

			// When immediately is false and windows are open, the request waits until the stack
			// empties.
			_queueWindow(immediately, useDimmedTmp);
		}
	}
	
	public int count
	{
		get
		{
			return _listWindow.Count;	
		}
	}

	public void deactivateDimned()
	{
		if (null == _dimned) return;
		
		// Fades to zero alpha over 0.3 s; the object stays active, and DisappearDimmed does the
		// same with no fade time.
		TweenAlpha.Begin(_dimned.gameObject, 0.3f, 0.0f);
		
		if (onDimmedActiveEventHandler != null)
			onDimmedActiveEventHandler(false);
	}

	public void DisappearDimmed()
	{
		if (null == _dimned) return;
		
		TweenAlpha.Begin(_dimned.gameObject, 0f, 0.0f);
		
		if (onDimmedActiveEventHandler != null)
			onDimmedActiveEventHandler(false);
		
	}
	
	
	/// <summary>
	/// 해당 타입의 창을 찾는다.
	/// </summary>
	/// <returns></returns>
	private MonoWindow _findWindow<T>()
	{
		// Returns the lowest window in the stack that carries T.
		for (int i=0; i<_listWindow.Count; i++)
		{
			T t = _listWindow[i].GetComponent<T>();
			if (null != t)
			{
				return _listWindow[i].GetComponent<MonoWindow>();
			}
		}
		
		return null;
	}

	public MonoWindow FindWindow<T>()
	{
		return _findWindow<T>();
	}

	/// <summary>
	/// 창을 최고 뎁스로 이동시킨다.
	/// </summary>
	/// <param name="w"></param>
	private void _goToHighestDepth( MonoWindow w )
	{
		int idx = -1;
		for (int i=0; i<_listWindow.Count; i++)
		{
			if (w == _listWindow[i])
			{
				idx = i;
				break;
			}
		}
		
		// 없다면 return me.
		if (-1 == idx)
			return;
		
		//high의 창을 끌고 온다.
		int sortingOrder = current().sortingOrder + 100;
		// Both values are read from the old top before w is moved. Example: if the top has depth
		// 300, w gets 400 and the dimmer gets 350, even when w was already the top.
		int depth = current().depth + 100;

		// 생성된 리스트 중에서 전환하려는 리스트를 관리하는 Queue를 삭제하고
		// Queue의 맨 끝에 다시 넣어줌으로써 우선순위를 맨 끝으로 밀어올린다.
		int qi = _listQueue.FindIndex(e => e.id == w.id);
		// w must still have a queue entry; moving it to the end keeps the queue in the same order
		// as the window stack.
		STWindowQueue queue = _listQueue[qi]; 
		_listQueue.RemoveAt(qi);
		_listWindow.RemoveAt(idx);
		
		_listQueue.Add(queue);
		_listWindow.Add(w);

		current().depth = depth;
		current().sortingOrder = sortingOrder;
		
		autoDimned();
		// autoDimned has just created the dimmer if needed, since the list holds at least w.
		this._dimned.sortingOrder = sortingOrder-5;
		this._dimned.depth = depth-50;
	}
	
	/// <summary>
	///	show the dimned behind the current window
	/// </summary>
	private void _activateDimned()
	{
		_createDimnedIfNotExist();

		// If the top window's param sets "dimmed" to false and another window is below it, the
		// dimmer moves behind that lower window with no fade and no event.
		if (null != current() && current().param != null && current().param["dimmed"] != null && Convert.ToBoolean(current().param["dimmed"]) == false 
			&& _listWindow.Count > 1)
		{
			_dimned.depth = _listWindow[_listWindow.Count-2].depth - 50;
			_dimned.sortingOrder = _listWindow[_listWindow.Count-2].sortingOrder - 5;

			return;
		}

		TweenAlpha.Begin(_dimned.gameObject, 0.2f, 0.8f);

		if (null != _listWindow && null != current())
		{
			// Example: a top window with depth 200 and sorting order 200 puts the dimmer at 150
			// and 195. That is below this window but above the previous window, which is 100
			// lower.
			_dimned.depth = current().depth - 50;
			_dimned.sortingOrder = current().sortingOrder - 5;
		}
		
		if (onDimmedActiveEventHandler != null)
			onDimmedActiveEventHandler(true);
	}
	
	private void _createDimnedIfNotExist()
	{
		if (null == _dimned)
		{
			GameObject prefabDimned = (GameObject)Instantiate(AssetBundleManager.instance.loadFromFile("basic/pref_dimned"));
			prefabDimned.name	= "uiDimned";
			_dimned				= prefabDimned.GetComponent<UIPanel>();
			_dimned.transform.localScale	= new Vector3(Game.GameConfig.screeSize.x + 10, Game.GameConfig.screeSize.y + 10, 1);
			if (null != uiCamera)
			{
				_dimned.transform.parent	= uiCamera.transform;
				LayerManager.ChangeLayers(_dimned.transform, uiCamera.gameObject.layer);
			}
			
			_dimned.transform.localScale	= Vector3.one;
			if (null == current())
			{
				_dimned.transform.localPosition	= Vector3.zero;
			}
			else
			{
				// Placed 10 units along z from the current top window, or at the origin when no
				// window is open.
				_dimned.transform.localPosition	= new Vector3(0, 0, current().transform.localPosition.z - 10);
			}
			
			// A zero-duration tween makes the new dimmer start fully transparent.
			TweenAlpha.Begin(_dimned.gameObject, 0, 0.0f);
		}
	}
	
	public void cleanInvalidWindows()
	{
		for (int i=0; i<_listWindow.Count; i++)
		{
			// hide is asynchronous, so these windows leave the list only after their close
			// coroutines finish.
			if (false == _listWindow[i].initialized)
			{
				_listWindow[i].hide();
			}
		}
		autoDimned();
	}
	
	/// <summary>
	/// Automatically darkness
	/// </summary>
	public void autoDimned()
	{
		// With no windows the dimmer fades out; otherwise it is placed behind the top window.
		if (0 == _listWindow.Count)
		{
			deactivateDimned();
			return;
		}
		
		_activateDimned();
	}
	
	private bool _queueWindow(bool immediately=false, bool isUseDimned=true, bool isAssetLoad = true)
	{
		// Null or destroyed entries are removed first, so the emptiness check below sees only live
		// windows.
		_removeNullWindowsFromList();
		
		if (isUseDimned)
		{
			// This pass places the dimmer for the old top; the second pass after building places
			// it behind the new window.
			autoDimned();
		}
		
		if (immediately || 0 == _listWindow.Count)
		{
			if (0 < _listQueue.Count)
			{
				STWindowQueue q;
				if (immediately)
				{
					// Immediately builds the newest request; otherwise the oldest pending one goes
					// first.
					q = _listQueue[_listQueue.Count - 1];
				}
				else
				{
					q = _listQueue[0];
				}
				
				MonoWindow g = generateWindow(q, isAssetLoad);
				if (null != g)
				{
					_listWindow.Add(g);
					MonoContainerManager.instance.add(g);
					
					bool useDimmedTmp = true;

					// A window without param returns here, skipping the second dimmer pass.
					if (_listWindow[_listWindow.Count-1].param == null)
					{
						useDimmedTmp = false;
						return true;
					}

					object val = _listWindow[_listWindow.Count-1].param["isUseDimned"];
					if (null != val)
					{
						useDimmedTmp = (bool)val;
					}
					
					if (useDimmedTmp )
					{
						autoDimned();
					}
					
					return true;
				}
				else
				{
					MonoConsole.warnning(new object[]{"404 not found:", q.assetName});
					return false;
				}
			}
		}
		return false;
	}
	
	private void _onWindowInitialized(MonoWindow w)
	{
		if (w == null || w.transform == null || w.transform.parent==null || w.transform.parent.gameObject==null)
			return;
		// Windows are created on the "None" layer and get their parent's layer only when init
		// reports back here.
		LayerManager.ChangeLayers(w.transform, w.transform.parent.gameObject.layer);
	}
	
	private int _nextSortingOrder
	{
		get
		{
			// Base value 100 for an empty stack; otherwise 100 above the top. Example: a top
			// sorting order of 300 gives 400.
			if (null == current())
				return 100;
			return current().sortingOrder + 100;
		}
	}
	private int _nextDepth
	{
		get
		{
			if (null == current())
				return 100;
			return current().depth + 100;
		}
	}
	
	/// <summary>
	///	from queue, generate window
	/// </summary>
	/// <param name="q">
	/// A <see cref="STWindowQueue"/>
	/// </param>
	/// <returns>
	/// A <see cref="MonoWindow"/>
	/// </returns>
	private MonoWindow _generateWindow( STWindowQueue q )
	{
		return generateWindow(q, true);
	}
	private MonoWindow generateWindow( STWindowQueue q, bool isAssetBundle )
	{
		UnityEngine.Object asset = null;
		if(isAssetBundle)
		{
			asset = AssetBundleManager.instance.loadFromFile(q.assetName);
		}
		else
		{
			// With isAssetBundle false the prefab comes from Resources instead of the asset bundle
			// manager.
			asset = Resources.Load(q.assetName);
		}
		if (null == asset)
		{
			MonoConsole.error(new object[]{ "404 not found", q.assetName});
			return null;
		}
		
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(asset);
		if (null != go.transform.GetComponent<UIPanel>())
		{
			go.transform.GetComponent<UIPanel>().depth = _nextDepth;
			go.transform.GetComponent<UIPanel>().sortingOrder = _nextSortingOrder;
		}
		
		LayerManager.ChangeLayers(go.transform, "None");
		
		go.name						= q.assetName;
		System.Type t = q.type;
		if (null == go.GetComponent(t.Name))
		{
			go.AddComponent(t);
		}
		
		// DialogueBaseWindow windows go under the emergency camera whenever it exists. So does any
		// window whose param has a non-null "attachEmergency". All others go under uiCamera.
		if(go.GetComponent(t.Name) is Game.DialogueBaseWindow && null != _emergencyCamera)
		{
			go.transform.parent = _emergencyCamera.transform;
		}
		else if(q.param != null && q.param["attachEmergency"] != null && null != _emergencyCamera)
		{
			go.transform.parent	= _emergencyCamera.transform;
		}
		else if (null != uiCamera)
		{
			go.transform.parent	= uiCamera.transform;
		}
		
		go.transform.localPosition	= new Vector3(0, 0, -50 * (_listWindow.Count+1));
		go.transform.localScale		= Vector3.one;
		
		MonoWindow w = go.GetComponent<MonoWindow>();
		if (null != w)
		{
			// The window takes its queue entry's id so _threadClose and _removeNullWindowsFromList
			// can pair them.
			w.id					= q.id;
			w.param					= q.param;
			w.onInitialized			= _onWindowInitialized;
			w.init();
			w.show();
			DeviceInputManager.instance.enable = true;
			return w;
		}
		
		MonoConsole.error(new object[]{ "type is not monowindow" });
		return null;
	}
	
	/// <summary>
	///	get current ui camera
	/// </summary>
	public UICamera uiCamera
	{
		get
		{
			if (null == _mainCamera)
			{
				// The capitalised path is tried first, then the lower-case one.
				_mainCamera = Finder.find<UICamera>("UI/Camera");
				if (null == _mainCamera)
				{
					_mainCamera = Finder.find<UICamera>("ui/camera");
				}
			}
			return _mainCamera;
		}
	}
	
	private UICamera _emergencyCamera
	{
		get
		{
			// Looked up on every access and not cached. Concatenating the Type directly gives its
			// namespace-qualified name, unlike the Name used for the singleton object.
			return Finder.find<UICamera>("@"+typeof(Game.PreLoader) + "/camera");
		}
	}
	
	/***********************************************************************
	* Queue struct
	***********************************************************************/
	class STWindowQueue 
	{
		/// <summary>
		/// One window request; the entry stays in _listQueue from the request until its window
		/// closes.
		/// </summary>
		public string		assetName;
		public WindowParam 	param;
		public Type	 		type;
		public int			id;
		public bool			overlap = true;
		/// <summary>
		/// 클리어
		/// </summary>
		public void clear()
		{
			assetName	= null;
			param		= null;
			// Ids start at 0, so -1 matches no window.
			id			= -1;
		}
	}
}
