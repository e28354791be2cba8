/*
 * Makes a fixed pool of item views look like an endless list over a larger data array. It scrolls
 * vertically, or horizontally with itemNumsPerLine items per column. After itemType and datas are
 * set, updateData sizes the pool from the panel clip region, binds the first records and computes
 * grid limits. Each update eases, snaps or coasts the grid, then moves items that cross a
 * threshold to the other end with the next or previous record.
 */
using UnityEngine;
using System;
using Evrera.Net;
using Game;
using DG.Tweening;

namespace Evrera
{
	public class EndlessScrollView : MonoObject
	{
		public enum EnumScrollType : int
		{
			VERTICAL   = 0,
			HORIZONTAL = 1,
		}

		public ButtonForNGUI.__onMouseEvent onItemMouseEvent;
		public EnumScrollType scrollType = EnumScrollType.VERTICAL;
		public float padding = 0;

		protected GridItemBase[] _items = null;
		protected BaseModel[] _datas = null;
		
		/// <summary>
		/// Per-frame multiplier on inertia: a release velocity of 20 moves the grid 15, then 11.25,
		/// then about 8.4.
		/// </summary>
		protected float _fResistance = 0.75f;

		bool _generated = false;
		bool _initialized = false;
		bool _enable = false;

		int _nItemNums		= 0;
		int _nDataHeadIndex	= 0;

		float _fDelta = 0.0f;
		/// <summary>
		/// Last 20 drag deltas, newest at index 0, turned into release velocity.
		/// </summary>
		float[] _deltaBuffer = null;

		float _fMaskingSpace = 0.0f;

		/// <summary>
		/// Grid movement since the last reposition; its sign picks which limit to clamp and which
		/// way items are recycled.
		/// </summary>
		float _fDirection = 0.0f;
		float _fPrevGridPos = 0.0f;
		float _fVelocity = 0.0f;

		float _fMinGridPos = 0.0f;
		float _fMaxGridPos = 0.0f;

		/// <summary>
		/// Recycle thresholds in the items' y or x coordinates, not local ones, measured in
		/// _generateItems.
		/// </summary>
		float _fMaxItemPos = 0.0f;
		float _fMinItemPos = 0.0f;

		float _fStartingItemPos = 0.0f;

		float _fCellSpaceY = 100.0f;
		float _fCellSpaceX = 100.0f;

		Type _itemType = null;
		Camera _camera = null;

		Vector2 _prevMouseCoords;

		Vector2 _scrollAreaLT;
		Vector2 _scrollAreaLB;
		Vector2 _scrollAreaRT;

		Vector4 _maskingArea;

		Transform itemOrigin = null;

		MonoObject _grid = null;

		bool _validAreaStarting = false;

		int _autoMoveCount = -1;
		int _maxScrollIndex = 0;
		int _scrollIndex = 0;

		float _targetGridPos = 0;

		bool _snapMoveOneItem = false;
		float _fVelocityForSnap = 0;

		float LerpPos = 0;
		float oriPos = 0;
		public float springDuration = 0.3f;

		public int itemNumsPerLine = 1;

		public float cellSpaceX
		{
			get { return _fCellSpaceX; }
			set {
				_fCellSpaceX = value;
			}
		}

		public float cellSpaceY
		{
			get { return _fCellSpaceY; }
			set {
				_fCellSpaceY = value;
			}
		}

		public bool SnpaMoveOneItem
		{
			set { _snapMoveOneItem = value; }
		}

