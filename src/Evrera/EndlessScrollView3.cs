/*
 * Scrolls a long list of models through a small, fixed set of reused item widgets that sit under a
 * child named "grid", either vertically or horizontally. Callers set itemType and the models, then
 * call display. On first use it sizes the item set from the panel clip region, clones the
 * lobbyStage template, binds each item to a model and can jump to a scroll index. Drags from the
 * shared MonoTouch handler move the grid, and on release a velocity is set that _onUpdate shrinks
 * by the resistance each frame. When the grid passes a bound, _handleLimitPos moves the head model
 * index one line, snaps the grid back and calls _reAlign to rebind the items.
 */
namespace Evrera {
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using Evrera;
	using Evrera.Net;
	using Game;
	using DG.Tweening;

  public class EndlessScrollView3 : MonoObject {

    public enum EnumScrollType {
      VERTICAL,
      HORIZONTAL
    }

    public enum EnumScrollKind {
      KIND_DEFAULT,
      KIND_ITEM,
      KIND_ROADSTAGE,
      KIND_LOBBYSTAGE,
    }

    public ButtonForNGUI.__onMouseEvent onMouseEventItem = null;
    public EnumScrollType scrollType = EnumScrollType.VERTICAL;
    public EnumScrollKind scrollkind = EnumScrollKind.KIND_DEFAULT;
    public float  springDuration = 0.3f;
    /// <summary>
    /// Added to or subtracted from the grid bounds when the list is pinned at either end, so its
    /// sign decides how far past those bounds the end position lies.
    /// </summary>
    public float  padding = -231; 			// 그리드 패딩
    public int    itemNumsPerLine = 1;		// 라인당 가로로 출력되는 수
    public GridItemBase3.__callback callFromGridItem;

    /// <summary>
    /// Window of items in slot order: after _reAlign, slot i shows model _nHeadModelIndex + i, or
    /// is hidden when that index has no model.
    /// </summary>
    protected GridItemBase3[] _items = null;
    protected Net.BaseModel[] _arrModels = null;
    /// <summary>
    /// Per-frame multiplier on the inertia velocity: at 0.85 a velocity of 10 becomes 8.5, then
    /// 7.225, and so on.
    /// </summary>
    protected float _fResistance = 0.85f;

	private List<GridItemBase3> _itemPool = null;
    private bool  _generated = false;
    private bool  _initialized = false;
    /// <summary>
    /// Recomputed in _init from the clip size; sync and display loop over this count, so they rely
    /// on _items having been generated.
    /// </summary>
    private int   _nItemNums = 15;
    private int   _nHeadModelIndex = 0;
    /// <summary>
    /// Last drag step; its sign picks which bound _checkLimitPos tests, and it stays set after
    /// release so inertia keeps recycling in the same direction until STATIONARY clears it.
    /// </summary>
    private float _fDelta = 0f;
    /// <summary>
    /// Pointer positions along the scroll axis since the last touch-down; _getMouseDelta uses the
    /// last two.
    /// </summary>
    private List<float> _mouseTrace = null;
    private float _fMaskingSpace = 0f;
    private float _fVelocity = 0f;
    /// <summary>
    /// _fMinGridPos and _fMaxGridPos bound the grid position; crossing one in the drag direction
    /// makes _handleLimitPos shift the items by one line.
    /// </summary>
    private float _fMinGridPos = 0f;
    private float _fMaxGridPos = 0f;
    private float _fCellSpaceY = 100;
    private float _fCellSpaceX = 100;
    private Type  _itemType = null;
    private Camera _camera = null;
    private Vector2 _prevMouseCoords;
    private Vector2 _scrollAreaLT;
    private Vector2 _scrollAreaLB;
    private Vector2 _scrollAreaRT;
    private Vector4 _maskingArea;
    private MonoObject _grid = null;
    private int _maxScrollIndex = 0;
    private int _nScrollIndex = 0;
    /// <summary>
    /// Set on each touch-down only when scrolling is allowed; it gates drag handling, release
    /// velocity and _onUpdate.
    /// </summary>
    private bool _enable = false;
    /// <summary>
    /// Centres the item layout on the grid origin: with 9 lines and a cell of 100 it is (9-1)*100/2
    /// = 400, so rows sit from y 400 down to -400.
    /// </summary>
    private float _diffPos = 0f;

