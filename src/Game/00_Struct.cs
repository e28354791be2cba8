/*
 * Holds the grid-puzzle data types and a search for a route between two tiles. PuzzleData maps
 * each Grid cell to a TileInfo (group ID, face ID, tile type) and turns them into int arrays
 * indexed [column, row]. PuzzleGroupData keeps the same kind of grid as a list of cells per group
 * ID. FindMapData takes an int map with that [column, row] layout, where 0 is an open cell, and
 * looks for a route of at most three straight segments between cells holding a given face ID. Its
 * depth-first search steps through DirectionGrid offsets and marks the route in a visit matrix,
 * which WayPoint then walks to reduce it to corner points. All these types are structs holding
 * lists, dictionaries or arrays, which are reference objects, so copies of one value share and
 * change the same collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Builds a list of Row/Column offsets, one per direction index, so a neighbour is found by
    /// adding GetGridByIndex(i) to a cell. The static index-to-Direction methods use the same index
    /// order, and GetGridByDirection combines the two.
    /// </summary>
    public struct DirectionGrid
    {
        #region Field
        private int m_directionCount;
        /// <summary>
        /// Offsets in index order; entry i is what GetGridByIndex(i) returns. Null after Release.
        /// </summary>
        private List<Grid> m_directionGridList;
        #endregion

        #region Constructor
        /// <summary>
        /// A count of 8 adds four axis offsets (indices 0 to 3) and then four diagonal offsets (4
        /// to 7). Any other count runs the axis switch for each index, so indices from 4 upward get
        /// Grid.Zero, and a count of 0 gives an empty list.
        /// </summary>
        public DirectionGrid(int _directionCount = 4)
        {
            m_directionCount = _directionCount;
            m_directionGridList = new List<Grid>();

            switch (m_directionCount)
            {
                // Indices 0 to 3 are Row -1, Column -1, Row +1 and Column +1. Indices 4 to 7
                // combine the Row and Column signs as (-1,-1), (-1,+1), (+1,-1) and (+1,+1).
                case 8:
                    for (int i = 0; i < m_directionCount; i++)
                    {
                        Grid tmpDirection = Grid.Zero;

                        switch (i)
                        {
                            case 0:
                                tmpDirection.Row = -1;
                                break;
                            case 1:
                                tmpDirection.Column = -1;
                                break;
                            case 2:
                                tmpDirection.Row = 1;
                                break;
                            case 3:
                                tmpDirection.Column = 1;
                                break;
                            case 4:
                                tmpDirection.Row = -1;
                                tmpDirection.Column = -1;
                                break;
                            case 5:
                                tmpDirection.Row = -1;
                                tmpDirection.Column = 1;
                                break;
                            case 6:
                                tmpDirection.Row = 1;
                                tmpDirection.Column = -1;
                                break;
                            case 7:
                                tmpDirection.Row = 1;
                                tmpDirection.Column = 1;
                                break;
                        }

                        m_directionGridList.Add(tmpDirection);
                    }
                    break;

                // These are the same four axis offsets as the first half of the 8-way case, so
                // index i means the same offset in both layouts.
                case 4:
                default:
                    for (int i = 0; i < m_directionCount; i++)
                    {
                        Grid tmpDirection = Grid.Zero;

                        switch (i)
                        {
                            case 0:
                                tmpDirection.Row = -1;
                                break;
                            case 1:
                                tmpDirection.Column = -1;
                                break;
                            case 2:
                                tmpDirection.Row = 1;
                                break;
                            case 3:
                                tmpDirection.Column = 1;
                                break;
                        }

                        m_directionGridList.Add(tmpDirection);
                    }
                    break;
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Clears the list and drops this value's reference to it. A copy of the struct shares the
        /// cleared list but keeps its own field. A later lookup on this value reaches a null list,
        /// so call this only after the last lookup.
        /// </summary>
        public void Release()
        {
            m_directionGridList.Clear();
            m_directionGridList = null;
        }
        #endregion

        #region Property
        public int DirectionCount
        {
            get
            {
                return m_directionCount;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns Grid.Zero for any index at or above DirectionCount without reading the list; for
        /// example, index 5 on a 4-way grid gives Grid.Zero.
        /// </summary>
        public Grid GetGridByIndex(int _index)
        {
            Grid result = Grid.Zero;
            if (_index < m_directionCount)
            {
                result = m_directionGridList[_index];
            }

            return result;
        }

        /// <summary>
        /// Converts the Direction to its index first, so a diagonal on a 4-way grid (index 4 to 7)
        /// comes back as Grid.Zero.
        /// </summary>
        public Grid GetGridByDirection(Direction _direction)
        {
            return GetGridByIndex(GetIndexByDirection(_direction));
        }

        /// <summary>
        /// Fixed table for indices 0 to 7 in the same order as the offsets; for example, 0 is Left
        /// for offset Row -1 and 3 is Up for Column +1. Any other index gives Direction.Empty.
        /// </summary>
        public static Direction GetDirectionByIndex(int _index)
        {
            Direction result = Direction.Empty;
            switch (_index)
            {
                case 0:
                    result = Direction.Left;
                    break;
                case 1:
                    result = Direction.Down;
                    break;
                case 2:
                    result = Direction.Right;
                    break;
                case 3:
                    result = Direction.Up;
                    break;
                case 4:
                    result = Direction.LeftDown;
                    break;
                case 5:
                    result = Direction.LeftUp;
                    break;
                case 6:
                    result = Direction.RightDown;
                    break;
                case 7:
                    result = Direction.RightUp;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Inverse of GetDirectionByIndex; Direction.Empty and any value outside the eight named
        /// ones give -1.
        /// </summary>
        public static int GetIndexByDirection(Direction _direction)
        {
            int result = -1;
            switch (_direction)
            {
                case Direction.Left:
                    result = 0;
                    break;
                case Direction.Down:
                    result = 1;
                    break;
                case Direction.Right:
                    result = 2;
                    break;
                case Direction.Up:
                    result = 3;
                    break;
                case Direction.LeftDown:
                    result = 4;
                    break;
                case Direction.LeftUp:
                    result = 5;
                    break;
                case Direction.RightDown:
                    result = 6;
                    break;
                case Direction.RightUp:
                    result = 7;
                    break;
            }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Stores which cells belong to which group ID as a dictionary of cell lists. Converts to and
    /// from an int grid laid out [column, row], where 0 means no group.
    /// </summary>
    public struct PuzzleGroupData : ICloneable<PuzzleGroupData>, IClearable
    {
        #region Field
        private int m_row;
        private int m_column;
        /// <summary>
        /// Maps a group ID to its member cells. A cell may appear under several IDs, because the
        /// setter does not remove it from other groups. Readers such as Data and GetGroupByGrid
        /// then see only the first group met while enumerating.
        /// </summary>
        private Dictionary<int, List<Grid>> m_groupList;
        #endregion
        
        #region Constructor
        /// <summary>
        /// The sizes are used only by Data, Clone and ToString. The dictionary starts empty, and
        /// its contents are not limited by these sizes.
        /// </summary>
        public PuzzleGroupData(int _row = 0, int _col = 0)
        {
            m_row = _row;
            m_column = _col;
            m_groupList = new Dictionary<int, List<Grid>>();
        }
        #endregion

        #region Property
        /// <summary>
        /// The getter builds a new [m_column, m_row] array holding the group ID of each cell and 0
        /// elsewhere; grouped cells outside that size are left out. The setter merges a grid of IDs
        /// into the current groups.
        /// </summary>
        public int[,] Data
        {
            get
            {
                // 1. 타일 그룹 ID 배열 생성
                int[,] rtnData = new int[m_column, m_row];

                // Builds a reverse lookup from cell to group once, so the fill loop below needs
                // one dictionary probe per cell. ContainsKey keeps the first group seen for a cell
                // listed twice.
                Dictionary<Grid, int> grid_group_data = new Dictionary<Grid, int>();
                foreach (KeyValuePair<int, List<Grid>> pair in m_groupList)
                {
                    foreach (var _item in pair.Value)
                    {
                        if (!grid_group_data.ContainsKey(_item))
                        {
                            grid_group_data.Add(_item, pair.Key);
                        }
                    }
                }

                // The outer index i runs over columns and the inner index j over rows. The cell
                // key is built as Grid(j, i) to match the [column, row] layout.
                for (int i = 0; i < m_column; i++)
                {
                    for (int j = 0; j < m_row; j++)
                    {
                        int groupID = 0;
                        Grid grid = new Grid(j, i);

                        if (grid_group_data.ContainsKey(grid))
                        {
                            groupID = grid_group_data[grid];
                        }

                        rtnData[i, j] = groupID;
                    }
                }

                return rtnData;
            }

            // Only IDs above 0 are stored; value[i, j] goes to Grid(j, i), so the first dimension
            // is read as the column. Existing groups are not cleared, so assigning adds cells to
            // them. A cell already in the same group is skipped.
            set
            {
                for (int i = 0; i < value.GetLength(0); i++)
                {
                    for (int j = 0; j < value.GetLength(1); j++)
                    {
                        int groupID = value[i, j];

                        if (0 < groupID)
                        {
                            Grid grid = new Grid(j, i);
                            List<Grid> gridList = new List<Grid>();

                            // For a known ID the stored list is taken out, gets the new cell
                            // appended and is put back under the same key. A new ID gets a new
                            // list.
                            if (m_groupList.ContainsKey(groupID))
                            {
                                if (m_groupList[groupID].Contains(grid))
                                {
                                    continue;
                                }

                                gridList = m_groupList[groupID];
                                m_groupList.Remove(groupID);
                            }

                            gridList.Add(grid);
                            m_groupList.Add(groupID, gridList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a separate value by round-tripping through Data, so the copy gets new lists. Only
        /// positive IDs inside m_column by m_row are kept, and a cell listed under two groups keeps
        /// only the first one. Row and column are passed in the constructor's own order, so the
        /// sizes carry over.
        /// </summary>
        public PuzzleGroupData Clone
        {
            get
            {
                PuzzleGroupData cloneData = new PuzzleGroupData(m_row, m_column);
                cloneData.Data = Data;

                return cloneData;
            }

            private set
            {

            }
        }
        #endregion

        #region Implementation of IClearable
        /// <summary>
        /// Empties the shared dictionary, so every copy of this value sees no groups. The sizes
        /// stay unchanged.
        /// </summary>
        public void Clear()
        {
            m_groupList.Clear();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the stored list itself when the group exists, so adding to or removing from it
        /// changes the group. An unknown ID gives a new empty list that is not stored.
        /// </summary>
        public List<Grid> GetGridListByGroup(int _group)
        {
            List<Grid> rtnList = new List<Grid>();
            if (HasGroup(_group))
            {
                rtnList = m_groupList[_group];
            }

            return rtnList;
        }
        /// <summary>
        /// Scans all groups and returns the first one whose list contains the cell, or -1 when none
        /// does.
        /// </summary>
        public int GetGroupByGrid(Grid _grid)
        {
            int rtnGroup = -1;

            foreach (var _pair in m_groupList)
            {
                if (_pair.Value.Contains(_grid))
                {
                    rtnGroup = _pair.Key;
                    break;
                }
            }

            return rtnGroup;
        }

        /// <summary>
        /// Moves a cell out of group key 1101 and into group 1. The cell is added to group 1
        /// whether or not it was found under 1101, and the code does not check whether it is
        /// already in group 1.
        /// </summary>
        public void ChangeGridGroupHiddenOnceToNormal(Grid _grid)
        {
            //숨김블럭 링크의 기존 그룹을 찾고 숨김블럭 링크위치를 제거한다. 
            foreach (var _pair in m_groupList)
            {
                if (_pair.Value.Contains(_grid))
                {
                    // Only the 1101 list loses the cell, and the loop stops there. A match under
                    // any other key is logged with the cell's column, row and key, and the scan
                    // goes on. Removing from a list inside the dictionary loop is allowed because
                    // the dictionary itself does not change.
                    if(_pair.Key == 1101)
                    {
                        _pair.Value.Remove(_grid);
                        break;
                    }
                    else
                    {
                        Debug.Log("완전에러 HiddenOnce 속성이 아닌 타일을 찾아냄 "+_grid.Column+"   "+ _grid.Row+"   "+_pair.Key);
                    }
                }
            }

            // GetGridListByGroup returns the stored list, so the else branch appends to group 1 in
            // place. An empty result leads to a new list under key 1 that holds only this cell.
            List<Grid> target_group = GetGridListByGroup(1);
            if (target_group.Count == 0)
            {
                List<Grid> grids = new List<Grid>();
                grids.Add(_grid);
                m_groupList.Add(1, grids);
            }
            else
            {
                target_group.Add(_grid);
            }
        }

        public bool HasGroup(int _group)
        {
            bool rtnValue = false;
            if (m_groupList.ContainsKey(_group))
            {
                rtnValue = true;
            }

            return rtnValue;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes made through it do not go through the
        /// rules of the Data setter.
        /// </summary>
        public Dictionary<int, List<Grid>> GetDataByDictionary()
        {
            return m_groupList;
        }
        #endregion

        #region override
        /// <summary>
        /// Writes one brace-wrapped line per column, with IDs padded to two digits and lines joined
        /// by ",\n". For example, 2 columns by 3 rows could give "{00, 01, 01},\n{00, 00, 02}".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            int[,] printData = Data;

            for (int i = 0; i < m_column; i++)
            {
                sb.Append("{");
                for (int j = 0; j < m_row; j++)
                {
                    sb.Append(string.Format("{0:00}", printData[i, j]));
                    if (j < m_row - 1)
                    {
                        sb.Append(", ");
                    }
                }
                sb.Append("}");

                if (i < m_column - 1)
                {
                    sb.Append(",\n");
                }
            }

            return sb.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Value type: reading one out of a dictionary gives a copy. Changing GroupID, FaceID or Type
    /// on that copy does not change the stored entry until it is written back, as ChangeTileType
    /// does.
    /// </summary>
    public struct TileInfo
    {
        #region Field
        private int m_groupID;
        private int m_faceID;
        private TileType m_type;
        #endregion
        
        #region Constructor
        public TileInfo(int _groupID, int _faceID, TileType _type)
        {
            m_groupID = _groupID;
            m_faceID = _faceID;
            m_type = _type;
        }
        #endregion

        #region Property
        public int GroupID
        {
            get
            {
                return m_groupID;
            }

            set          
            {
                if(m_groupID == value)
                {
                    return;
                }
          
                m_groupID = value;
         
            }           
        }

        public int FaceID
        {
            get
            {
                return m_faceID;
            }

            set
            {
                if(m_faceID== value)
                {
                    return;
                }               
                m_faceID = value;

            }
        }

        public TileType Type
        {
            get
            {
                return m_type;
            }

            set
            {
                m_type = value;
            }
        }
        #endregion

        #region override
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[Group(");
            sb.Append(m_groupID);
            sb.Append(") FaceID(");
            sb.Append(m_faceID);
            sb.Append(") TileType(");
            sb.Append(m_type.ToString());
            sb.Append(")]");

            return sb.ToString();
        }
        #endregion
    }

    /// <summary>
    /// The board state, with one TileInfo per occupied cell. Lookups treat a cell as occupied only
    /// when its FaceID is above 0 (HasTileByGrid). Add and Replace refuse face IDs of 0 or below.
    /// </summary>
    public struct PuzzleData : IClearable, ICloneable<PuzzleData>
    {
        #region Field
        private int m_row;
        private int m_column;
        /// <summary>
        /// Maps each cell to its tile record. This field is null in default(PuzzleData), which is
        /// the case GetTileCount checks for.
        /// </summary>
        private Dictionary<Grid, TileInfo> m_tileInfoList;
        #endregion
        
        #region Constructor
        /// <summary>
        /// The sizes limit only the arrays built by Data, RowData and ToString. Tiles outside them
        /// can still be stored.
        /// </summary>
        public PuzzleData(int _row = 0, int _col = 0)
        {
            m_row = _row;
            m_column = _col;
            m_tileInfoList = new Dictionary<Grid, TileInfo>();
           
        }
        #endregion
        
        #region Property
        /// <summary>
        /// Returns a new [m_column, m_row] array of face IDs, with 0 for cells that have no entry.
        /// It is built from Grid(j, i) with j as the row index, the same layout FindMapData reads.
        /// </summary>
        public int[,] Data
        {
            get
            {
                // 1. FaceID 배열 생성
                int[,] rtnData = new int[m_column, m_row];
                for (int i = 0; i < m_column; i++)
                {
                    for (int j = 0; j < m_row; j++)
                    {
                        int faceID = 0;
                        Grid grid = new Grid(j, i);

                        if (m_tileInfoList.ContainsKey(grid))
                        {
                            faceID = m_tileInfoList[grid].FaceID;
                        }

                        rtnData[i, j] = faceID;
                    }
                }

                return rtnData;
            }

            private set
            {

            }
        }
        /// <summary>
        /// Same layout as Data, but filled with each tile's GroupID instead of its face ID.
        /// </summary>
        public int[,] RowData
        {
            get
            {
                // 1. GroupID 배열 생성
                int[,] GroupData = new int[m_column, m_row];
                for (int i = 0; i < m_column; i++)
                {
                    for (int j = 0; j < m_row; j++)
                    {
                        int groupID = 0;
                        Grid grid = new Grid(j, i);

                        if (m_tileInfoList.ContainsKey(grid))
                        {
                            groupID = m_tileInfoList[grid].GroupID;
                        }

                        GroupData[i, j] = groupID;
                    }
                }

                return GroupData;
            }

            private set
            {

            }
        }
        #endregion

        #region Implementation of IClearable
        public void Clear()
        {
            m_tileInfoList.Clear();
        }
        #endregion

        #region Implementation of ICloneable
        /// <summary>
        /// Fills a new dictionary through AddTileInfoByGrid, so entries with a FaceID of 0 or below
        /// are not copied. TileInfo is a struct, so the copy's records are independent of this
        /// value's records.
        /// </summary>
        public PuzzleData Clone
        {
            get
            {
                PuzzleData cloneData = new PuzzleData(m_row, m_column);

                foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
                {
                    cloneData.AddTileInfoByGrid(pair.Key, pair.Value);
                }

                return cloneData;
            }
        }
        #endregion

        #region Public Methods
        #region ShuffleTile
        /// <summary>
        /// Randomly redistributes the movable tiles over the cells they occupied, keeping each
        /// tile's group, face and type together. Tiles of the six fixed types stay at their own
        /// cells. The set of cells and the tile records stay the same; only which movable cell gets
        /// which movable record changes.
        /// </summary>
        public void Shuffle()
        {
            List<Grid> removableGridList = new List<Grid>();
            List<TileInfo> removableInfoList = new List<TileInfo>();
            Dictionary<Grid, TileInfo> indisposableDictionary = new Dictionary<Grid, TileInfo>();

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                // Block, Locker, BlockByLocker, Number, Electro and Rope are fixed. Every other
                // type, including any type not listed here, is movable.
                switch (pair.Value.Type)
                {
                    case TileType.Block:
                    case TileType.Locker:
                    case TileType.BlockByLocker:
                    case TileType.Number:
                    case TileType.Electro:
                    case TileType.Rope://rope shuffle 제거
                        indisposableDictionary.Add(pair.Key, pair.Value);
                        break;

                    default:
                        removableGridList.Add(pair.Key);
                        removableInfoList.Add(pair.Value);
                        break;
                }
            }

            // The dictionary is emptied before re-adding, so the Add calls below cannot hit an
            // existing key.
            m_tileInfoList.Clear();

            // Each pass draws a random cell and a random record and pairs them, so both lists
            // shrink by one. UnityEngine.Random.Range with int bounds excludes the upper bound.
            // For example, with 3 movable tiles the loop runs 3 times.
            while (0 < removableGridList.Count)
            {
                Grid selectGrid = removableGridList[UnityEngine.Random.Range(0, removableGridList.Count)];
                TileInfo selectTile = removableInfoList[UnityEngine.Random.Range(0, removableInfoList.Count)];

                removableGridList.Remove(selectGrid);
                // List.Remove drops the first equal element. Records compare by value, so when two
                // records are identical it does not matter which one is removed.
                removableInfoList.Remove(selectTile);

                m_tileInfoList.Add(selectGrid, selectTile);
            }

            // Fixed tiles return to their original cells, which are not among the movable cells,
            // so these adds do not collide.
            foreach(KeyValuePair<Grid, TileInfo> _pair in indisposableDictionary)
            {
                m_tileInfoList.Add(_pair.Key, _pair.Value);
            }

            removableGridList.Clear();
            removableInfoList.Clear();
            indisposableDictionary.Clear();

            removableGridList = null;
            removableInfoList = null;
            indisposableDictionary = null;
        }
        #endregion

        #region GetData
        /// <summary>
        /// Returns 0 when the cell is empty or holds a face ID of 0 or below, the same value Data
        /// gives for an empty cell.
        /// </summary>
        public int GetFaceIDByGrid(Grid _grid)
        {
            int rtnFaceID = 0;
            if (HasTileByGrid(_grid))
            {
                rtnFaceID = m_tileInfoList[_grid].FaceID;
            }

            return rtnFaceID;
        }

        /// <summary>
        /// Returns TileType.Empty when HasTileByGrid fails, even if an entry with a face ID of 0 or
        /// below exists.
        /// </summary>
        public TileType GetTileTypeByGrid(Grid _grid)
        {
            TileType rtnTileType = TileType.Empty;
            if (HasTileByGrid(_grid))
            {
                rtnTileType = m_tileInfoList[_grid].Type;
            }

            return rtnTileType;
        }

        /// <summary>
        /// Collects the Clone of each matching key. GetTileGridListByFaceID does the same match but
        /// returns the keys themselves.
        /// </summary>
        public List<Grid> GetGridListByFaceID(int _faceID)
        {
            List<Grid> _rtnList = new List<Grid>();

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.FaceID.Equals(_faceID))
                {
                    _rtnList.Add(pair.Key.Clone);
                }
            }

            return _rtnList;
        }
        /// <summary>
        /// Returns all cells whose type equals the given type, in dictionary order, without
        /// checking the face ID.
        /// </summary>
        public List<Grid> GetGridListByTileType(TileType _type)
        {
            List<Grid> _rtnList = new List<Grid>();

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(_type))
                {
                    _rtnList.Add(pair.Key);
                }
            }

            return _rtnList;
        }

        /// <summary>
        /// Returns the cells of any of the three ghost types, in dictionary order.
        /// </summary>
        public List<Grid> GetGridListByTileType_Ghost()
        {
            List<Grid> _rtnList = new List<Grid>();

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(TileType.Ghost_Blue))
                {
                    _rtnList.Add(pair.Key);
                }
                else if (pair.Value.Type.Equals(TileType.Ghost_Red))
                {
                    _rtnList.Add(pair.Key);
                }
                else if (pair.Value.Type.Equals(TileType.Ghost_Green))
                {
                    _rtnList.Add(pair.Key);
                }
            }

            return _rtnList;
        }


        /// <summary>
        /// Returns the distinct face IDs that still count as remaining, in dictionary order. Types
        /// not covered by the two branches below, such as Block, Locker, Rope, Electro and the
        /// ghost types, add nothing.
        /// </summary>
        public List<int> GetRemainFaceIDList()
        {
            List<int> _rtnList = new List<int>();

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(TileType.Normal) 
                    || pair.Value.Type.Equals(TileType.Hidden) || pair.Value.Type.Equals(TileType.Hidden_Once) || pair.Value.Type.Equals(TileType.Shadow)
                    || pair.Value.Type.Equals(TileType.Freeze) || pair.Value.Type.Equals(TileType.blind) || pair.Value.Type.Equals(TileType.GoldenKey) || pair.Value.Type.Equals(TileType.Character))
                {
                    // Contains keeps each face ID once, even when several tiles of the listed
                    // types share it.
                    if(!_rtnList.Contains(pair.Value.FaceID))
                    {
                        _rtnList.Add(pair.Value.FaceID);
                    }
                }
                else if (pair.Value.Type.Equals(TileType.Number)) 
                {                    
                    if (!_rtnList.Contains(pair.Value.FaceID))
                    {
                        // number and target reduce to target = FaceID - 1. For example, FaceID
                        // 5303 gives number 3 and target 5302, and the Number tile is listed only
                        // when no tile with face 5302 is left.
                        int number = pair.Value.FaceID-5300;
                        int target = 5300 + (number - 1);

                        if (GetGridListByFaceID(target).Count <= 0)
                        {
                            _rtnList.Add(pair.Value.FaceID);
                        }
                    }                                      
                }
            }

            return _rtnList;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Entries added through it skip the face-ID check
        /// in AddTileInfoByGrid.
        /// </summary>
        public Dictionary<Grid, TileInfo> GetDataByDictionary()
        {
            return m_tileInfoList;
        }


        public List<Grid> GetTileGridListByFaceID(int _faceID)
        {
            List<Grid> _rtnList = new List<Grid>();

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.FaceID.Equals(_faceID))
                {
                    _rtnList.Add(pair.Key);
                }
            }

            return _rtnList;
        }

        /// <summary>
        /// Returns the entry count minus Block and BlockByLocker entries; GetRemainTile returns the
        /// cells of this same set. Returns 0, after logging, for a value whose dictionary was never
        /// created.
        /// </summary>
        public int GetTileCount()
        {
            if (m_tileInfoList == null)
            {
                MonoConsole.log("null is null");
                return 0;
            }
            int _rtnValue = m_tileInfoList.Count;

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(TileType.Block) || pair.Value.Type.Equals(TileType.BlockByLocker))
                {
                    _rtnValue -= 1;
                }
            }

            return _rtnValue;
        }

        /// <summary>
        /// Works like GetTileCount but subtracts only Block, so BlockByLocker entries are counted.
        /// </summary>
        public int GetTileCountIncludeLocker()
        {
            int _rtnValue = m_tileInfoList.Count;

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(TileType.Block))
                {
                    _rtnValue -= 1;
                }
            }

            return _rtnValue;
        }

        /// <summary>
        /// Returns the cells of every entry except Block and BlockByLocker, so its Count equals
        /// GetTileCount().
        /// </summary>
        public List<Grid> GetRemainTile()
        {
            List<Grid> result = new List<Grid>();

            foreach (var _pair in m_tileInfoList)
            {
                 if (_pair.Value.Type.Equals(TileType.Block) || _pair.Value.Type.Equals(TileType.BlockByLocker))
                 {
                    continue;
                 }

                result.Add(_pair.Key);
            }

            return result;
        }
        /// <summary>
        /// Also leaves out Locker and Rope. For example, 10 entries with 2 Block, 1 Locker and 1
        /// Rope give 6.
        /// </summary>
        public int GetTileCountExceptLocker()
        {
            int _rtnValue = m_tileInfoList.Count;

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(TileType.Block) || pair.Value.Type.Equals(TileType.BlockByLocker) || pair.Value.Type.Equals(TileType.Locker) || pair.Value.Type.Equals(TileType.Rope))
                {
                    _rtnValue -= 1;
                }
            }

            return _rtnValue;
        }
        public int GetRemainMissionRopeBlockCount()
        {
            int _cnt = 0;
            foreach (var _pair in m_tileInfoList)
            {
                if(_pair.Value.Type.Equals(TileType.Rope))
                {
                    _cnt += 1;
                }
            }

            return _cnt;
        }
        /// <summary>
        /// Counts entries of the three ghost types, the same set GetGridListByTileType_Ghost
        /// returns.
        /// </summary>
        public int GetRemainMissionGhostBlockCount()
        {
            int _cnt = 0;
            foreach (var _pair in m_tileInfoList)
            {
                if (_pair.Value.Type.Equals(TileType.Ghost_Blue))
                {
                    _cnt += 1;
                }
                else if (_pair.Value.Type.Equals(TileType.Ghost_Red))
                {
                    _cnt += 1;
                }
                else if (_pair.Value.Type.Equals(TileType.Ghost_Green))
                {
                    _cnt += 1;
                }
            }

            return _cnt;
        }

        #endregion

        #region TileInfo
        /// <summary>
        /// Wraps the fields in a TileInfo; the success flag from the other overload is discarded.
        /// </summary>
        public void AddTileInfoByGrid(Grid _grid, int _groupID, int _faceID, TileType _type)
        {
            AddTileInfoByGrid(_grid, new TileInfo(_groupID, _faceID, _type));
        }
        /// <summary>
        /// Adds the tile only when the cell has no positive-face tile and the new FaceID is above
        /// 0; otherwise it stores nothing and returns false. It logs on every call, including once
        /// for each entry copied by Clone.
        /// </summary>
        public bool AddTileInfoByGrid(Grid _grid, TileInfo _info)
        {
            Debug.Log("AddTileInfoByGrid set tileInfoList");
            bool rtnValue = false;

            if (!HasTileByGrid(_grid) && 0 < _info.FaceID)
            {
                m_tileInfoList.Add(_grid, _info);
                rtnValue = true;
            }
            return rtnValue;
        }

        public void ReplaceTileInfoByGrid(Grid _grid, int _groupID, int _faceID, TileType _type)
        {
            ReplaceTileInfoByGrid(_grid, new TileInfo(_groupID, _faceID, _type));
        }

        /// <summary>
        /// Overwrites the whole record, including group and type, only when the cell already holds
        /// a positive-face tile and the new FaceID is above 0. Otherwise it returns false and
        /// leaves the entry unchanged.
        /// </summary>
        public bool ReplaceTileInfoByGrid(Grid _grid, TileInfo _info)
        {
            Debug.Log("ReplaceTileInfoByGrid tileInfoList");
            if (!HasTileByGrid(_grid))
            {
                return false;
            }

            if (0 >= _info.FaceID)
            {
                return false;
            }

            m_tileInfoList[_grid] = _info;
            return true;
        }

        /// <summary>
        /// Removes only a cell that HasTileByGrid accepts. Otherwise it logs a warning with the
        /// cell and returns false.
        /// </summary>
        public bool RemoveTileInfoByGrid(Grid _grid)
        {
            bool rtnValue = false;
            if (HasTileByGrid(_grid))
            {
                rtnValue = true;
                m_tileInfoList.Remove(_grid);
            }
            else
            {
                Debug.LogWarning(">>>>> unremoved grid : "+ _grid.ToString());
            }

            return rtnValue;
        }

        /// <summary>
        /// Returns a copy of the stored record, or TileInfo(0, 0, Empty) when the cell has no
        /// positive-face tile. GetTileInfoByGridDirect gives the same results using early returns.
        /// </summary>
        public TileInfo GetTileInfoByGrid(Grid _grid)
        {
            TileInfo rtnValue = new TileInfo(0, 0, TileType.Empty);
            if (HasTileByGrid(_grid))
            {
                rtnValue = m_tileInfoList[_grid];
            }

            return rtnValue;
        }

        public TileInfo GetTileInfoByGridDirect(Grid _grid)
        {
            if (HasTileByGrid(_grid))
            {
                return m_tileInfoList[_grid];
            }

            return new TileInfo(0, 0, TileType.Empty);
        }

        #endregion

        #region HasTile
        /// <summary>
        /// A cell counts as occupied only if its entry exists and its FaceID is above 0. Most
        /// lookups in this struct go through this check.
        /// </summary>
        public bool HasTileByGrid(Grid _grid)
        {
            bool rtnValue = false;
            if (m_tileInfoList.ContainsKey(_grid))
            {
                if (0 < m_tileInfoList[_grid].FaceID)
                {
                    rtnValue = true;
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// Returns true as soon as one entry has the type; the face ID is not checked.
        /// </summary>
        public bool HasTileType(TileType _type)
        {
            bool rtnValue = false;
            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Value.Type.Equals(_type))
                {
                    rtnValue = true;
                    break;
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// Returns true when some other cell holds a tile with the given FaceID. The cell itself
        /// and BlockByLocker tiles are skipped, and the record stored at _grid is not read. For
        /// example, face 7 at the given cell with the only other face 7 on a BlockByLocker tile
        /// gives false.
        /// </summary>
        public bool HasPairedTile(Grid _grid, TileInfo _tileInfo)
        {
            bool rtnValue = false;

            foreach (KeyValuePair<Grid, TileInfo> pair in m_tileInfoList)
            {
                if (pair.Key.Equals(_grid)
                    || pair.Value.Type.Equals(TileType.BlockByLocker))
                {
                    continue;
                }

                if (pair.Value.FaceID.Equals(_tileInfo.FaceID))
                {
                    rtnValue = true;
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// Changes only the type and keeps the group and face ID. It applies to any existing key,
        /// including entries that HasTileByGrid would reject.
        /// </summary>
        public void ChangeTileType(Grid grid, TileType type)
        {
            if(m_tileInfoList.ContainsKey(grid))
            {
                // The indexer returns a copy of the struct, so the changed copy must be stored
                // back on the next lines for the change to last.
                TileInfo value = m_tileInfoList[grid];
                value.Type = type;
                m_tileInfoList[grid] = value;
            }
        }

        #endregion
        #endregion

        #region override
        /// <summary>
        /// Uses the same text layout as PuzzleGroupData.ToString, printing face IDs from Data.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // 1. 화면 출력용 데이터 스트링 생성
            int[,] printData = Data;

            // 2. 로그 스트롱으로 출력
            for (int i = 0; i < m_column; i++)
            {
                sb.Append("{");
                for (int j = 0; j < m_row; j++)
                {
                    sb.Append(string.Format("{0:00}", printData[i, j]));
                    if (j < m_row - 1)
                    {
                        sb.Append(", ");
                    }
                }
                sb.Append("}");

                if (i < m_column - 1)
                {
                    sb.Append(",\n");
                }
            }

            return sb.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Runs one search between cells of a face ID on an int map indexed [column, row]. A 0 cell is
    /// open, and any other value except the searched face ID blocks. With Grid.Invalid as the
    /// target it runs a depth-first search and returns the corner points; with a set target it
    /// tests straight, L-shaped and three-segment routes directly.
    /// </summary>
    public struct FindMapData
    {
        #region Field
        private bool m_isFound;
        private int m_row;
        private int m_column;
        private int m_findingFaceID;
        private Grid m_start;
        private Grid m_target;
        /// <summary>
        /// A 1 marks cells on the current depth-first path, and cells are reset to 0 when the
        /// search backs out of them. After a success, the 1s trace the route from the start to the
        /// found cell.
        /// </summary>
        private short[,] m_visit;
        /// <summary>
        /// Held by reference; the search reads this map but never writes to it.
        /// </summary>
        private int[,] m_map;
        #endregion

        #region Constructor
        /// <summary>
        /// m_row comes from the second array dimension and m_column from the first, matching the
        /// [column, row] indexing.
        /// </summary>
        public FindMapData(int[,] _map, int _findingFaceID, Grid _start, Grid _target)
        {
            m_isFound = false;
            m_row = _map.GetLength(1);
            m_column = _map.GetLength(0);
            m_findingFaceID = _findingFaceID;
            m_start = _start;
            m_target = _target;
            m_map = _map;
            m_visit = new short[m_column, m_row];

            for (int i = 0; i < m_column; i++)
            {
                for (int j = 0; j < m_row; j++)
                {
                    m_visit[i, j] = 0;
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Drops the map and visit references; FindingPath cannot run afterwards.
        /// </summary>
        public void Release()
        {
            m_map = null;
            m_visit = null;
        }

        public Grid GetTargetGrid()
        {
            return m_target;
        }

        /// <summary>
        /// When the target is Grid.Invalid, a successful search stores the found cell in m_target,
        /// so a later call on the same value takes the find branch. Returns an empty list when
        /// nothing is found.
        /// </summary>
        public List<Grid> FindingPath()
        {
            List<Grid> rtnList = new List<Grid>();
            if (m_target.Equals(Grid.Invalid))
            {
                if (finding(m_start, Direction.Empty))
                {
                    // WayPoint walks and clears the 1-marked cells of m_visit. The size is passed
                    // as Grid(m_row, m_column), so its Row and Column hold the bounds.
                    rtnList = new WayPoint(m_visit, new Grid(m_row, m_column), m_start, m_target).GetWayPointList();
                }
            }
            else
            {
                rtnList = find();
            }

            return rtnList;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Depth-first search from _current. _direction is the step that reached this cell and _seg
        /// is the number of straight segments used so far. Returns true once a match has been
        /// found.
        /// </summary>
        private bool finding(Grid _current, Direction _direction, int _seg = 0)
        {
            // Once a match is found, any later call returns true at once without touching m_visit.
            if(m_isFound)
            {
                return true;
            }

            // Allows at most three segments. The first step makes _seg 1 and each turn adds 1, so
            // a call reached on a fourth segment fails. For example, right, right, up, left is
            // three segments, and a following down would be a fourth.
            if (3 < _seg)
            {
                return false;
            }

            // The cell is marked before exploring so its neighbours cannot step back onto it.
            m_visit[_current.Column, _current.Row] = 1;

            // 1. 찾는 값인 경우 경로 저장
            if (!_direction.Equals(Direction.Empty) && m_map[_current.Column, _current.Row].Equals(m_findingFaceID))
            {
                // Reached only for a cell holding the face ID, never for the start, because the
                // start call passes Direction.Empty. With no target, the first such cell becomes
                // the target. With a set target, a matching cell that is not the target is
                // unmarked and rejected, so the route cannot pass through it.
                if (m_target.Equals(Grid.Invalid))
                {
                    m_target = _current;
                    m_isFound = true;
                    return true;
                }
                else if (_current.Equals(m_target))
                {
                    m_isFound = true;
                    return true;
                }
                else
                {
                    m_visit[_current.Column, _current.Row] = 0;
                    return false;
                }
            }

            // 2. 방향 관리
            DirectionGrid dirManager = new DirectionGrid(4);

            // 3. 재귀적 건색
            for (int i = 0; i < dirManager.DirectionCount; i++)
            {
                // Neighbours are tried in index order 0 to 3. Only in-range cells that are
                // unmarked and either open (0) or holding the face ID are entered.
                Grid nextGrid = _current + dirManager.GetGridByIndex(i);

                // 3-a. 검색가능한 범위 검색
                if (0 <= nextGrid.Row && nextGrid.Row < m_row && 0 <= nextGrid.Column && nextGrid.Column < m_column)
                {
                    // 3-b. 미검색 위치 또는 목표 위치
                    if (m_visit[nextGrid.Column, nextGrid.Row].Equals(0))
                    {
                        // 3-c. 진행가능한 위치만 탐색
                        if (m_map[nextGrid.Column, nextGrid.Row].Equals(0) || m_map[nextGrid.Column, nextGrid.Row].Equals(m_findingFaceID))
                        {
                            // These labels match GetDirectionByIndex. Only whether two labels are
                            // equal matters, because they are used to count turns.
                            Direction tmpDir = Direction.Empty;

                            switch (i)
                            {
                                case 0:
                                    tmpDir = Direction.Left;
                                    break;
                                case 1:
                                    tmpDir = Direction.Down;
                                    break;
                                case 2:
                                    tmpDir = Direction.Right;
                                    break;
                                case 3:
                                    tmpDir = Direction.Up;
                                    break;
                            }

                            // Keeping the same direction stays in the current segment. Any other
                            // direction, including the first step from Empty, starts a new one.
                            int segmentValue = tmpDir.Equals(_direction) ? _seg : _seg + 1;

                            // 재귀호출
                            if (finding(nextGrid, tmpDir, segmentValue))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // Unmarking on failure lets another route, possibly one with fewer turns, pass through
            // this cell later.
            m_visit[_current.Column, _current.Row] = 0;
            dirManager.Release();

            return false;
        }

        /// <summary>
        /// Tests fixed route shapes between m_start and m_target without recursion. Returns the
        /// start, the corner cells and the target, or an empty list. The start and target must
        /// differ and hold the same map value.
        /// </summary>
        private List<Grid> find()
        {
            List<Grid> rtnPath = new List<Grid>();

            // 1. 시작 지점이 도착 지점이 아니고, 맵 데이터가 같은 경우만 생성
            if (!m_start.Equals(m_target) && m_map[m_start.Column, m_start.Row].Equals(m_map[m_target.Column, m_target.Row]))
            {
                bool isFound = false;
                List<Grid> tmpList = new List<Grid>();

                // 2. 직진 경로 확인 (행 또는 열이 같은 경우만 확인)
                if (m_start.Row.Equals(m_target.Row))
                {
                    // Same row: every cell between the two columns in that row must be 0.
                    isFound = checkValidColumn(m_start.Column, m_target.Column, m_start.Row);
                }
                else if (m_start.Column.Equals(m_target.Column))
                {
                    isFound = checkValidRow(m_start.Row, m_target.Row, m_start.Column);
                }

                // 3. 꺾은선 그래프 경로 확인 (직진에 실패한 경우만 확인)
                if (isFound.Equals(false))
                {
                    // 4. 대각선인 경우 ㄴ타입으로 경로 확인
                    if ((m_start.Row < m_target.Row && m_start.Column < m_target.Column)
                     || (m_target.Row < m_start.Row && m_start.Column < m_target.Column)
                     || (m_start.Row < m_target.Row && m_target.Column < m_start.Column)
                     || (m_target.Row < m_start.Row && m_target.Column < m_start.Column))
                    {
                        // For cells that differ in both row and column, tries the corner at
                        // (target row, start column) first, then the one at (start row, target
                        // column). Each corner must be 0 and both legs must be clear.
                        if (checkValidRow(m_start.Row, m_target.Row, m_start.Column) && checkValidColumn(m_start.Column, m_target.Column, m_target.Row) && m_map[m_start.Column, m_target.Row].Equals(0))
                        {
                            tmpList.Add(new Grid(m_target.Row, m_start.Column));
                            isFound = true;
                        }
                        else if (checkValidColumn(m_start.Column, m_target.Column, m_start.Row) && checkValidRow(m_start.Row, m_target.Row, m_target.Column) && m_map[m_target.Column, m_start.Row].Equals(0))
                        {
                            tmpList.Add(new Grid(m_start.Row, m_target.Column));
                            isFound = true;
                        }
                    }

                    if (isFound.Equals(false))
                    {
                        // Tries three-segment routes through a shared row. The route moves from
                        // the start's row to row start.Row + offset in the start's column, crosses
                        // that row to the target's column, then moves along the target's column to
                        // the target. Offsets go 0, +1, -1, +2, -2 and so on outward; once one
                        // side leaves the board, resetSign keeps stepping away on the other side
                        // only.
                        bool resetSign = false;
                        int row = 0;
                        for (int i = 0; i < m_row; i++)
                        {
                            if (resetSign)
                            {
                                // After a reset, the offset only grows in size and keeps its sign.
                                row = (row < 0 ? -1 : 1) * (Mathf.Abs(row) + 1);
                            }
                            else
                            {
                                int tmpRow = row;

                                if (0 < i)
                                {
                                    if (i % 2 == 1)
                                    {
                                        tmpRow = Mathf.Abs(row) + 1;
                                    }
                                    else
                                    {
                                        tmpRow *= -1;
                                    }
                                }

                                // Example with 5 rows and start row 3: offsets go 0, 1, -1, then
                                // +2 would reach row 5, so it flips to -2. The next pass, under
                                // resetSign, gives -3, which is row 0.
                                if (m_row <= m_start.Row + tmpRow || m_start.Row + tmpRow < 0)
                                {
                                    resetSign = true;
                                    if (i % 2 == 1)
                                    {
                                        tmpRow *= -1;
                                    }
                                    else
                                    {
                                        tmpRow = Mathf.Abs(row) + 1;
                                    }

                                    row = tmpRow;
                                }
                                else
                                {
                                    row = tmpRow;
                                }
                            }

                            // Offset 0 makes startGrid the start cell itself, which passes the
                            // check below only if the map value there is 0.
                            int targetRow = m_start.Row + row;
                            Grid startGrid = new Grid(targetRow, m_start.Column);
                            Grid endGrid = new Grid(targetRow, m_target.Column);

                            // Both corners must be open, the crossing row must be clear between
                            // the two columns, and each vertical leg must be clear between its
                            // ends.
                            if (m_map[startGrid.Column, startGrid.Row].Equals(0) && m_map[endGrid.Column, endGrid.Row].Equals(0)
                                && checkValidColumn(m_start.Column, m_target.Column, targetRow)
                                && checkValidRow(m_start.Row, startGrid.Row, startGrid.Column)
                                && checkValidRow(endGrid.Row, m_target.Row, endGrid.Column))
                            {
                                tmpList.Add(startGrid);
                                tmpList.Add(endGrid);
                                isFound = true;
                                break;
                            }
                        }
                    }

                    // 5. ㄷ타입으로 경로 확인
                    if (isFound.Equals(false))
                    {
                        // The same search turned sideways: it picks a shared column using the same
                        // offset order, with corners at (start row, column) and (target row,
                        // column).
                        bool resetSign = false;
                        int column = 0;
                        for (int i = 0; i < m_column; i++)
                        {
                            if (resetSign)
                            {
                                column = (column < 0 ? -1 : 1) * (Mathf.Abs(column) + 1);
                            }
                            else
                            {
                                int tmpColumn = column;

                                if (0 < i)
                                {
                                    if (i % 2 == 1)
                                    {
                                        tmpColumn = Mathf.Abs(column) + 1;
                                    }
                                    else
                                    {
                                        tmpColumn *= -1;
                                    }
                                }

                                if (m_column <= m_start.Column + tmpColumn || m_start.Column + tmpColumn < 0)
                                {
                                    resetSign = true;
                                    if (i % 2 == 1)
                                    {
                                        tmpColumn *= -1;
                                    }
                                    else
                                    {
                                        tmpColumn = Mathf.Abs(column) + 1;
                                    }

                                    column = tmpColumn;
                                }
                                else
                                {
                                    column = tmpColumn;
                                }
                            }

                            int targetColumn = m_start.Column + column;
                            Grid startGrid = new Grid(m_start.Row, targetColumn);
                            Grid endGrid = new Grid(m_target.Row, targetColumn);

                            if (m_map[startGrid.Column, startGrid.Row].Equals(0) && m_map[endGrid.Column, endGrid.Row].Equals(0)
                                && checkValidRow(m_start.Row, m_target.Row, targetColumn)
                                && checkValidColumn(m_start.Column, startGrid.Column, startGrid.Row)
                                && checkValidColumn(endGrid.Column, m_target.Column, endGrid.Row))
                            {
                                tmpList.Add(startGrid);
                                tmpList.Add(endGrid);
                                isFound = true;
                                break;
                            }
                        }
                    }
                }

                // The start comes first, then the corners in the order they were added, then the
                // target.
                if (isFound)
                {
                    rtnPath.Add(m_start);

                    while (0 < tmpList.Count)
                    {
                        Grid addGrid = tmpList[0];
                        tmpList.Remove(addGrid);
                        rtnPath.Add(addGrid);
                    }

                    rtnPath.Add(m_target);

                    tmpList = null;
                }
            }

            return rtnPath;
        }

        /// <summary>
        /// Returns true when every cell strictly between the two rows in the given column is 0; the
        /// end cells are not checked. Adjacent or equal rows check nothing and give true.
        /// </summary>
        private bool checkValidRow(int _startRow, int _targetRow, int _column)
        {
            bool rtnValue = true;
            int gap = _targetRow - _startRow;

            for (int i = 1; i < Mathf.Abs(gap); i++)
            {
                // targetRow simplifies to _startRow + i * sign. For example, start 2 and target 5
                // give gap 3, and rows 3 and 4 are checked.
                int targetRow = _targetRow - gap + i * (gap < 0 ? -1 : 1);
                if (!m_map[_column, targetRow].Equals(0))
                {
                    rtnValue = false;
                    break;
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// The same check along a row: every cell strictly between the two columns must be 0, and
        /// the end cells are not checked.
        /// </summary>
        private bool checkValidColumn(int _startColumn, int _targetColumn, int _row)
        {
            bool rtnValue = true;
            int gap = _targetColumn - _startColumn;

            for (int i = 1; i < Mathf.Abs(gap); i++)
            {
                int targetColumn = _targetColumn - gap + i * (gap < 0 ? -1 : 1);
                if (!m_map[targetColumn, _row].Equals(0))
                {
                    rtnValue = false;
                    break;
                }
            }

            return rtnValue;
        }
        #endregion
    }

    /// <summary>
    /// Turns the cells marked 1 in a visit matrix into the list of points where the route changes
    /// direction, ending with the end cell.
    /// </summary>
    public struct WayPoint
    {
        #region Field
        private List<Grid> m_gridList;
        #endregion

        #region Constructor
        /// <summary>
        /// Starts at _startGrid and keeps moving to the first neighbour, in index order, that is
        /// marked 1. It clears each cell it leaves, so it never steps back. The loop runs until it
        /// reaches _endGrid, so the marks must form a connected chain from start to end, as a
        /// successful FindMapData search leaves them.
        /// </summary>
        public WayPoint(short[,] _visitData, Grid _size, Grid _startGrid, Grid _endGrid)
        {
            m_gridList = new List<Grid>();

            Grid currentGrid = _startGrid;
            Direction beforeDirection = Direction.Empty;
            DirectionGrid dirManager = new DirectionGrid(4);

            while (!currentGrid.Equals(_endGrid))
            {
                for (int i = 0; i < dirManager.DirectionCount; i++)
                {
                    Grid serachGrid = currentGrid + dirManager.GetGridByIndex(i);

                    if (0 <= serachGrid.Row && serachGrid.Row < _size.Row && 0 <= serachGrid.Column && serachGrid.Column < _size.Column && _visitData[serachGrid.Column, serachGrid.Row].Equals(1))
                    {
                        Direction curDirection = Direction.Empty;

                        // The labels only need to tell axes and signs apart. On the same row, a
                        // larger column is Down and a smaller one is Up; a larger row is Left and
                        // a smaller one is Right.
                        if (currentGrid.Row.Equals(serachGrid.Row))
                        {
                            if (currentGrid.Column < serachGrid.Column)
                            {
                                curDirection = Direction.Down;
                            }
                            else
                            {
                                curDirection = Direction.Up;
                            }
                        }
                        else if (currentGrid.Row < serachGrid.Row)
                        {
                            curDirection = Direction.Left;
                        }
                        else
                        {
                            curDirection = Direction.Right;
                        }

                        // The start is always recorded, because beforeDirection begins as Empty;
                        // after that, only cells where the label changes are added. For example,
                        // three steps along one row and then one along a column record the start
                        // and the cell where the route turns.
                        if (!beforeDirection.Equals(curDirection))
                        {
                            m_gridList.Add(currentGrid);
                            beforeDirection = curDirection;
                        }

                        // This writes into the caller's array, so the visit matrix of the
                        // FindMapData value is cleared along the route.
                        _visitData[currentGrid.Column, currentGrid.Row] = 0;
                        currentGrid = serachGrid;
                        break;
                    }
                }
            }

            // The end cell is added whether or not the last step changed direction.
            m_gridList.Add(_endGrid);
            dirManager.Release();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<Grid> GetWayPointList()
        {
            return m_gridList;
        }
        #endregion
    }
}