		/// <summary>
		/// Runs once. It adds the parent panel depth to this panel's, finds the child 'grid' and
		/// its hidden 'itemOrigin' template, later reused as item 0, and subscribes to MonoTouch
		/// mouse events.
		/// </summary>
		protected override void _onAwake()
		{
			if (_initialized)
				return;				
			
			base._onAwake();
			
			_deltaBuffer = new float[20];

			if (null != mother && null != mother.GetComponent<UIPanel>())
				this.GetComponent<UIPanel>().depth += mother.GetComponent<UIPanel>().depth;

			_grid = Finder.findChild<MonoObject>(this.transform, "grid");
			itemOrigin = Finder.findChild(_grid.transform, "itemOrigin");
			itemOrigin.gameObject.SetActive(false);

			_camera = Finder.findHostCamera(this.transform);

			if (null == MonoTouch.instance.getCamera())
			{
				MonoTouch.instance.setCamera(_camera);
			}

			MonoTouch.instance.onMouseEvent += new MonoTouch.__onMouseEvent(this._onMouseEvent);
			_snapMoveOneItem = false;
			_fVelocityForSnap = 0;
			
			_initialized = true;
		}

		protected override void _onDestroy()
		{
			if (MonoTouch.isAlive)
				MonoTouch.instance.onMouseEvent -= new MonoTouch.__onMouseEvent(this._onMouseEvent);
		}

		#region connected with GridItemBase, and item contention

		public float resistance
		{
			set { _fResistance = value; }
		}

		public Type itemType
		{
			set { _itemType = value; }
		}

		/// <summary>
		/// Restores the starting layout: stops inertia, zeros the grid, rewinds the head, re-lays
		/// and hides each item with dataIndex i, and drops datas, which is why updateData saves it
		/// first.
		/// </summary>
		public void reset()
		{
			_fVelocity = 0f;
			
			if (null != _grid)
			{
				if (EnumScrollType.VERTICAL == scrollType)
					_grid.localY = 0.0f;
				else _grid.localX = 0.0f;
			}
			
			_nDataHeadIndex = 0;

			if (null != _items)
			{
				for (int i=0; i<_items.Length; ++i)
				{
					// With start S and cell 100, item 0 sits at S-150 and item 1 at S-250.
					if (EnumScrollType.VERTICAL == scrollType)
						_items[i].localY = _fStartingItemPos -_fCellSpaceY/2f -i*_fCellSpaceY -_fCellSpaceY;
					else
					{
						// Integer i/itemNumsPerLine is the column and i%itemNumsPerLine the row:
						// with 2 per line and cell 100, item 3 gets x = S+250, y = -100.
						_items[i].localX = _fStartingItemPos + _fCellSpaceX/2f + i/itemNumsPerLine*_fCellSpaceX + _fCellSpaceX;
						_items[i].localY = -(i%itemNumsPerLine)*_fCellSpaceY;
					}

					_items[i].dataIndex = i;
					_items[i].gameObject.SetActive(false);
				}
			}

			if (null != _datas)
				this.datas = null;
		}

		public BaseModel[] datas
		{
			get { return _datas; }
			set {
				if (null != _datas)
					_datas = null;

				_datas = value;
			}
		}

		/// <summary>
		/// Starts a 60-frame ease toward a data index. Horizontally the index becomes a negated
		/// column: index 5, 2 per line, cell 100 and no padding give -200.
		/// </summary>
		public int scrollV
		{
			set {
				if (0 > _scrollIndex)
					_scrollIndex = 0;

				_autoMoveCount = 60;
				_scrollIndex = value;

				if (EnumScrollType.VERTICAL == scrollType)
					_targetGridPos = (value * _fCellSpaceY - padding);
				else
					_targetGridPos = (-1*(Convert.ToSingle(Math.Floor(1.0f*value/itemNumsPerLine)))*_fCellSpaceX - padding);

				this._rePositionItems();
			}
		}

		/// <summary>
		/// Returns the dataIndex of the first pooled item, in pool order, whose position plus the
		/// grid's is within 50 units of 0, else -1.
		/// </summary>
		public int GetCurrentItemIndex()
		{
			const float fLimit = 50f;

			if (null != _items)
			{
				for (int i = 0; i < _items.Length; ++i)
				{
					if (EnumScrollType.VERTICAL == scrollType)
					{
						if (Mathf.Abs(_items[i].localY + _grid.localY) < fLimit)
							return _items[i].dataIndex;
					}
					else
					{
						if (Mathf.Abs(_items[i].localX + _grid.localX) < fLimit)
							return _items[i].dataIndex;
					}
				}
			}

			return -1;
		}