    private bool _isMouseDown = false;
    public Transform lobbyStage = null;
    public GameObject empty = null;
	  public  Game.StageGameStart _oneSideStageGameStart = null;

    public float cellSpaceX {
      get { return _fCellSpaceX; }
      set { _fCellSpaceX = value; }
    }
    public float cellSpaceY {
      get { return _fCellSpaceY; }
      set { _fCellSpaceY = value; }
    }
    public int sortingOrder {
      get { return base.GetComponent<UIPanel>().sortingOrder; }
    }

    /// <summary>
    /// Guarded by _initialized so a repeated awake does not subscribe to MonoTouch twice. It copies
    /// the parent panel depth, finds the camera and the "grid" child, and if no template was
    /// assigned it uses "pref_stageNavi" under the grid. It registers the camera with MonoTouch
    /// only when MonoTouch has none.
    /// </summary>
    protected override void _onAwake () {
      if (_initialized == true) {
        return;
      }
      base._onAwake();
      _oneSideStageGameStart = new Game.StageGameStart();

      if( _itemPool == null)
        _itemPool = new List<GridItemBase3>();
    
      if(null != mother && null != mother.GetComponent<UIPanel>() ) {
        GetComponent<UIPanel>().depth = mother.GetComponent<UIPanel>().depth;
      }
        
      _camera = Finder.findHostCamera(transform);
      _grid = Finder.findChild<MonoObject>(transform, "grid");

      if (null == lobbyStage) {
        lobbyStage = Finder.findChild(_grid.transform, "pref_stageNavi");
      }

      if (null == MonoTouch.instance.getCamera()) {
        MonoTouch.instance.setCamera(_camera);
      }

      MonoTouch.instance.onMouseEvent += _onMouseEvent;
      _initialized = true;
    }

    /// <summary>
    /// Unsubscribes only while MonoTouch still exists, balancing the subscription made in _onAwake.
    /// </summary>
    protected override void _onDestroy () {            
      if (MonoTouch.isAlive) {
        MonoTouch.instance.onMouseEvent -= _onMouseEvent;
      }
    }

    public float resistance {
      set { _fResistance = value; }
    }
    public Type itemType {
      set { _itemType = value; }
    }
    /// <summary>
    /// Destroys every item and pooled object, drops the models and clears _generated, so the next
    /// display builds a new item set from the current clip size.
    /// </summary>
    public void reset () {
      _fVelocity = 0;
      _fDelta = 0;

		if(_grid != null) {
			if (scrollType == EnumScrollType.VERTICAL)
				_grid.localY = 0;
			else
				_grid.localX = 0;
		}

		_nHeadModelIndex = 0;

		if(null != _items) {
			for(int i=0; i<_items.Length; ++i) {
				if (null == _items[i]) continue;
				_items[i].param = null;
				DestroyImmediate(_items[i].gameObject);
				_items[i] = null;
			}
			_items.Initialize();
			_items = null;
		}

		if(null != _itemPool ) {
			for(int i=0; i<_itemPool.Count; ++i) {
				if (null == _itemPool[i]) continue;
				_itemPool[i].param = null;
				DestroyImmediate(_itemPool[i].gameObject);
				_itemPool[i] = null;
			}
			_itemPool.Clear();
			_itemPool = null;
		}

      if(null != _arrModels) {
        _arrModels = null;
      }
      _generated = false;
    }//..function

    /// <summary>
    /// When a different array was held, its slots are set to null before it is replaced, which also
    /// empties that array for any other holder. Passing the same array again keeps it unchanged.
    /// </summary>
    public void setModels (BaseModel[] arr) {
      if(null != _arrModels && _arrModels != arr) {
        for(int i=0; i<_arrModels.Length; ++i) {
          _arrModels[i] = null;
        }
        _arrModels.Initialize();
        _arrModels = null;
      }
      _arrModels = arr;
    }

    /// <summary>
    /// ToArray makes a new array on each call, so the previously held array is always cleared here.
    /// </summary>
    public void setModels (List<BaseModel> list) {
      setModels(list.ToArray());
    }

