/*
 * Shows a long BaseModel array in an NGUI clipped panel using a fixed set of recycled item
 * objects. After itemType and setModels are set, display builds the items once, binds each to a
 * model and calls scroll to position the list. Touch events from MonoTouch drag the child "grid"
 * along one axis, and on release the last step becomes a velocity that _onUpdate decays by the
 * resistance factor. Whenever the grid passes _fMinGridPos or _fMaxGridPos, _handleLimitPos moves
 * the head model index by one line, jumps the grid back one cell and calls _reAlign to reassign
 * models to the fixed slots, so the content looks continuous. reset tears everything down so that
 * the next display rebuilds it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Evrera.Net;

namespace Evrera
{
	public class EndlessScrollView2 : MonoObject
	{
		public enum EnumScrollType
		{
			VERTICAL,
		    HORIZONTAL,
		}

		public ButtonForNGUI.__onMouseEvent onMouseEventItem;
		public EnumScrollType scrollType;
		/// <summary>
		/// Handed in display to each item that is bound to a model.
		/// </summary>
		public GridItemBase2.__callback callFromGridItem;
		public float springDuration = 0.3f;
		/// <summary>
		/// Items per line across the scroll axis; counts and positions below divide by it as
		/// integers, so it must not be 0.
		/// </summary>
		public int itemNumsPerLine = 1;
		/// <summary>
		/// Shifts the grid's resting positions at the first and last model, which otherwise sit one
		/// cell beyond _fMinGridPos/_fMaxGridPos.
		/// </summary>
		public float padding;
		public Transform itemOrigin;
		public GameObject empty;

		/// <summary>
		/// Slots in display order; after _reAlign, slot i shows model _nHeadModelIndex + i and sits
		/// at a position that depends on i alone.
		/// </summary>
		protected GridItemBase2 [] _items = null;
		protected BaseModel [] _arrModels = null;

		/// <summary>
		/// Scratch list that _reAlign uses to hand items back out to slots.
		/// </summary>
		private List<GridItemBase2> _itemPool = null;
		/// <summary>
		/// Velocity multiplier applied on each update after a release; at 0.85 a velocity of 22
		/// becomes 18.7, then about 15.9.
		/// </summary>
		protected float _fResistance = 0.85f;
		private float _fCellSpaceY = 100f;
		private float _fCellSpaceX = 100f;
		private bool _generated = false;
		private bool _initialized = false;
		/// <summary>
		/// Slot count computed by _init from the clip size; the number of item objects stays fixed
		/// until reset.
		/// </summary>
		private int _nItemNums = default(int);
		private int _nHeadModelIndex = default(int);
		/// <summary>
		/// Last drag step along the scroll axis. Its sign tells _checkLimitPos which bound to test,
		/// and it keeps that value during inertia until STATIONARY zeroes it.
		/// </summary>
		private float _fDelta = default(float);
		/// <summary>
		/// Pointer positions along the axis since the last MOUSE_DOWN; only the last two feed the
		/// release velocity.
		/// </summary>
		private List<float> _mouseTrace = default(List<float>);
		private float _fMaskingSpace = default(float);
		private float _fVelocity = default(float);
		/// <summary>
		/// Grid offsets past which the list shifts by one line of models; _generateItems sets them
		/// as mirror values.
		/// </summary>
		private float _fMinGridPos = default(float);
		private float _fMaxGridPos = default(float);
		private Type _itemType = null;
		private Camera _camera = null;
		private Vector2 _prevMouseCoords = default(Vector2);
		private Vector2 _scrollAreaLT = default(Vector2);
		private Vector2 _scrollAreaLB = default(Vector2);
		private Vector2 _scrollAreaRT = default(Vector2);
		/// <summary>
		/// Clip region of the panel as NGUI's baseClipRegion holds it: centre in x and y, size in z
		/// and w.
		/// </summary>
		private Vector4 _maskingArea = default(Vector4);
		private MonoObject _grid = null;
		private int _maxScrollIndex = default(int);
		private int _nScrollIndex = default(int);
		/// <summary>
		/// Set on each press by MOUSE_DOWN; while it is false, neither drag, release velocity nor
		/// _onUpdate moves the grid.
		/// </summary>
		private bool _enable = default(bool);
		/// <summary>
		/// Offset that centres the slot lines on the grid; SetDiffPos can also set it.
		/// </summary>
		private float _diffPos = default(float);
		private bool _isMouseDown = default(bool);
		/// <summary>
		/// When true, drag moves are ignored, although a press still stops any inertia.
		/// </summary>
		private bool _fixedScroll = false;
		private float _addVelocity = 0f;

		public float cellSpaceX {
			get{ return _fCellSpaceX;}
			set{ _fCellSpaceX = value;}
		}

		public float cellSpaceY {
			get{ return _fCellSpaceY;}
			set{ _fCellSpaceY = value;}
		}

		public int sortingOrder {get{ return GetComponent<UIPanel>().sortingOrder;}}

		public bool FixedScroll {
			get{ return _fixedScroll;}
			set{ _fixedScroll = value;}
		}

		public float AddVelocity {
			get{ return _addVelocity;}
			set{ _addVelocity = value;}
		}

		protected override void _onAwake ()
		{
			// _initialized prevents a second subscription to MonoTouch if awake runs again.
			if(_initialized)return;

			base._onAwake ();

			if(null == _itemPool)
			{
				_itemPool = new List<GridItemBase2>();
			}
			
			if(null != mother && null != mother.GetComponent<UIPanel>())
			{
				// Draws this panel 30 depth steps above the parent's panel.
				GetComponent<UIPanel>().depth = mother.GetComponent<UIPanel>().depth + 30;
			}

			_camera = Finder.findHostCamera(transform);
			_grid = Finder.findChild<MonoObject>(transform, "grid");
			
			if(null == itemOrigin)
			{
				// A null itemOrigin is looked up under the grid, so a child named "grid" must
				// exist here.
				itemOrigin = Finder.findChild(_grid.transform, "itemOrigin");
			}
			
			// The host camera becomes MonoTouch's camera only if none is set yet, so an earlier
			// camera wins.
			if(null == MonoTouch.instance.getCamera())
			{
				MonoTouch.instance.setCamera(_camera);
			}
			MonoTouch.instance.onMouseEvent += _onMouseEvent;

			_initialized = true;
		}

		protected override void _onDestroy ()
		{
			// Skips the unsubscribe once MonoTouch is no longer alive.
			if(MonoTouch.isAlive)
			{
				MonoTouch.instance.onMouseEvent -= _onMouseEvent;
			}
		}

		public float resistance
		{
			set{ _fResistance = value;}
		}

		public Type itemType
		{
			set{ _itemType = value;}
		}
		
		/// <summary>
		/// Returns to an ungenerated state: grid at 0 on its axis, every slot and pooled item
		/// destroyed at once, models dropped and _generated cleared, so the next display calls
		/// _generateItems again with the current clip and cell sizes.
		/// </summary>
		public void reset()
		{
			_fVelocity = 0;
			_fDelta = 0f;
			
			if(_grid != null)
			{
				if(scrollType == EnumScrollType.VERTICAL)
				{
					_grid.localY = 0f;
				}
				else
				{
					_grid.localX = 0f;
				}
			}
			_nHeadModelIndex = 0;

			if(_items != null)
			{
				for(int i=0; i<_items.Length; i++)
				{
					if(null == _items[i])continue;
					_items[i].param = null;
					UnityEngine.GameObject.DestroyImmediate(_items[i].gameObject);
					_items[i] = null;
				}
				_items.Initialize();
				_items = null;
			}
			
			if(_itemPool != null)
			{
				for(int i=0; i<_itemPool.Count; i++)
				{
					if(null == _itemPool[i])continue;
					_itemPool[i].param = null;
					UnityEngine.GameObject.DestroyImmediate(_itemPool[i].gameObject);
					_itemPool[i] = null;
				}
				_itemPool.Clear();
				_itemPool = null;
			}
			
			if(_arrModels != null)
			{
				_arrModels = null;
			}
			
			_generated = false;
		}

		/// <summary>
		/// Replaces the slot-centring offset that _reAlign uses; _generateItems overwrites it when
		/// the items are next built.
		/// </summary>
		public void SetDiffPos (int pos)
		{
			_diffPos = (float)pos;
		}

		public void setModels(BaseModel [] arr)
		{
			// Entries of the array held before are set to null in place before the new one is
			// kept, unless the same array is passed again.
			if(_arrModels != null && _arrModels != arr)
			{
				for(int i=0; i<_arrModels.Length; i++)
				{
					_arrModels[i] = null;
				}
				_arrModels.Initialize();
				_arrModels = null;
			}
			
			_arrModels = arr;
		}
		
		public void setModels(List<BaseModel> list)
		{
			// Passes a fresh copy, so clearing the previous array on a later call never touches
			// the caller's list.
			setModels(list.ToArray());
		}

		public int scrollIndex
		{
			get{ return _nScrollIndex;}
		}

		/// <summary>
		/// Jumps to a line index by choosing a head model and grid offset, then calling _reAlign to
		/// rebind the slots. Index 0 rests at the start, indices near the end clamp to the last
		/// full window, and anything else puts the head diff items before the requested model.
		/// </summary>
		public void scroll(int nScroll)
		{
			if(_items == null || _items.Length == 0)return;

			// Visible lines are the clip length over the cell size along the scroll axis per item
			// on a line; e.g. 500 / (100 / 1) = 5.
			int maxLine = (int)(_fMaskingSpace/((scrollType == EnumScrollType.VERTICAL ? _fCellSpaceY : _fCellSpaceX)/itemNumsPerLine));
			_nScrollIndex = nScroll;

			// _nScrollIndex is clamped to 0..models - maxLine, but the head below is computed from
			// the requested nScroll.
			if(0 > _nScrollIndex)_nScrollIndex = 0;
			else if(_nScrollIndex > (_arrModels.Length-maxLine))
				_nScrollIndex = (_arrModels.Length-maxLine);

			_nHeadModelIndex = nScroll*itemNumsPerLine;
			
			if(0 > _nHeadModelIndex)_nHeadModelIndex = 0;

			// Spare slots on each side of the visible ones; 8 slots and 5 visible lines give (8 -
			// 5) / 2 = 1.
			int diff = (_items.Length-maxLine)/2;

			if(_nHeadModelIndex == 0)
			{
				if(scrollType == EnumScrollType.VERTICAL)
				{
					_grid.localY = (_fMinGridPos) - _fCellSpaceY + padding;
				}
				else if(scrollType == EnumScrollType.HORIZONTAL)
				{
					_grid.localX = (_fMaxGridPos) + _fCellSpaceX - padding;
				}
			}
			else if(_nHeadModelIndex > (_arrModels.Length-_items.Length+2))
			{
				_nHeadModelIndex = (_arrModels.Length-_items.Length);

				if(scrollType == EnumScrollType.VERTICAL)
				{
					_grid.localY = (_fMaxGridPos) + _fCellSpaceY - padding;
				}
				else if(scrollType == EnumScrollType.HORIZONTAL)
				{
					_grid.localX = (_fMinGridPos) - _fCellSpaceX + padding;
				}
			}
			else
			{
				// scroll(10), with one item per line and diff 1, gives head 9, so model 10 lands
				// in the second slot.
				_nHeadModelIndex -= diff;

				if(scrollType == EnumScrollType.VERTICAL)
				{
					_grid.localY = (_fMinGridPos) + padding;
				}
				else if(scrollType == EnumScrollType.HORIZONTAL)
				{
					_grid.localX = (_fMaxGridPos) - padding;
				}
			}
			_reAlign();
		}
		
		/// <summary>
		/// Rebinds every slot to the current array by its modelIndex without moving the grid, and
		/// hides slots whose index is out of range. Items must already be generated, since this
		/// indexes _items up to _nItemNums.
		/// </summary>
		public void sync()
		{
			for(int i=0; i<_nItemNums; i++)
			{
				if(_arrModels.Length > _items[i].modelIndex && -1 < _items[i].modelIndex)
				{
					_items[i].param = _arrModels[_items[i].modelIndex];
					_items[i].display();
				}
				else
				{
					_items[i].param = null;
				}
				_items[i].gameObject.SetActive(null != _items[i].param);
			}
			
			_checkEmpty();
		}
		
		private void _checkEmpty()
		{
			if(null == empty)return;
			
			empty.SetActive(null == _arrModels || 0 == _arrModels.Length);
		}
		
		public void display(int nScrollIndex = 0)
		{
			// The empty marker is updated first so it changes even when the steps below return
			// early.
			_checkEmpty();
			
			if(null == _itemType)
			{
				MonoConsole.error("item type is null");
				return;
			}

			_init();
			_fVelocity = 0;
			
			if(_arrModels == null || _arrModels.Length == 0)
			{
				return;
			}
			
			for(int i=0; i<_nItemNums; i++)
			{
				// Slots whose modelIndex lies past the array, when there are fewer models than
				// slots, stay hidden.
				if(_items[i].modelIndex > _arrModels.Length-1 || 0 > _items[i].modelIndex)
				{
					_items[i].gameObject.SetActive(false);
					continue;
				}
				_items[i].gameObject.SetActive(true);
				_items[i].param = _arrModels[_items[i].modelIndex];
				_items[i].callFromGridItem = callFromGridItem;
				_items[i].display();
			}

			// Passing -1 skips scroll, leaving the grid and head index where they are.
			if(nScrollIndex != -1)
			{
				scroll(nScrollIndex);
			}
		}
		
		/// <summary>
		/// Sets width and height, truncated to int, on each slot's UIWidget; does nothing before
		/// the items exist.
		/// </summary>
		public void SetResizeItem(Vector2 vecSize)
		{
			if(_items == null)return;

			for(int i=0; i<_items.Length; i++)
			{
				UIWidget widget = _items[i].GetComponent<UIWidget>();
				if(widget != null)
				{
					widget.width = (int)vecSize.x;
					widget.height = (int)vecSize.y;
				}
			}
		}

		/// <summary>
		/// Runs once until reset. The slot count covers the clip length plus two cells, plus one
		/// line: clip height 500, cell 100 and one item per line give (500 + 200) / 100 + 1 = 8
		/// slots, or 16 with two per line.
		/// </summary>
		private void _init()
		{
			if(_generated)return;
			
			if(_arrModels == null || 1 > _arrModels.Length)
			{
				MonoConsole.warnning("data is null or length is 0");
				return;
			}
			else if(null == _itemType)
			{
				MonoConsole.warnning("item type is null");
				return;
			}

			_maskingArea = GetComponent<UIPanel>().baseClipRegion;

			if(scrollType == EnumScrollType.VERTICAL)
			{
				_fMaskingSpace = _maskingArea.w;
				_nItemNums = (int)((_fMaskingSpace + (_fCellSpaceY*2))/_fCellSpaceY + 1)*itemNumsPerLine;
			}
			else
			{
				_fMaskingSpace = _maskingArea.z;
				_nItemNums = (int)((_fMaskingSpace + (_fCellSpaceX*2))/_fCellSpaceX + 1)*itemNumsPerLine;
			}
			
			_generateItems();
			_generated = true;
		}
		
		/// <summary>
		/// Converts the panel's viewport position to screen units through GameConfig.screeSize and
		/// adds the clip centre and half sizes. _scrollAreaLT takes x minus half z and y plus half
		/// w, _scrollAreaRT takes x plus half z, and _scrollAreaLB takes y minus half w. Needs
		/// _camera and _maskingArea already set.
		/// </summary>
		public void setValidScrollArea()
		{
			Vector3 vecScreen = _camera.WorldToViewportPoint(transform.position);
			
			_scrollAreaLT = new Vector2((_maskingArea.x - (_maskingArea.z/2f)) + (vecScreen.x*Game.GameConfig.screeSize.x), (_maskingArea.y + (_maskingArea.w/2f)) + (vecScreen.y*Game.GameConfig.screeSize.y));
			_scrollAreaRT = new Vector2((_maskingArea.x + (_maskingArea.z/2f)) + (vecScreen.x*Game.GameConfig.screeSize.x), (_maskingArea.y + (_maskingArea.w/2f)) + (vecScreen.y*Game.GameConfig.screeSize.y));
			_scrollAreaLB = new Vector2((_maskingArea.x - (_maskingArea.z/2f)) + (vecScreen.x*Game.GameConfig.screeSize.x), (_maskingArea.y - (_maskingArea.w/2f)) + (vecScreen.y*Game.GameConfig.screeSize.y));
		}
		
		/// <summary>
		/// Clones itemOrigin once per slot under the same parent, adds _itemType to each clone and
		/// lays them out by slot. Each clone's modelIndex starts equal to its slot index, and it
		/// stays inactive until display binds it.
		/// </summary>
		private void _generateItems()
		{
			if(null == itemOrigin)
			{
				MonoConsole.error("item origin is null");
				return;
			}
			
			_items = new GridItemBase2[_nItemNums];

			if(scrollType == EnumScrollType.VERTICAL)
			{
				// Centres the lines on the grid: 8 lines of 100 give (8 - 1) * 100 / 2 = 350, so
				// slot 0 sits at y 350 and slot 7 at -350.
				_diffPos = ((_items.Length/itemNumsPerLine)-1)*_fCellSpaceY/2f;
			}
			else
			{
				_diffPos = ((_items.Length/itemNumsPerLine)-1)*_fCellSpaceX/2f;
			}

			for(int i=0; i<_nItemNums; i++)
			{
				_items[i] = UnityEngine.GameObject.Instantiate(itemOrigin.gameObject).AddComponent(_itemType) as GridItemBase2;
				_items[i].effect = BUTTON_EFFECT.NONE;
				_items[i].modelIndex = i;
				_items[i].name = "item_"+i;
				_items[i].transform.parent = (itemOrigin.transform.parent);
				_items[i].transform.localScale = (itemOrigin.transform.localScale);
				_items[i].transform.rotation = new Quaternion(0f, 0f, 0f, 1f);

				if(scrollType == EnumScrollType.VERTICAL)
				{
					_items[i].localX = (i%itemNumsPerLine)*_fCellSpaceX;
					_items[i].localY	= -((i/itemNumsPerLine)*_fCellSpaceY - _diffPos);
					_items[i].localZ	= 0f;
				}
				else
				{
					_items[i].localX = (i/itemNumsPerLine)*_fCellSpaceX - _diffPos;
					_items[i].localY	= -((i%itemNumsPerLine)*_fCellSpaceY);
					_items[i].localZ	= 0f;
				}

				_items[i].onMouseEvent += _onItemMouseEvent;
				
				_items[i].gameObject.SetActive(false);
			}

			if(scrollType == EnumScrollType.VERTICAL)
			{
				// The bound is a quarter of the line count in cells, minus one cell. With 8 lines
				// of 100: 8 / 2 / 2 * 100 - 100 = 100, so the minimum is -100. Vertical lists
				// raise a result of 0, as with 4 lines, to one cell.
				_fMaxGridPos = ((float)CMath.ceiling(_items.Length/itemNumsPerLine))/2f/2f*_fCellSpaceY - _fCellSpaceY;
				if(_fMaxGridPos == 0)_fMaxGridPos = _fCellSpaceY;

				_fMinGridPos = -_fMaxGridPos;
			}
			else
			{
				_fMaxGridPos = ((float)CMath.ceiling(_items.Length/itemNumsPerLine))/2f/2f*_fCellSpaceX - _fCellSpaceX;
				_fMinGridPos = -_fMaxGridPos;
			}

			// Start position is one cell beyond the lower bound plus padding, e.g. -100 - 100 +
			// padding; horizontal lists mirror this on x.
			if(scrollType == EnumScrollType.VERTICAL)
			{
				_grid.localY = (_fMinGridPos) - _fCellSpaceY + padding;
			}
			else
			{
				_grid.localX = (_fMaxGridPos) + _fCellSpaceX - padding;
			}

			_nHeadModelIndex = 0;
		}

		private void _onItemMouseEvent(MouseEvent2D evt)
		{
			if(onMouseEventItem != null)
				onMouseEventItem(evt);
		}

		/// <summary>
		/// Inertia: while the view is enabled and not pressed, each update multiplies the velocity
		/// by the resistance before adding it to the grid. It then checks the bounds, so recycling
		/// also happens during the glide.
		/// </summary>
		protected override void _onUpdate()
		{
			if(!gameObject.activeSelf || !_enable || _isMouseDown || _items == null || _items.Length == 0)
			{
				return;
			}
			
			base._onUpdate();

			if(!_fVelocity.Equals(0))
			{
				_fVelocity *= _fResistance;
			
				if(scrollType == EnumScrollType.VERTICAL)
				{
					_grid.localY += _fVelocity;
				}
				else
				{
					_grid.localX += _fVelocity;
				}
			}

			_handleLimitPos();
		}

		/// <summary>
		/// Last recorded position minus the one before it, so a trace of 300, 320 gives 20; returns
		/// 0 when only the press position is recorded.
		/// </summary>
		private float _getMouseDelta()
		{
			if(_mouseTrace == null || _mouseTrace.Count == 1)
			{
				return 0f;
			}

			return -(_mouseTrace[_mouseTrace.Count-2] - _mouseTrace[_mouseTrace.Count-1]);
		}

		private void _recordMousePosition(float nPos)
		{
			if(_mouseTrace == null)
			{
				_mouseTrace = new List<float>();
			}

			_mouseTrace.Add(nPos);
		}

		/// <summary>
		/// Moves the grid by the drag step and checks the bounds, so each call shifts the list by
		/// at most one line.
		/// </summary>
		private void _onMouseDrag (float fDelta)
		{
			if(scrollType == EnumScrollType.VERTICAL)
			{
				_grid.localY += fDelta;
			}
			else
			{
				_grid.localX += fDelta;
			}

			_handleLimitPos();
		}

		/// <summary>
		/// All items go into the pool first. One pass gives each slot the item already showing its
		/// model, so that item keeps its content without a display call. A second pass fills the
		/// remaining slots with leftover items, rebound and displayed. Positions then depend only
		/// on the slot index, so a head shift plus the grid jump leaves the content looking
		/// unmoved.
		/// </summary>
		private void _reAlign()
		{
			if(_itemPool == null)
			{
				_itemPool = new List<GridItemBase2>();
			}

			for(int i=0; i<_itemPool.Count; i++)
			{
				_itemPool[i] = null;
			}
			_itemPool.Clear();

			if(_items == null)
			{
				return;
			}

			for(int i=0; i<_items.Length; i++)
			{
				_itemPool.Add(_items[i]);
				_items[i] = null;
			}

			for(int i=0; i<_items.Length; i++)
			{
				_items[i] = _pullFromExist(_nHeadModelIndex+i);
			}

			for(int i=0; i<_items.Length; i++)
			{
				// The pool holds exactly the items the first pass left unused, one per empty slot,
				// so _pullAsNewItem always finds an entry.
				if(null == _items[i])_items[i] = _pullAsNewItem(_nHeadModelIndex+i);
				
				if(scrollType == EnumScrollType.VERTICAL)
				{
					// Vertical lines are centred on x: three items per line at 100 give -100, 0
					// and 100, whereas _generateItems places them from 0 until the first _reAlign.
					_items[i].localX = -(0.5f*_fCellSpaceX)*(itemNumsPerLine-1) + (i%itemNumsPerLine)*_fCellSpaceX;
					_items[i].localY	= -((i/itemNumsPerLine)*_fCellSpaceY - _diffPos);
					_items[i].localZ	= 0f;
				}
				else
				{
					_items[i].localX = (i/itemNumsPerLine)*_fCellSpaceX - _diffPos;
					_items[i].localY	= -((i%itemNumsPerLine)*_fCellSpaceY);
					_items[i].localZ	= 0f;
				}
			}
		}

		/// <summary>
		/// Returns the first pooled item whose modelIndex matches and removes it from the pool, or
		/// null when none matches.
		/// </summary>
		private GridItemBase2 _pullFromExist(int nModelIndex)
		{
			GridItemBase2 item = null;
			
			for(int i=0; i<_itemPool.Count; i++)
			{
				if(null == _itemPool[i] || nModelIndex != _itemPool[i].modelIndex)continue;
				
				item = _itemPool[i];
				
				_itemPool.Remove(_itemPool[i]);
				break;
			}
			
			return item;
		}
		
		/// <summary>
		/// Takes the first pooled item, points it at nModelIndex and displays it, or clears and
		/// hides it when the index is outside the array.
		/// </summary>
		private GridItemBase2 _pullAsNewItem(int nModelIndex)
		{
			GridItemBase2 item = null;
			
			item = _itemPool[0];
			
			item.modelIndex = nModelIndex;
			
			if(_arrModels.Length > item.modelIndex && -1 < item.modelIndex)
			{
				item.param = _arrModels[item.modelIndex];
				item.display();
			}
			else
			{
				item.param = null;
			}
			_itemPool.RemoveAt(0);
			item.gameObject.SetActive(null != item.param);
			
			return item;
		}

		/// <summary>
		/// -1 means the grid has overrun toward later models, 1 toward earlier ones, and 0 neither.
		/// The drag sign must agree with the overrun, so a grid that is out of bounds but moving
		/// back is left alone. Horizontal lists test the opposite sign and bound.
		/// </summary>
		private int _checkLimitPos()
		{
			if(scrollType == EnumScrollType.VERTICAL)
			{
				if(_fDelta > 0 && _grid.localY > _fMaxGridPos)
				{
					return -1;
				}
				else if(_fDelta < 0 && _grid.localY < _fMinGridPos)
				{
					return 1;
				}
				return 0;
			}
			else
			{			
				if(_fDelta < 0 && _grid.localX < _fMinGridPos)
				{
					return -1;
				}
				else if(_fDelta > 0 && _grid.localX > _fMaxGridPos)
				{
					return 1;
				}
				return 0;
			}
		}

		private void _handleLimitPos()
		{
			switch(_checkLimitPos())
			{
				case -1:
				{
					_nHeadModelIndex += itemNumsPerLine;
					
					// The end check rounds the model count up to whole lines. With 10 models, one
					// per line and 8 slots, the last index is 9, so head 3 (3 + 8 - 1 = 10) is
					// undone and the head stays at 2, with the grid held one cell past the bound
					// minus padding.
					if(((_arrModels.Length+itemNumsPerLine-1)/itemNumsPerLine*itemNumsPerLine-1) < _nHeadModelIndex+_items.Length-1)
					{
						_nHeadModelIndex -= itemNumsPerLine;

						if(scrollType == EnumScrollType.VERTICAL && _grid.localY > (_fMaxGridPos + _fCellSpaceY - padding))
						{
							_grid.localY = (_fMaxGridPos + _fCellSpaceY - padding);
						}
						else if(scrollType == EnumScrollType.HORIZONTAL && _grid.localX < (_fMinGridPos - _fCellSpaceX + padding))
						{
							_grid.localX = (_fMinGridPos - _fCellSpaceX + padding);
						}
					}
					else
					{
						if(scrollType == EnumScrollType.VERTICAL)
						{
							// Jumps back one cell, from just over 100 to 0 in the 8-line example,
							// because the slots now show one line further on.
							_grid.localY = _fMaxGridPos - _fCellSpaceY;
						}
						else
						{
							_grid.localX = _fCellSpaceX - _fMaxGridPos;
						}
						_reAlign();
					}
				}
				break;
				
				case 1:
				{
					_nHeadModelIndex -= itemNumsPerLine;
					
					if(0 > _nHeadModelIndex)
					{
						// The head stops at 0 and the grid is held at its start position.
						_nHeadModelIndex = 0;

						if(scrollType == EnumScrollType.VERTICAL && _grid.localY < (_fMinGridPos - _fCellSpaceY + padding))
						{
							_grid.localY = (_fMinGridPos - _fCellSpaceY + padding);
						}
						else if(scrollType == EnumScrollType.HORIZONTAL && _grid.localX > (_fMaxGridPos + _fCellSpaceX - padding))
						{
							_grid.localX = (_fMaxGridPos + _fCellSpaceX - padding);
						}
					}
					else
					{
						
						if(scrollType == EnumScrollType.VERTICAL)
						{
							// Mirror jump, from just under -100 to 0.
							_grid.localY = -_fMaxGridPos + _fCellSpaceY;
						}
						else
						{
							_grid.localX = -_fCellSpaceX + _fMaxGridPos;
						}
						_reAlign();
					}
				}
				break;
			}
		}

		private void _onMouseEvent (MouseEvent3D evt)
		{
			// Ignores events until _onAwake has finished; this handler does not check where the
			// press lands.
			if(!_initialized)return;

			switch(evt.type)
			{
				case TouchState.MOUSE_UP:
				{
					_isMouseDown = false;
					
					if(!_enable)break;
					
					// Release turns the last pointer step into inertia scaled by 1.1, so a last
					// step of 20 gives 22.
					_fVelocity = _getMouseDelta() * 1.1f;
				}
				break;
				
				case TouchState.STATIONARY:
				{
					// A held pointer drops both direction and speed, so no line shift happens
					// until the next move sets _fDelta again.
					_fDelta = 0f;
					_fVelocity = 0f;

					if(_mouseTrace != null)
					{
						_mouseTrace.Clear();
						_mouseTrace = null;
					}
				}
				break;
				
				case TouchState.MOUSE_DOWN:
				{
					_isMouseDown = true;

					// Scrolling is enabled only for a press while this view's mother is the
					// current container, the view is active, items exist and there are at least
					// slots minus two lines of models; 8 slots at one per line need 6 models.
					if(mother != MonoContainerManager.instance.current()
						|| !gameObject.activeSelf
						|| null == _grid
						|| _items == null
						|| _arrModels == null
						|| _arrModels.Length < (_items.Length-(2*itemNumsPerLine)))
					{
						_enable = false;
						break;
					}
					
					_enable = true;
					
					// Stops any DOTween tween still moving the grid so that it does not fight the
					// drag.
					DG.Tweening.ShortcutExtensions.DOKill(_grid.transform);
					
					_prevMouseCoords = evt.coordsPixel;
					
					_fVelocity = 0f;
					
					if(_mouseTrace != null)
					{
						_mouseTrace.Clear();
						_mouseTrace = null;
					}

					if(scrollType == EnumScrollType.VERTICAL)
					{
						_recordMousePosition(evt.coordsPixel.y);
					}
					else
					{
						_recordMousePosition(evt.coordsPixel.x);
					}
				}
				break;
				
				case TouchState.TOUCH_AND_MOVED:
				{
					if(!_enable)break;
					if(_fixedScroll)break;

					if(scrollType == EnumScrollType.VERTICAL)
					{
						_fDelta = evt.coordsPixel.y - _prevMouseCoords.y;
					}
					else
					{
						_fDelta = evt.coordsPixel.x - _prevMouseCoords.x;
					}
					
					// Scaled by 1 + AddVelocity, so a 10 px move with AddVelocity 0.5 shifts the
					// grid by 15.
					_fDelta *= (1+_addVelocity);
					_onMouseDrag(_fDelta);
					
					if(scrollType == EnumScrollType.VERTICAL)
					{
						_recordMousePosition(evt.coordsPixel.y);
					}
					else
					{
						_recordMousePosition(evt.coordsPixel.x);
					}
					
					_prevMouseCoords = evt.coordsPixel;
				}
				break;
			}
		}
	}
}