		public void sync()
		{
			for (int i=0; i < _nItemNums; ++i)
			{
				if (_items[i].gameObject.activeSelf)
					_items[i].adjust();
			}
		}

		/// <summary>
		/// Requires itemType. reset clears datas, so the array is held across it; with no records
		/// it returns after _init with every item hidden.
		/// </summary>
		public void updateData()
		{
			if (null == _itemType)
			{
				MonoConsole.error("item type is null");
				return;
			}


			BaseModel[] newDatas = _datas;
			this.reset();
			_datas = newDatas;

			this._init();
			
			_fVelocity = 0f;
			
			if (null == _datas || 0 == _datas.Length)
			{
				return;
			}
			for (int i=0; i < _nItemNums; ++i)
			{
				if (i > _datas.Length - 1)
					_items[i].gameObject.SetActive(false);
				else
				{
					_items[i].gameObject.SetActive(true);
					// dataIndex still equals i after reset, so the pool fills with the first
					// records in order.
					_items[i].data = _datas[_items[i].dataIndex];
					_items[i].adjust();
				}
			}

			if (EnumScrollType.VERTICAL == scrollType)
			{
				// With 10 records, cell 100, masking space 700 and no padding: 11*100 - 600 = 500.
				_fMaxGridPos = (_datas.Length + 1) * _fCellSpaceY - (_fMaskingSpace - _fCellSpaceY) + padding * 2;
				_fMinGridPos = 0;
			}
			else
			{
				_fMaxGridPos = 0;
				// Integer division counts columns: 7 records at 2 per line give (7+4)/2 = 5.
				double dCheck = Math.Round(Convert.ToDouble((_datas.Length + 2 * itemNumsPerLine) / itemNumsPerLine));
				_fMinGridPos = -(_fStartingItemPos + Convert.ToSingle(dCheck) * _fCellSpaceX + padding - (_fMaskingSpace / 2f));
			}

			this.scrollV = 0;
		}

		/// <summary>
		/// Builds the pool once; later calls only swap item components. The pool covers the clip
		/// length plus two cells: clip height 500 and cell 100 give 700/100+1 = 8 items, multiplied
		/// by itemNumsPerLine horizontally.
		/// </summary>
		void _init()
		{
			if (_generated)
			{
				this._renewItemTypes();
				return;
			}

			if (null == _datas || 1 > _datas.Length)
			{
				MonoConsole.warnning("data is null or length is 0");
				return;
			}
			if (null == _itemType)
			{
				MonoConsole.warnning("item type is null");
				return;
			}
			
			_camera = Finder.findHostCamera(this.transform);
			
			_maskingArea = this.GetComponent<UIPanel>().baseClipRegion;

			Vector3 v3Origin = this.transform.position;
			
			if (EnumScrollType.VERTICAL == scrollType)
			{
				_fMaskingSpace = _maskingArea.w + _fCellSpaceY * 2f;
				_nItemNums = (int)(_fMaskingSpace / _fCellSpaceY + 1);
			}
			else
			{
				_fMaskingSpace = _maskingArea.z + _fCellSpaceX * 2f;
				_nItemNums = (int)(_fMaskingSpace / _fCellSpaceX + 1) * itemNumsPerLine;
			}
			this._generateItems();
			_generated = true;
			enable = true;
			

		}