    public int scrollIndex { get { return _nScrollIndex; } }
    /// <summary>
    /// nVisibleNums is the clip length divided by the per-item share of a line: a clip of 600 with
    /// cells of 100 and one item per line gives 6. The stored scroll index is clamped to
    /// 0..models-6, but the head index is taken from the raw argument.
    /// </summary>
    public void scroll(int nScroll) {
      if((null == _items) || 0 == _items.Length) return;
      
      int nVisibleNums = (int)(_fMaskingSpace / (((scrollType == EnumScrollType.VERTICAL) ? _fCellSpaceY : _fCellSpaceX) / itemNumsPerLine));

      _nScrollIndex = nScroll;
      if( 0 > _nScrollIndex)  {
        _nScrollIndex = 0;
      } else if(_nScrollIndex > _arrModels.Length - nVisibleNums) {
        _nScrollIndex = _arrModels.Length - nVisibleNums;
      }

      _nHeadModelIndex = nScroll * itemNumsPerLine;
      if(0 > _nHeadModelIndex)
        _nHeadModelIndex = 0;

      // Half of the spare slots, used to centre the target line: with 9 items and 6 visible it is
      // 1.
      int offset = (_items.Length - nVisibleNums) / 2;

      // Three cases: at the first model the grid sits at the start end. Past the last full window
      // the head is pinned to models minus items and the grid sits at the far end. Otherwise the
      // head moves back by offset and the grid sits at the middle bound. _reAlign then rebinds the
      // items.
      if (_nHeadModelIndex == 0){
		if(scrollType == EnumScrollType.VERTICAL)
			_grid.localY = _fMinGridPos - _fCellSpaceY + padding;
		else if(scrollType == EnumScrollType.HORIZONTAL)
			_grid.localX = _fMaxGridPos + _fCellSpaceX - padding;
      } else if (_nHeadModelIndex > (_arrModels.Length - _items.Length + 2)) {
        _nHeadModelIndex = _arrModels.Length - _items.Length;

		if(scrollType == EnumScrollType.VERTICAL)
			_grid.localY = _fMaxGridPos + _fCellSpaceY - padding;
		else if(scrollType == EnumScrollType.HORIZONTAL)
			_grid.localX = _fMinGridPos - _fCellSpaceX + padding;
      } else {
        _nHeadModelIndex -= offset;

		if (scrollType == EnumScrollType.VERTICAL)
			_grid.localY = _fMinGridPos + padding;
		else if (scrollType == EnumScrollType.HORIZONTAL)
			_grid.localX = _fMaxGridPos - padding;
      }

      _reAlign();
    }//..function

    /// <summary>
    /// Rebinds each item to the model at its current modelIndex after the model contents change,
    /// and hides items whose index is out of range.
    /// </summary>
    public void sync () {
      for(int i=0; i<_nItemNums; ++i) {
        if(_arrModels.Length > _items[i].modelIndex && -1 < _items[i].modelIndex) {
          _items[i].param = _arrModels[_items[i].modelIndex];
          _items[i].display();
        } else {
          _items[i].param = null;
        }
        _items[i].gameObject.SetActive(null != _items[i].param);
      }
      _checkEmpty();
    }

    private void _checkEmpty() {
      if(null == empty)
        return;

      // The empty placeholder shows only when there are no models.
      empty.SetActive(null == _arrModels || 0 == _arrModels.Length);
    }//..function

    /// <summary>
    /// The default argument scrolls to the top; -1 keeps the current position and only refreshes
    /// the bindings.
    /// </summary>
    public void display(int nScrollIndex=0) {

      _checkEmpty();

      if(null == _itemType) {
        MonoConsole.error("item type is null");
        return;
      }

      _init();
      _fVelocity = 0f;
      if(null == _arrModels || 0 == _arrModels.Length) {
        return;
      }
      
      for(int i=0; i<_nItemNums; ++i) {
        if(_items[i].modelIndex > (_arrModels.Length - 1) || 0 > _items[i].modelIndex) {
             _items[i].gameObject.SetActive(false);
        } else {
          _items[i].gameObject.SetActive(true);
          _items[i].param = _arrModels[_items[i].modelIndex];
          // The callback is handed to items only here, not in _reAlign or sync, so items rebound
          // later keep whatever callback they already had.
          _items[i].callFromGridItem = callFromGridItem;
          _items[i].display();
        }
        
      }//..for
      
      if(-1 != nScrollIndex) {
        scroll(nScrollIndex);
      }

    }//..function


    /// <summary>
    /// Width and height are truncated to whole pixels; items without a UIWidget are skipped.
    /// </summary>
    public void SetResizeItem(Vector2 vecSize)
    {
      if(null == _items) return;

      for(int i=0; i< _items.Length; ++i)
			{
        UIWidget temp = _items[i].GetComponent<UIWidget>();
        if(null != temp)
        {
          temp.width = (int)vecSize.x;
          temp.height = (int)vecSize.y;
        }
      }
    }

    /// <summary>
    /// Runs once. It returns without setting _generated when models or the item type are missing,
    /// so a later display tries again.
    /// </summary>
    private void _init () {
      if(_generated == true) return;
      
      if(null == _arrModels || 1 > _arrModels.Length) {
        MonoConsole.warnning("data is null or length is 0");
        return;
      }

      if(null == _itemType) {
        MonoConsole.warnning("item type is null");
        return;
      }

      // NGUI clip region: x and y are the centre, z and w the size.
      _maskingArea = GetComponent<UIPanel>().baseClipRegion;
      if (scrollType == EnumScrollType.VERTICAL)  {
        _fMaskingSpace = _maskingArea.w;
        // Lines needed cover the clip plus one spare cell on each side, plus one: a clip of 600
        // with cells of 100 gives (800/100 + 1) = 9 lines, and with 2 items per line that is 18
        // items.
        _nItemNums = (int)((_fMaskingSpace + _fCellSpaceY * 2) / _fCellSpaceY + 1) * itemNumsPerLine;
      } else {
        _fMaskingSpace = _maskingArea.z;
        _nItemNums = (int)((_fMaskingSpace + _fCellSpaceX * 2) / _fCellSpaceX + 1) * itemNumsPerLine;
      }
      
      _generateItems();
      
      _generated = true;
    }//..function



    /// <summary>
    /// Each clone gets an _itemType component, is placed beside the template under the same parent,
    /// starts bound to model i and stays hidden until display.
    /// </summary>
    private void _generateItems () {

      if(null == lobbyStage) {
        MonoConsole.error("lobbyStage origin is null");
        return;
      }

      _items = new GridItemBase3[_nItemNums];

      if (scrollType == EnumScrollType.VERTICAL)
        _diffPos = ((_items.Length / itemNumsPerLine) - 1) * _fCellSpaceY / 2;
      else
        _diffPos = ((_items.Length / itemNumsPerLine) - 1) * _fCellSpaceX / 2;

      for(int i=0; i<_nItemNums; ++i) {
				_items[i] = Instantiate(lobbyStage.gameObject).AddComponent(_itemType) as GridItemBase3;
        _items[i].name = "lobbyStage_" + i;
        _items[i].transform.parent = lobbyStage.transform.parent;
        _items[i].transform.localScale = lobbyStage.transform.localScale;
        _items[i].modelIndex = i;
        _items[i].effect = BUTTON_EFFECT.NONE;
        _items[i].transform.rotation = new Quaternion(0, 0, 0, 1);

        if (scrollType == EnumScrollType.VERTICAL) {
          // Column is i % itemNumsPerLine and row is i / itemNumsPerLine; horizontal mode swaps
          // the two.
          _items[i].localX = ((i % itemNumsPerLine) * _fCellSpaceX);
          _items[i].localY = -(((i / itemNumsPerLine) * _fCellSpaceY) - _diffPos);
          _items[i].localZ = 0;
        } else {
          _items[i].localX = ((i / itemNumsPerLine) * _fCellSpaceX) - _diffPos;
          _items[i].localY = -(((i % itemNumsPerLine) * _fCellSpaceY));
          _items[i].localZ = 0;
        }
        
        _items[i].onMouseEvent += _onItemMouseEvent;
        _items[i].gameObject.SetActive(false);
      }

      // Vertical bounds are fixed at ±500. Horizontal bounds come from the line count: 9 lines
      // with a cell of 100 give 9/4*100 - 100 = 125.
      if (scrollType == EnumScrollType.VERTICAL)   {
        _fMaxGridPos = 500;
        _fMinGridPos = -_fMaxGridPos;
      } else {
        _fMaxGridPos = ((float)CMath.ceiling(_items.Length / itemNumsPerLine) / 2 / 2) * _fCellSpaceX - _fCellSpaceX;
        _fMinGridPos = -_fMaxGridPos;
      }

      // Horizontal mode starts at the same position that scroll(0) sets.
      if (scrollType == EnumScrollType.VERTICAL)
        _grid.localY = 1232;
      else
			  _grid.localX = _fMaxGridPos + _fCellSpaceX - padding;        

      _nHeadModelIndex = 0;

    }//..function