		/// <summary>
		/// Items already carrying itemType are kept. The others lose their GridItemBase, gain the
		/// new type with the button settings and handler reapplied, and are hidden.
		/// </summary>
		void _renewItemTypes()
		{
			GameObject item;

			for (int i = 0; i < _items.Length; ++i)
			{
				item = _items[i].gameObject;
				
				if (null != item.GetComponent(_itemType))
					continue;

				Destroy(item.GetComponent<GridItemBase>());
				_items[i] = null;
				_items[i] = (GridItemBase)(item.AddComponent(_itemType));
				_items[i].dataIndex = i;
				_items[i].effect = BUTTON_EFFECT.NONE;
				_items[i].soundCode = null;
				_items[i].onMouseEvent += new ButtonForNGUI.__onMouseEvent(this._onItemMouseEvent);

				_items[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Item 0 is placed half a cell beyond each side of the masking span to record the recycle
		/// thresholds. The others are clones of item 0 that share its parent, layer and scale.
		/// </summary>
		void _generateItems()
		{
			if (EnumScrollType.VERTICAL == scrollType)
				_fStartingItemPos = (_fMaskingSpace / 2f - padding);
			else
				_fStartingItemPos = (-_fMaskingSpace / 2f + padding);

			_items = new GridItemBase[_nItemNums];
			for (int i=0; i < _nItemNums; ++i)
			{
				if (i == 0)
				{
					_items[i] = itemOrigin.gameObject.AddComponent(_itemType) as GridItemBase;

					if (EnumScrollType.VERTICAL == scrollType)
					{
						_items[i].localY = _fMaskingSpace / 2f + _fCellSpaceY / 2f;
						_fMaxItemPos = _items[i].y;
						_items[i].localY = -_fMaskingSpace / 2f -_fCellSpaceY/2f;
						_fMinItemPos = _items[i].y;
					}
					else
					{
						_items[i].localX = _fMaskingSpace / 2f + _fCellSpaceX / 2f;
						_fMaxItemPos = _items[i].x;
						_items[i].localX = -_fMaskingSpace / 2f - _fCellSpaceX/2f;
						_fMinItemPos = _items[i].x;
					}
				}
				else
				{
					_items[i] = GameObject.Instantiate<GridItemBase>(_items[0]).GetComponent(_itemType) as GridItemBase;
				}
				

				_items[i].effect = BUTTON_EFFECT.NONE;
				_items[i].soundCode = null;

				_items[i].dataIndex = i;
				_items[i].name = "item_" + i;
				_items[i].gameObject.layer = _items[0].transform.parent.gameObject.layer;
				_items[i].transform.parent = _items[0].transform.parent;
				_items[i].transform.localScale = _items[0].transform.localScale;
				_items[i].transform.rotation = new Quaternion(0f, 0f, 0f, 1);

				
				if (EnumScrollType.VERTICAL == scrollType)
				{
					_items[i].localX = _items[0].localX;
					_items[i].localY = _fStartingItemPos -_fCellSpaceY/2f -i*_fCellSpaceY -_fCellSpaceY;
					_items[i].localZ = _items[0].localZ;
				}
				else
				{
					_items[i].localX = _fStartingItemPos + _fCellSpaceX/2f + i/itemNumsPerLine*_fCellSpaceX + _fCellSpaceX;
					_items[i].localY = _items[0].localY - i%itemNumsPerLine*_fCellSpaceY;
					_items[i].localZ = _items[0].localZ;
				}

				_items[i].onMouseEvent += new ButtonForNGUI.__onMouseEvent(this._onItemMouseEvent);
				_items[i].gameObject.SetActive(false);
			}

			_nDataHeadIndex = 0;
		}

		private void _onItemMouseEvent(MouseEvent2D evt)
		{
			if (null != onItemMouseEvent || (false == _enable))
				onItemMouseEvent(evt);
		}

		#endregion


		/// <summary>
		/// Runs only while active and while the parent is the current container. It eases first,
		/// then snaps or coasts, then recycles items.
		/// </summary>
		protected override void _onUpdate()
		{
			if(this.gameObject.activeSelf == false)
				return;

			if (this.mother != MonoContainerManager.instance.current())
				return;

			base._onUpdate();

			if (null == _items || 0 == _items.Length)
				return;

			// Decrements first, so 60 gives 59 frames, each closing 30% of the gap: 100, 70, 49.
			if (0 < (_autoMoveCount -= 1))
			{
				if (EnumScrollType.VERTICAL == scrollType)
					_grid.localY = (_grid.localY + ((_targetGridPos - _grid.localY)*0.3f));
				else _grid.localX = (_grid.localX + ((_targetGridPos - _grid.localX)*0.3f));
			}

			// Snap mode spends any velocity at once: it picks the cell under the grid and the
			// offset to its edge, then eases that offset in.
			if (_snapMoveOneItem)
			{
				if (!_fVelocity.Equals(0f))
				{
					for (int i = 0; i < _items.Length; i ++)
					{	
						if (EnumScrollType.VERTICAL == scrollType)
						{
							if (_items[i].localY <= Mathf.Abs(_grid.localY) &&
							    _items[i].localY + _fCellSpaceY > Mathf.Abs(_grid.localY))
							{
								_fVelocityForSnap = Mathf.Abs(_grid.localY) - _items[i].localY;
								oriPos = _grid.localY;
							}
						}
						else
						{
							if (_items[i].localX <= Mathf.Abs(_grid.localX) &&
							    _items[i].localX + _fCellSpaceX > Mathf.Abs(_grid.localX))
							{
								_fVelocityForSnap = Mathf.Abs(_grid.localX) - _items[i].localX;
								if (!(_fVelocity > 0))
								{
									// A non-positive velocity targets the neighbouring cell:
									// |grid| 230, item at 200 and cell 100 give 30, then -70.
									_fVelocityForSnap -= _fCellSpaceX;
								}
								oriPos = _grid.localX;
								break;
							}
						}
					}

					
					_fVelocity = 0;
				}

				if (Mathf.Round(LerpPos) != Mathf.Round(_fVelocityForSnap))
				{
					// Moves 20% of the remaining gap per frame: toward 30, it reads 6, 10.8,
					// 14.64.
					LerpPos = Mathf.Lerp(LerpPos, _fVelocityForSnap, 0.2f);

					if (EnumScrollType.VERTICAL == scrollType)
					{
						_grid.localY = oriPos + LerpPos;
					}
					else
					{
						_grid.localX = oriPos + LerpPos;
					}
				}
				else
				{
					if (0 != LerpPos &&
					    0 != _fVelocityForSnap)
					{
						if (EnumScrollType.VERTICAL == scrollType)
						{
							_grid.localY = Mathf.Round(LerpPos) + Mathf.Round(oriPos);	
						}
						else
						{
							_grid.localX = Mathf.Round(LerpPos) + Mathf.Round(oriPos);
						}
					}
					
					LerpPos = 0;
					_fVelocityForSnap = 0;
					oriPos = 0;
				}
			}
			else
			{
				if (!_fVelocity.Equals(0f))
				{
					_fVelocity *= _fResistance;
					
					if (EnumScrollType.VERTICAL == scrollType)
						_grid.localY += _fVelocity;
					else _grid.localX += _fVelocity;
				}
			}

			this._rePositionItems();
		}

		/// <summary>
		/// Direction is read before clamping and the previous position is stored after, so the next
		/// frame measures from the clamped spot. Vertically, upward motion sends items past the top
		/// threshold to the tail. Horizontally, rightward motion sends items past the right
		/// threshold to the head.
		/// </summary>
		void _rePositionItems()
		{
			if (null == _items || null == _datas)
				return;

			if (EnumScrollType.VERTICAL == scrollType)
				_fDirection = _grid.localY - _fPrevGridPos;
			else _fDirection = _grid.localX - _fPrevGridPos;

			this._checkLimitPos();
			
			for (int i=0; i < _items.Length; ++i)
			{
				if (EnumScrollType.VERTICAL == scrollType)
				{
					if (0 < _fDirection && _items[i].y > _fMaxItemPos)
					{
						this._toTail(_items[i]);
					}
					else if ( 0 > _fDirection && _items[i].y < _fMinItemPos)
					{
						this._toHead(_items[i]);
					}
				}
				else
				{
					if(0 < _fDirection && _items[i].x > _fMaxItemPos)
					{
						this._toHead(_items[i]);
					}
					else if ( 0 > _fDirection && _items[i].x < _fMinItemPos)
					{
						this._toTail(_items[i]);
					}
				}
			}

			if (EnumScrollType.VERTICAL == scrollType)
				_fPrevGridPos = _grid.localY;
			else _fPrevGridPos = _grid.localX;
		}

		void _checkLimitPos()
		{
			if (EnumScrollType.VERTICAL == scrollType)
			{
				if (0 < _fDirection && _grid.localY > _fMaxGridPos)
					_grid.localY = _fMaxGridPos;
				else if (0 > _fDirection && _grid.localY < _fMinGridPos)
					_grid.localY = _fMinGridPos;
			}
			else
			{
				if (0 < _fDirection && _grid.localX > _fMaxGridPos)
					_grid.localX = _fMaxGridPos;
				else if (0 > _fDirection && _grid.localX < _fMinGridPos)
					_grid.localX = _fMinGridPos;
			}
		}

		/// <summary>
		/// Binds the item to the record before the head and moves it a full pool span back. At head
		/// 0 the decrement is undone and the item stays.
		/// </summary>
		void _toHead(GridItemBase item)
		{
			_nDataHeadIndex--;
			
			if (0 > _nDataHeadIndex)
			{
				_nDataHeadIndex = 0;
				return;
			}

			if (EnumScrollType.VERTICAL == scrollType)
			{
				item.localY += _fCellSpaceY * _items.Length;
			}
			else
			{
				item.localX -= _fCellSpaceX * (int)(Math.Ceiling((double)(_items.Length/itemNumsPerLine)));
				// Unary minus applies before %, so the row is zero or negative.
				item.localY = (-(_nDataHeadIndex + _items.Length)%itemNumsPerLine)*_fCellSpaceY;
			}

			item.dataIndex = _nDataHeadIndex;
			item.data = _datas[item.dataIndex];
			item.adjust();
		}

		/// <summary>
		/// Binds record head + pool - 1 unless that passes the data end. With 20 records and 8
		/// items, head 12 going to 13 gives 21 &gt; 20, so head returns to 12 and the item stays.
		/// </summary>
		void _toTail(GridItemBase item)
		{
			_nDataHeadIndex++;
			
			if ((_datas.Length) < (_nDataHeadIndex + _items.Length))
			{
				_nDataHeadIndex = _datas.Length - _items.Length;
				return;
			}

			if (EnumScrollType.VERTICAL == scrollType)
			{
				item.localY -= _fCellSpaceY * _items.Length;
			}
			else
			{
				item.localX += _fCellSpaceX * (int)(Math.Ceiling((double)(_items.Length/itemNumsPerLine)));
				item.localY = (-(_nDataHeadIndex + _items.Length-1)%itemNumsPerLine)*_fCellSpaceY;
			}

			item.dataIndex = _nDataHeadIndex + _items.Length - 1;
			item.data = _datas[item.dataIndex];
			item.adjust();
		}

		/// <summary>
		/// Newest minus oldest buffered delta, then the buffer is zeroed. With fewer than 20 moves
		/// the oldest slot is 0, so the last delta alone is returned.
		/// </summary>
		private float _getMouseDelta()
		{
			float fDelta = -(_deltaBuffer[_deltaBuffer.Length-1] - _deltaBuffer[0]);
			
			_deltaBuffer.Initialize();
			
			for (int i=0; i < _deltaBuffer.Length; ++i)
				_deltaBuffer[i] = 0f;
			
			return fDelta;
		}

		private void _insertMouseDelta(float nPosY)
		{
			for (int i=_deltaBuffer.Length-1; i > 0; --i)
				_deltaBuffer[i] = _deltaBuffer[i-1];
			
			_deltaBuffer[0] = nPosY;
		}

		private void _onMouseDrag(float fDelta)
		{
			if (EnumScrollType.VERTICAL == scrollType)
				_grid.localY += fDelta;
			else _grid.localX += fDelta;
		}

		/// <summary>
		/// Only true acts: it turns the clip region into corner points in GameConfig.screeSize
		/// units, offset by the panel's viewport position, and enables touch handling. It needs
		/// _camera and _maskingArea from _init.
		/// </summary>
		public bool enable
		{
			set
			{
				if (true == value)
				{
					Vector3 v3Origin = _camera.WorldToViewportPoint(this.transform.position);

					_scrollAreaLT = new Vector2(_maskingArea.x - (_maskingArea.z/2.0f) + (v3Origin.x * GameConfig.screeSize.x),
					                            _maskingArea.y + (_maskingArea.w/2.0f) + (v3Origin.y * GameConfig.screeSize.y));

					_scrollAreaRT = new Vector2(_maskingArea.x + (_maskingArea.z/2.0f) + (v3Origin.x * GameConfig.screeSize.x),
					                            _maskingArea.y + (_maskingArea.w/2.0f) + (v3Origin.y * GameConfig.screeSize.y));

					_scrollAreaLB = new Vector2(_maskingArea.x - (_maskingArea.z/2.0f) + (v3Origin.x * GameConfig.screeSize.x),
					                            _maskingArea.y - (_maskingArea.w/2.0f) + (v3Origin.y * GameConfig.screeSize.y));

					_enable = value;


				}
			}
		}

		/// <summary>
		/// Scales by height to GameConfig.screeSize units: 1080 screen pixels and size y 720 turn
		/// (900, 540) into (600, 360). Points on an edge count as outside.
		/// </summary>
		bool _validScrollArea(Vector3 pixelPoint)
		{
			pixelPoint = pixelPoint * (GameConfig.screeSize.y/Screen.height);

			if (_scrollAreaLT.x < pixelPoint.x && pixelPoint.x < _scrollAreaRT.x &&
			    _scrollAreaLB.y < pixelPoint.y && pixelPoint.y < _scrollAreaLT.y)
            {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Down records the start and whether it is inside the area. Moves drag the grid by the raw
		/// pixel difference only if it was. Up yields 1.1 times the buffered delta as velocity.
		/// </summary>
		private void _onMouseEvent(MouseEvent3D evt)
		{
			if (false == _enable || this.mother != MonoContainerManager.instance.current())
				return;
			
			// Input is also ignored when records are fewer than pool minus 2, as with 5 records
			// and 8 items.
			if (false == this.gameObject.activeSelf           ||
			    null == _grid                                 ||
			    null == _items                                ||
			    (null != _datas && _datas.Length < _items.Length - 2))
				return;
			
			
			switch (evt.type)
			{
			case TouchState.MOUSE_UP:

				_fVelocity = this._getMouseDelta()*1.1f;
				for (int k = _deltaBuffer.Length-1; k > 0; --k)
					_deltaBuffer[k] = 0f;
				
				break;
				
			case TouchState.STATIONARY:
				
				_fVelocity = 0f;
				_fDirection = 0f;
				
				break;
				
			case TouchState.MOUSE_DOWN:
				
				_grid.transform.DOKill();
				_prevMouseCoords = evt.coordsPixel;
				_fDirection = 0f;
				_fVelocity = 0f;
				_validAreaStarting = this._validScrollArea(evt.coordsPixel);
				
				break;
				
			case TouchState.TOUCH_AND_MOVED:
				
				if (false == _validAreaStarting)
					break;
				
				if (EnumScrollType.VERTICAL == scrollType)
					_fDelta = evt.coordsPixel.y - _prevMouseCoords.y;
				else _fDelta = evt.coordsPixel.x - _prevMouseCoords.x;
				
				this._onMouseDrag(_fDelta);
				this._insertMouseDelta(_fDelta);
				
				_prevMouseCoords = evt.coordsPixel;
				
				
				
				break;
				
			default:
				
				break;
			}
			
			
		}
	}
}