    /// <summary>
    /// On a click, reads "stage_num" from the item's model; if parsing fails the number stays 0,
    /// and the stage game still starts.
    /// </summary>
    private void _onItemMouseEvent(MouseEvent2D evt) {
      if(null != evt.target && evt.type == TouchState.MOUSE_CLICK) {
        MonoConsole.log("========================> _onItemMouseEvent ID : " + evt.target );
				int stage_num = 0;
				GridItemBase3 gridItemBase3 = evt.target as Evrera.GridItemBase3;
				string strNum = gridItemBase3.param["stage_num"].ToString();
				int.TryParse(strNum , out stage_num);
				 _oneSideStageGameStart.GameStart(stage_num, string.Empty);
      }
    }


    protected override void _onUpdate () {

      // Inertia waits while a touch is held, so dragging and coasting never move the grid in the
      // same frame.
      if (!gameObject.activeSelf || !_enable || true == _isMouseDown || null == _items || 0 == _items.Length)
        return;

      base._onUpdate();

      // Multiplying only shrinks the velocity, so it reaches zero through STATIONARY or a new
      // touch-down, which set it directly.
      if(_fVelocity != 0f) {
        _fVelocity *= _fResistance;
        
        if (scrollType == EnumScrollType.VERTICAL)
          _grid.localY += (float)_fVelocity;
        else
          _grid.localX += (float)_fVelocity;
      }//..if

      // Checked every frame, so fast inertia can recycle one line per frame.
      _handleLimitPos();

    }//..function

    /// <summary>
    /// Newest sample minus the one before: a trace ending 300, 320 gives 20. A single sample gives
    /// 0.
    /// </summary>
    private float _getMouseDelta () {
      if(null == _mouseTrace || 1 == _mouseTrace.Count) return 0;
        
      return -(_mouseTrace[_mouseTrace.Count-2] - _mouseTrace[_mouseTrace.Count-1]);
    }

    private void _recordMousePosition (float nPos) {
      if(null == _mouseTrace) _mouseTrace = new List<float>() as List<float>;
      _mouseTrace.Add(nPos);
    }
    
    /// <summary>
    /// The grid follows the pointer one to one; the bound check runs after each step.
    /// </summary>
    private void _onMouseDrag (float fDelta) {

      if (scrollType == EnumScrollType.VERTICAL)
        _grid.localY += fDelta;
      else
        _grid.localX += fDelta;
      
      _handleLimitPos();
      
    }//..function

    /// <summary>
    /// Every item goes into the pool. Each slot first takes an item already bound to its model, so
    /// that item keeps its display; the remaining slots take the pool's first item and rebind it.
    /// In vertical mode columns are centred: with 3 per line and cells of 100, x is -100, 0 and
    /// 100.
    /// </summary>
    private void _reAlign () {
      if(null == _itemPool) _itemPool = new List<GridItemBase3>() as List<GridItemBase3>;
      
      for(int i=0; i<_itemPool.Count; ++i) {
        _itemPool[i] = null;
      }
      _itemPool.Clear();
      
		if(null == _items)
			return;
		
      for(int i=0; i<_items.Length; ++i) {
        _itemPool.Add(_items[i]);
        _items[i] = null;
      }

      for(int i=0; i<_items.Length; ++i) {
        _items[i] = _pullFromExist(_nHeadModelIndex+i);

      }
      
      for(int i=0; i<_items.Length; ++i) {
        if(null == _items[i]) {
          _items[i] = _pullAsNewItem(_nHeadModelIndex+i);
        }

        if (scrollType == EnumScrollType.VERTICAL)
        {
          _items[i].localX = 0.5f * _fCellSpaceX * -(itemNumsPerLine - 1) +  ((i % itemNumsPerLine) * _fCellSpaceX);
          _items[i].localY = -(((i / itemNumsPerLine) * _fCellSpaceY) - _diffPos);
          _items[i].localZ = 0;
        }
        else
        {
          _items[i].localX = (i / itemNumsPerLine) * _fCellSpaceX - _diffPos;
          _items[i].localY = -((i % itemNumsPerLine) * _fCellSpaceY);
          _items[i].localZ = 0;
        }
      }

    }//..function

    /// <summary>
    /// Returns the first pooled item bound to the index and removes it from the pool, or null when
    /// none matches.
    /// </summary>
    private GridItemBase3 _pullFromExist (int nModelIndex) {
      GridItemBase3 item = null;
      
      for(int i=0; i<_itemPool.Count; ++i) {
        if(null == _itemPool[i] || nModelIndex != _itemPool[i].modelIndex) continue;
        item = _itemPool[i];
        _itemPool.Remove(_itemPool[i]);
        break;
      }

      return item;
    }//..function

    /// <summary>
    /// The pool starts with exactly as many items as there are slots, and each slot takes one, so
    /// index 0 always exists here. An index outside the models leaves the item hidden with no
    /// model.
    /// </summary>
    private GridItemBase3 _pullAsNewItem (int nModelIndex) {
      GridItemBase3 item = null;

      item = _itemPool[0];

      item.modelIndex = nModelIndex;

      if(_arrModels.Length > item.modelIndex && -1 < item.modelIndex) {
        item.param = _arrModels[item.modelIndex];
        item.display();
      } else {
        item.param = null;
      }

      _itemPool.RemoveAt(0);

      item.gameObject.SetActive(null != item.param);
      return item;
    }//..function

    /// <summary>
    /// -1 means move forward one line (vertical: moving up past the max; horizontal: moving left
    /// past the min), 1 means move back, and 0 means stay inside the bounds.
    /// </summary>
    private int _checkLimitPos () {
      if (scrollType == EnumScrollType.VERTICAL)  {
        if (_fDelta > 0 && _grid.localY > _fMaxGridPos) {
          return -1;
  
        } else if (_fDelta < 0 && _grid.localY < _fMinGridPos) {
          return 1;
        }
      }
      else  // horizontal
      {
        if (_fDelta < 0 && _grid.localX < _fMinGridPos) {
          return -1;
  
        } else if (_fDelta > 0 && _grid.localX > _fMaxGridPos) {
          return 1;
        }
      }


      return 0;
    }

    private void _handleLimitPos () {
      switch(_checkLimitPos()) {
        case -1:
          _nHeadModelIndex+=itemNumsPerLine;
          // Undoes the step when the last slot would pass the last model: with 20 models and 9
          // items, head 12 gives 12+8 = 20 > 19, so it returns to 11 and the grid is clamped at
          // the end position.
          if((_arrModels.Length-1) < (_nHeadModelIndex) + (_items.Length-1)) {
            _nHeadModelIndex-=itemNumsPerLine;

            if ((scrollType == EnumScrollType.VERTICAL) && _grid.localY > _fMaxGridPos + _fCellSpaceY - padding) {
              _grid.localY = _fMaxGridPos + _fCellSpaceY - padding;
            } else {
              if (scrollType == EnumScrollType.HORIZONTAL && _grid.localX < _fMinGridPos - _fCellSpaceX + padding) {
                _grid.localX = _fMinGridPos - _fCellSpaceX + padding;
              }
            }

          } else {
            // Snapping one cell back from the bound while the items shift one line leaves the
            // visible content where it was.
            if (scrollType == EnumScrollType.VERTICAL)
              _grid.localY = _fMaxGridPos - _fCellSpaceY;
            else
              _grid.localX = _fCellSpaceX - _fMaxGridPos;
            
            _reAlign();
          }
          break;
          
        case 1:
          _nHeadModelIndex-=itemNumsPerLine;
          // At the first model the grid is only clamped to the start position, with no rebinding.
          if(0 > _nHeadModelIndex)  {
            _nHeadModelIndex = 0;

            if (scrollType == EnumScrollType.VERTICAL && _grid.localY < _fMinGridPos - _fCellSpaceY + padding) {
              _grid.localY = _fMinGridPos - _fCellSpaceY + padding;
            } else if (scrollType == EnumScrollType.HORIZONTAL && _grid.localX > _fMaxGridPos + _fCellSpaceX - padding) {
              _grid.localX = _fMaxGridPos + _fCellSpaceX - padding;
            }
					
          } else {
            if (scrollType == EnumScrollType.VERTICAL)
              _grid.localY = -_fMaxGridPos + _fCellSpaceY;
            else
              _grid.localX = -_fCellSpaceX + _fMaxGridPos;

            _reAlign();
          }
          break;
      }
    }//..function
    

    /// <summary>
    /// Computes the left-top, right-top and left-bottom corners of the clip region, offset by the
    /// panel's viewport position scaled to GameConfig.screeSize. It needs _camera from _onAwake and
    /// _maskingArea from _init.
    /// </summary>
    public void setValidScrollArea () {
      Vector3 posUI = _camera.WorldToViewportPoint(transform.position);
      
      _scrollAreaLT = new Vector2(
        _maskingArea.x - (_maskingArea.z / 2) + posUI.x * GameConfig.screeSize.x,
        _maskingArea.y + (_maskingArea.w / 2) + posUI.y * GameConfig.screeSize.y
      );

       _scrollAreaRT = new Vector2(
        _maskingArea.x + (_maskingArea.z / 2) + posUI.x * GameConfig.screeSize.x,
        _maskingArea.y + (_maskingArea.w / 2) + posUI.y * GameConfig.screeSize.y
      );

       _scrollAreaLB = new Vector2(
        _maskingArea.x - (_maskingArea.z / 2) + posUI.x * GameConfig.screeSize.x,
        _maskingArea.y  - (_maskingArea.w / 2) + posUI.y * GameConfig.screeSize.y
      );

     

    }//..function
    


    private void _onMouseEvent (MouseEvent3D evt) {
      if( false == _initialized )
        return;
		{
			switch(evt.type) {
				case TouchState.MOUSE_UP:
				{
					_isMouseDown = false;
					
					if(false == _enable) break;
					// Release velocity is the last pointer step times 1.1, and _onUpdate then
					// shrinks it each frame.
					_fVelocity = _getMouseDelta() * 1.1f;

					break;
				}
					
				case TouchState.STATIONARY:
				{
					_fDelta = 0;
					_fVelocity = 0;
					
					if(null != _mouseTrace) {
						_mouseTrace.Clear();
						_mouseTrace = null;
					}
					
					break;
				}
					
				case TouchState.MOUSE_DOWN:
				{
					_isMouseDown = true;

					// Scrolling is enabled only for the current container, with items generated
					// and enough models: 9 items with one per line need at least 7 models.
					if(mother != MonoContainerManager.instance.current() || gameObject.activeSelf == false || null == _grid || null == _items || null == _arrModels || _arrModels.Length < _items.Length - (2 * itemNumsPerLine)) {
						_enable = false;
					} else {
						_enable = true;

						// Stops any running tween on the grid so it does not fight the drag.
						_grid.transform.DOKill(false);
						_prevMouseCoords = evt.coordsPixel;
						_fVelocity = 0;
						
						if(null != _mouseTrace) {
							_mouseTrace.Clear();
							_mouseTrace = null;
						}

						if (scrollType == EnumScrollType.VERTICAL)
							_recordMousePosition(evt.coordsPixel.y);
						else
							_recordMousePosition(evt.coordsPixel.x);
					}
					
					break;
				}
					
				case TouchState.TOUCH_AND_MOVED:
				{
					if(false == _enable) break;

					if (scrollType == EnumScrollType.VERTICAL)
						_fDelta = evt.coordsPixel.y-_prevMouseCoords.y;
					else
						_fDelta = evt.coordsPixel.x-_prevMouseCoords.x;

					_onMouseDrag(_fDelta);
			
					if (scrollType == EnumScrollType.VERTICAL)
						_recordMousePosition(evt.coordsPixel.y);
					else
						_recordMousePosition(evt.coordsPixel.x);

					_prevMouseCoords = evt.coordsPixel;
					break;
				}
			}//..switch
		}

	}//..eventHandler
  }//..class
}//..namespace
