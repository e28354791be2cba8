/*
 * Builds a puzzle board's tiles from an integer grid of group keys. ConvertRowArrayToPuzzleData
 * groups cells by key and folds hidden, hidden-once and shadow cells into another group while
 * remembering their positions. It writes fixed-type groups straight into the result, then splits
 * each remaining even-sized group into random cell pairs, each taking a face ID drawn from a
 * random pool. Depending on shared game and match state, at most one skill or golden key pair and
 * at most one character pair replace ordinary pairs. The other methods convert between jagged and
 * rectangular arrays, print a jagged array and map IDs to tile types.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Game
{
	/// <summary>
	/// 퍼즐 유틸리티
	/// </summary>
	public class PuzzleUtility {

		/// <summary>
		/// Throws on construction, so the class is only used through its static members.
		/// </summary>
		public PuzzleUtility() {
			throw new UnityException( "Static Class" );
		}

		/// <summary>
		/// 2차원 jagged 배열을 2차원 배열 전환
		/// </summary>
		/// <param name="_jaggedArray">Jagged array.</param>
		public static int[,] ConvertJaggedArrayToDimArray( int[][] _jaggedArray ) {
			// The column count comes from row 0 alone. A shorter later row leaves zeros at its
			// end, a longer one throws IndexOutOfRangeException, and an empty outer array throws
			// on _jaggedArray[0].
			int[,] dimentionArray = new int[ _jaggedArray.GetLength(0), _jaggedArray[0].GetLength(0) ];
			for ( int row = 0; row < _jaggedArray.GetLength(0); row ++ ) {
				for ( int column = 0; column < _jaggedArray[row].GetLength(0); column ++ ) {
					dimentionArray[ row, column ] = _jaggedArray[ row ][ column ];
				}
			}
			return dimentionArray;
		}

		/// <summary>
		/// 2차원 배열을 2차원 jagged 배열로 전환
		/// </summary>
		/// <param name="_dimArray">Dim array.</param>
		public static int[][] ConvertDimArrayToJaggedArray( int[,] _dimArray ) {
			// Each row becomes its own array of GetLength(1) values, so all jagged rows have the
			// same length; a 2x3 input gives two arrays of three.
			int[][] jaggedArray = new int[ _dimArray.GetLength(0) ][];
			for ( int row = 0; row < _dimArray.GetLength(0); row ++ ) {
				int[] jagged = new int[ _dimArray.GetLength(1) ];
				for ( int column = 0; column < _dimArray.GetLength(1); column ++ ) {
					jagged[ column ] = _dimArray[ row, column ];
				}
				jaggedArray[ row ] = jagged;
			}
			return jaggedArray;
		}

		/// <summary>
		/// 2차원 jagged 배열을 jagged 타입의 퍼즐 데이터로 변환 
		/// </summary>
		/// <param name="_rowData">Row data.</param>
		public static int[][] ConvertRowMapDataToPuzzleData( int[][] _rowData, int nPairsNum ) {
			// Goes through the rectangular form because ConvertRowArrayToPuzzleData takes int[,];
			// the Data grid of the built PuzzleData comes back reshaped as jagged.
			int[,] dimRowData = ConvertJaggedArrayToDimArray( _rowData );
			int[,] convertedData = ConvertRowArrayToPuzzleData( dimRowData, nPairsNum ).Data;
			return ConvertDimArrayToJaggedArray( convertedData );
		}

		/// <summary>
		/// Takes the TILE_ID_HIDDEN cells out of the dictionary and appends them to group 1, so
		/// they are paired with that group's cells. The caller's list is replaced by the
		/// dictionary's own list, so the pairing loop can type these cells as Hidden. Group 1 must
		/// exist whenever hidden cells are present, or the indexer throws KeyNotFoundException.
		/// </summary>
		static void setHiddenBlock(ref Dictionary<int, List<Grid>> datas, ref List<Grid> hiddenGridList) {
			if ( datas.ContainsKey(PuzzleConstants.TILE_ID_HIDDEN) ) {
				hiddenGridList = datas[ PuzzleConstants.TILE_ID_HIDDEN ];
				datas.Remove(PuzzleConstants.TILE_ID_HIDDEN);

				List<int> idExceptList = new List<int>();
				foreach(int id in datas.Keys) {
					if(!isIgnoreGroupID(id)) {
						idExceptList.Add(id);
					}
				}
				
				int minId = 1;
				List<Grid> firstIDList = datas[ minId ];
				datas.Remove(minId);
				// Merging changes group 1's parity. For example, 6 cells plus 2 hidden gives 8 and
				// pairs, but 6 plus 1 gives 7, and the pairing loop then skips the whole group.
				foreach ( Grid grid in hiddenGridList ) {
					firstIDList.Add(grid);
				}
				datas.Add( minId, firstIDList );
			}
		}

		/// <summary>
		/// Does the same as setHiddenBlock for TILE_ID_HIDDEN_ONCE cells, except that the target
		/// group depends on idExceptList.
		/// </summary>
		static void setHiddenOnce(ref Dictionary<int, List<Grid>> datas, ref List<Grid> hiddenOnceGridList) {
			if ( datas.ContainsKey(PuzzleConstants.TILE_ID_HIDDEN_ONCE) ) {
				hiddenOnceGridList = datas[ PuzzleConstants.TILE_ID_HIDDEN_ONCE ];
				datas.Remove(PuzzleConstants.TILE_ID_HIDDEN_ONCE);
				
				List<int> idExceptList = new List<int>();
				foreach(int id in datas.Keys) {
					if(!isIgnoreGroupID(id)) {
						idExceptList.Add(id);
					}
				}
				
				List<Grid> firstIDList = new List<Grid>();
				int minId = 0;
				// When at least one remaining key is not ignored by isIgnoreGroupID, the cells
				// join group 1. For example, if only blocks and lockers remain, the list is empty
				// and the cells become a new group 0 that is paired only among itself.
				if(1 <= idExceptList.Count) {
					minId = 1;
					firstIDList = datas[ minId ];
					datas.Remove(minId);
				}

				foreach ( Grid grid in hiddenOnceGridList ) {
					firstIDList.Add( grid );
				}
				datas.Add( minId, firstIDList );
			}
		}

		/// <summary>
		/// Does the same merge as setHiddenBlock for TILE_ID_SHADOW cells, which are later typed
		/// Shadow; group 1 must exist here too.
		/// </summary>
		static void setShadowBlock(ref Dictionary<int, List<Grid>> datas, ref List<Grid> shadowGridList) {
			if ( datas.ContainsKey(PuzzleConstants.TILE_ID_SHADOW) ) {
				shadowGridList = datas[ PuzzleConstants.TILE_ID_SHADOW ];
				datas.Remove(PuzzleConstants.TILE_ID_SHADOW);
				
				List<int> idExceptList = new List<int>();
				foreach(int id in datas.Keys) {
					if(!isIgnoreGroupID(id)) {
						idExceptList.Add(id);
					}
				}
				
				int minId = 1;
				List<Grid> firstIDList = datas[ minId ];
				datas.Remove(minId);
				foreach ( Grid grid in shadowGridList ) {
					firstIDList.Add(grid);
				}
				datas.Add( minId, firstIDList );
			}
		}

		/// <summary>
		/// Writes the special groups that are never paired straight into result, using the group
		/// key as both group ID and face ID. It then deletes those keys, so the pairing loop never
		/// sees them.
		/// </summary>
		static void setRemoveGroup(ref Dictionary<int, List<Grid>> datas, ref PuzzleData result) {
			List<int> removeIds = new List<int>();
			
			// 차단, 잠금, 로프, 숫자, 전기, 순서는 제거 리스트에 추가
			foreach(KeyValuePair<int,List<Grid>> groupData in datas) {
				bool isRemove = false;
				TileType tileType = TileType.Empty;
				if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_BLOCK ) || groupData.Key.Equals( PuzzleConstants.TILE_ID_BLOCK2 ) ) {
					isRemove = true;
					tileType = TileType.Block;
				}
				else if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_LOCKER_GREEN ) 
				         || groupData.Key.Equals( PuzzleConstants.TILE_ID_LOCKER_ORANGE ) 
				         || groupData.Key.Equals( PuzzleConstants.TILE_ID_LOCKER_BLUE ) ) {
					isRemove = true;
					tileType = TileType.Locker;
				}
				else if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_GREEN ) 
				         || groupData.Key.Equals( PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_ORANGE ) 
				         || groupData.Key.Equals( PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_BLUE ) ) {
					isRemove = true;
					tileType = TileType.BlockByLocker;
				}
				else if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_ROPE_BLUE ) 
			    	     || groupData.Key.Equals( PuzzleConstants.TILE_ID_ROPE_RED ) 
				         || groupData.Key.Equals( PuzzleConstants.TILE_ID_ROPE_GREEN )  ) {
					isRemove = true;
					tileType = TileType.Rope;
				}
				else if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_GHOST_BLUE ) ) {
					isRemove = false;
					tileType = TileType.Ghost_Blue;
				}
				else if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_GHOST_RED ) ) {
					isRemove = false;
					tileType = TileType.Ghost_Red;
				}
				else if ( groupData.Key.Equals( PuzzleConstants.TILE_ID_GHOST_GREEN ) ) {
					isRemove = false;
					tileType = TileType.Ghost_Green;
				}
				else {
					// Floors the key to its hundred: 5304 gives 5300 (Number), 6017 gives 6000
					// (Electro) and 6105 gives 6100 (Order). Keys in other hundreds stay in the
					// dictionary and are paired.
					int temp = Mathf.FloorToInt(groupData.Key / 100f) * 100;
					if ( temp.Equals( PuzzleConstants.TILE_ID_NUMBER_ZERO ) ) {
						isRemove = true;
						tileType = TileType.Number;
					}
					else if ( temp.Equals( PuzzleConstants.TILE_ID_ELELTRO ) ) {
						isRemove = true;
						tileType = TileType.Electro;
					}
					else if ( temp.Equals( PuzzleConstants.TILE_ID_ORDER ) ) {
						isRemove = true;
						tileType = TileType.Order;
					}
				}
				
				if ( isRemove ) {
					removeIds.Add( groupData.Key );
					foreach ( Grid grid in datas[ groupData.Key ] ) {
						result.AddTileInfoByGrid( grid, groupData.Key, groupData.Key, tileType );
					}
				}
			}
			
			// Keys are deleted in this second loop because changing a Dictionary while enumerating
			// it with foreach throws InvalidOperationException.
			while( 0 < removeIds.Count ) {
				int removeId = removeIds[ 0 ];
				removeIds.Remove( removeId );
				
				// Remove List
				List<Grid> removeGroupData = datas[ removeId ];
				datas.Remove( removeId );
				removeGroupData.Clear();
				removeGroupData = null;
			}
			removeIds.Clear();
			removeIds = null;
		}

		/// <summary>
		/// Puzzle타입 배열을 그룹별로 행렬 데이터를 PuzzleData
		/// </summary>
		public static PuzzleData ConvertRowArrayToPuzzleData( int[,] _rowArray, int nPairsNum = 0 ) {
			// The board size comes from MAX_ROW and MAX_COLUMN, not from the input array.
			PuzzleData result = new PuzzleData( PuzzleConstants.MAX_ROW, PuzzleConstants.MAX_COLUMN );

			PuzzleGroupData puzzleGroupData = new PuzzleGroupData( PuzzleConstants.MAX_ROW, PuzzleConstants.MAX_COLUMN );
			puzzleGroupData.Data = _rowArray;

			// The helpers below treat each key as a group ID and its list as that group's cells.
			Dictionary<int, List<Grid>> dataDic = puzzleGroupData.GetDataByDictionary();
			List<Grid> hiddenQuestionList = new List<Grid>();
			// Order matters here. Each of the three helpers removes its key and folds its cells
			// into another group, and setRemoveGroup must run before pairing so that fixed-type
			// groups are not paired.
			setHiddenBlock( ref dataDic, ref hiddenQuestionList );
			
			List<Grid> hiddenOnceQuestionList = new List<Grid>();
			setHiddenOnce( ref dataDic, ref hiddenOnceQuestionList );
			
			List<Grid> shadowList = new List<Grid>();
			setShadowBlock( ref dataDic, ref shadowList );
			
			// The ghost lists are the dictionary's own list objects. The ghost groups are still
			// paired, and these lists only decide the Ghost type of each paired cell.
			List<Grid> ghostDataBlue = new List<Grid>();
			if ( dataDic.ContainsKey( PuzzleConstants.TILE_ID_GHOST_BLUE ) ) {
				Debug.Log( "그룹 데이터에 고스트 블루 존재" );
				ghostDataBlue = dataDic[ PuzzleConstants.TILE_ID_GHOST_BLUE ];
			}

			List<Grid> ghostDataRed = new List<Grid>();
			if ( dataDic.ContainsKey( PuzzleConstants.TILE_ID_GHOST_RED ) ) {
				Debug.Log( "그룹 데이터에 고스트 레드 존재" );
				ghostDataRed = dataDic[ PuzzleConstants.TILE_ID_GHOST_RED ];
			}
			
			List<Grid> ghostDataGreen = new List<Grid>();
			if ( dataDic.ContainsKey( PuzzleConstants.TILE_ID_GHOST_GREEN ) ) {
				Debug.Log( "그룹 데이터에 고스트 그린 존재" );
				ghostDataGreen = dataDic[ PuzzleConstants.TILE_ID_GHOST_GREEN ];
			}
			
			// TILE_ID_BLOCK, TILR_ID_LOCKER, TILR_ID_BLOCK_BY_LOCKER, TILR_ID_NUMBER, TILR_ID_ELECTRO, TILR_ID_ORDER 데이터 추가
			setRemoveGroup( ref dataDic, ref result );
			
			List<int> groupIds = new List<int>();
			int nPairsCout = nPairsNum;
			// A zero nPairsNum falls back to shared map data. The single-play map's pairs are read
			// first; when pvpPlaymap is set, the first PVP map's pairs overwrite that value.
			if ( nPairsCout == 0 ) {
				if(SharedIngameData.instance.playmap != null) {
					nPairsCout = SharedIngameData.instance.playmap.pairs;
				}
				else {
					Debug.Log("SharedIngameData.instance.playmap == null");
				}
				
				if(SharedPVPJoinData.instance.pvpPlaymap != null) {
					nPairsCout = SharedPVPJoinData.instance.pvpPlaymap[0].pairs;
				} else {
					Debug.Log("SharedPVPJoinData.instance.pvpPlaymap[ScenePuzzle.Instance.GetCurrentStageIndex()] == null");
				}
			}
			// Capped at 46, the size of the face pool below.
			if(nPairsCout>46){
				nPairsCout=46;
			}
			List<int> totalGroupIds = new List<int>();
			
			// Draws distinct random indexes from 0 to 45, because Random.Range's int upper bound
			// is exclusive, until nPairsCout are collected; for example, 10 pairs gives ten
			// different indexes in random order.
			while(totalGroupIds.Count != nPairsCout)
			{
				int num = UnityEngine.Random.Range(0,46);
				Debug.Log("Randum Number : "+num.ToString());
				if(!totalGroupIds.Contains(num))
				{
					totalGroupIds.Add(num);
				}
			}

			int skillFaceID = 0;

			bool isCheckSkillTile = false;
			bool isCheckChar = false;
			// In these match modes one skill face is chosen: Frozen or Blind at even odds. It goes
			// to the first pair whose two cells are both Normal. In any other mode, single play
			// (NONE) included, skillFaceID stays 0 and no skill pair is placed.
			if(SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE ||
			   SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR ||
			   SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_TEAM ||
			   SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.TEAM ||
			   SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NORMAL_MATCH){
				int num = UnityEngine.Random.Range(0, 2);
				if(num == 0)
					skillFaceID = PuzzleConstants.TILE_ID_PVPSKILL_FROZEN;
				else
					skillFaceID = PuzzleConstants.TILE_ID_PVPSKILL_BLIND;
			}

			int count=0;
			// Each remaining group is paired on its own, but groupIds carries over between groups.
			// Faces are therefore drawn without repeats across the whole board until the pool runs
			// out and is refilled.
			foreach ( KeyValuePair<int, List<Grid>> groupData in dataDic ) {
				count++;
                
				// Copied into a new list so that removing cells while pairing leaves the
				// dictionary's lists untouched.
				List<Grid> oriGridDatas = new List<Grid>();
				foreach( Grid grid in groupData.Value ) {
					oriGridDatas.Add( grid.Clone );
				}
				
				#region 최대 그룹별 숫자를 정하여 셔플한후 생성
				if(groupIds.Count <= 0) {
					for(int i = 0; i < totalGroupIds.Count; i ++) {
						int id = totalGroupIds[i];
						groupIds.Add(id);
					}
				}
				#endregion
				
				// Groups with an odd cell count are skipped whole and get no tile; for example, a
				// group of 5 cells adds nothing to result.
				if( oriGridDatas.Count % 2 == 0 ) {
					while(0 < oriGridDatas.Count) {
						// Refilling from totalGroupIds when the pool is empty means a face repeats
						// only after every face has been used once; with 10 faces and 14 pairs,
						// four faces appear on two pairs.
						if(groupIds.Count <= 0) {
							for(int i = 0; i < totalGroupIds.Count; i ++) {
								int id = totalGroupIds[i];
								groupIds.Add(id);
							}
						}
						
						// 랜덤으로 개수를 뽑아 그룹에 넣어줌
						Grid firstRandomGrid = oriGridDatas[ Random.Range( 0, oriGridDatas.Count ) ];
						oriGridDatas.Remove( firstRandomGrid );

						Grid secondRandomGrid = oriGridDatas[ Random.Range( 0, oriGridDatas.Count ) ];
						oriGridDatas.Remove( secondRandomGrid );

						int groupID = groupData.Key;
						int pairedFaceID = 0;
						
						TileType firstTileType = TileType.Normal;
						// A cell found in none of the lists stays Normal, and only a pair of two
						// Normal cells can become a special pair.
						if ( hiddenQuestionList.Contains( firstRandomGrid ) )
							firstTileType = TileType.Hidden;
						if ( hiddenOnceQuestionList.Contains( firstRandomGrid ) )
							firstTileType = TileType.Hidden_Once;
						else if ( shadowList.Contains( firstRandomGrid ) )
							firstTileType = TileType.Shadow;
						else if ( ghostDataBlue.Contains( firstRandomGrid ) )
							firstTileType = TileType.Ghost_Blue;
						else if ( ghostDataRed.Contains( firstRandomGrid ) )
							firstTileType = TileType.Ghost_Red;
						else if ( ghostDataGreen.Contains( firstRandomGrid ) )
							firstTileType = TileType.Ghost_Green;
						
						TileType secondTileType = TileType.Normal;
						if ( hiddenQuestionList.Contains( secondRandomGrid ) )
							secondTileType = TileType.Hidden;
						else if ( hiddenOnceQuestionList.Contains( secondRandomGrid ) )
							secondTileType = TileType.Hidden_Once;
						else if ( shadowList.Contains( secondRandomGrid ) )
							secondTileType = TileType.Shadow;
						else if ( ghostDataBlue.Contains( secondRandomGrid ) )
							secondTileType = TileType.Ghost_Blue;
						else if ( ghostDataRed.Contains( secondRandomGrid ) )
							secondTileType = TileType.Ghost_Red;
						else if ( ghostDataGreen.Contains( secondRandomGrid ) )
							secondTileType = TileType.Ghost_Green;

						// A face is drawn for every pair, special ones included, so a skill,
						// golden key or character pair still uses up one face from the pool.
						int randIndex = Random.Range(0, groupIds.Count);
						pairedFaceID = groupIds[randIndex];
						groupIds.Remove(pairedFaceID);
						
						// 일반 타일(다른 타일에 대한 빈 칸)
						if (secondTileType == TileType.Normal 
							&& firstTileType == TileType.Normal) {
							// The skill pair uses skillFaceID as the face ID for both cells, and
							// the flag limits it to one pair per call.
							if(skillFaceID != 0 && !isCheckSkillTile) {
								// 스킬 타일
								if(skillFaceID == PuzzleConstants.TILE_ID_PVPSKILL_FROZEN) {
									firstTileType = TileType.Freeze;
									secondTileType = TileType.Freeze;
								} else {
									firstTileType = TileType.blind;
									secondTileType = TileType.blind;
								}

								result.AddTileInfoByGrid( firstRandomGrid, groupID, skillFaceID, firstTileType );
								result.AddTileInfoByGrid( secondRandomGrid, groupID, skillFaceID, secondTileType );
								isCheckSkillTile = true;
							}
							else if(SharedIngameData.instance.gameType == GAME_TYPE.PUZZLE && SharedIngameData.instance.bossStageInfo == null
							        && SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NONE){
								// The golden key pair shares isCheckSkillTile with the skill pair,
								// so at most one of the two is placed per call.
								if(SharedIngameData.instance.m_bIsTreasureKey && !isCheckSkillTile){//황금열쇠타일
									firstTileType = TileType.GoldenKey;
									secondTileType = TileType.GoldenKey;
									
									result.AddTileInfoByGrid( firstRandomGrid, groupID, PuzzleConstants.TILE_ID_GOLDEN_KEY, firstTileType );
									result.AddTileInfoByGrid( secondRandomGrid, groupID, PuzzleConstants.TILE_ID_GOLDEN_KEY, secondTileType );
									isCheckSkillTile = true;
								}
								else{
									setTileGrid(ref isCheckChar, ref result, ref firstTileType, ref secondTileType,
									            ref firstRandomGrid, ref secondRandomGrid, groupID, pairedFaceID);
								}
							}
							else {
								setTileGrid(ref isCheckChar, ref result, ref firstTileType, ref secondTileType,
								            ref firstRandomGrid, ref secondRandomGrid, groupID, pairedFaceID);
							}
						}
						else {
							// Ordinary faces are stored one higher than the pool index, so indexes
							// 0 to 45 become face IDs 1 to 46, all inside getTileTypeByFaceID's
							// Normal range.
							result.AddTileInfoByGrid(firstRandomGrid, groupID, pairedFaceID + 1, firstTileType);
							result.AddTileInfoByGrid(secondRandomGrid, groupID, pairedFaceID + 1, secondTileType);
						}
					}
				}
			}
			groupIds.Clear();
			groupIds = null;

			totalGroupIds.Clear();
			totalGroupIds = null;

			hiddenQuestionList.Clear();
			hiddenQuestionList = null;
			
			hiddenOnceQuestionList.Clear();
			hiddenOnceQuestionList = null;
			
			shadowList.Clear();
			shadowList = null;

			ghostDataBlue.Clear();
			ghostDataBlue = null;

			ghostDataRed.Clear();
			ghostDataRed = null;

			ghostDataGreen.Clear();
			ghostDataGreen = null;

			puzzleGroupData.Clear();

			return result;
		}
		/// <summary>
		/// Places either the board's single character pair or an ordinary pair with face
		/// pairedFaceID + 1. The character pair is used at most once per call, only in single-play
		/// puzzle mode with no boss stage and a limited-stage map whose stageNum is above 5. The
		/// ref parameters let the caller see the updated isCheckChar and tile types.
		/// </summary>
		static void setTileGrid(ref bool isCheckChar, ref PuzzleData result, ref TileType firstTileType, ref TileType secondTileType, 
		                 ref Grid firstRandomGrid, ref Grid secondRandomGrid, int groupID, int pairedFaceID){
			if(isCheckChar == false) {
				if(SharedIngameData.instance.gameType == GAME_TYPE.PUZZLE && SharedIngameData.instance.bossStageInfo == null
				   && SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NONE) {
					if(!(SharedIngameData.instance.playmap == null) && !SharedIngameData.instance.playmap.unlimitStage){
						if(SharedIngameData.instance.playmap.stageNum > 5){
							firstTileType = TileType.Character;
							secondTileType = TileType.Character;
							// The face ID is TILE_ID_CHARACTER_NONE plus the active character's
							// numeric value; for example, value 3 gives 7203, which
							// getTileTypeByFaceID reads as Character.
							int charId = PuzzleConstants.TILE_ID_CHARACTER_NONE + (int)Player.instance.m.activeCharacter;
							result.AddTileInfoByGrid( firstRandomGrid, groupID, charId, firstTileType );
							result.AddTileInfoByGrid( secondRandomGrid, groupID, charId, secondTileType );
							isCheckChar = true;
						}
						else {
							result.AddTileInfoByGrid(firstRandomGrid, groupID, pairedFaceID + 1, firstTileType);
							result.AddTileInfoByGrid(secondRandomGrid, groupID, pairedFaceID + 1, secondTileType);
						}
					}
					else {
						result.AddTileInfoByGrid(firstRandomGrid, groupID, pairedFaceID + 1, firstTileType);
						result.AddTileInfoByGrid(secondRandomGrid, groupID, pairedFaceID + 1, secondTileType);
					}
				}
				else {
					result.AddTileInfoByGrid(firstRandomGrid, groupID, pairedFaceID + 1, firstTileType);
					result.AddTileInfoByGrid(secondRandomGrid, groupID, pairedFaceID + 1, secondTileType);
				}
			}
			else {
				result.AddTileInfoByGrid(firstRandomGrid, groupID, pairedFaceID + 1, firstTileType);
				result.AddTileInfoByGrid(secondRandomGrid, groupID, pairedFaceID + 1, secondTileType);
			}
		}

		/// <summary>
		/// 2개의 배열을 합쳐서 퍼즐 데이터로 변환
		/// </summary>
		/// <returns>The array to puzzle data by cooperation.</returns>
		/// <param name="_rowData">Row data.</param>
		/// <param name="_convertData">Convert data.</param>
		public static PuzzleData ConvertArrayToPuzzleDataByCooperation( int[,] _rowData, int[,] _convertData ) {
			PuzzleData result = new PuzzleData( PuzzleConstants.MAX_ROW, PuzzleConstants.MAX_COLUMN );
			
			for ( int row = 0; row < _rowData.GetLength(0); row ++ ) {
				for ( int column = 0; column < _rowData.GetLength(1); column ++ ) {
					int groupID = _rowData[ row, column ];
					if ( 0 < groupID ) {
						int faceID = _convertData[ row, column ];
						result.AddTileInfoByGrid( new Grid( column, row ), groupID, faceID, getTileTypeByFaceID( groupID ) );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 2차원 배열을 문자열로 변환
		/// </summary>
		public static string ToStringByJaggedArray( int[][] _jaggedArray ) {
			// Pads each value to at least two digits and wraps each row in braces, separating rows
			// with a comma and newline; [[1,12],[3,4]] gives "{01, 12},\n{03, 04}".
			StringBuilder sb = new StringBuilder();
			int[,] dimentionArray = new int[ _jaggedArray.GetLength(0), _jaggedArray[0].GetLength(0) ];
			for ( int row = 0; row < _jaggedArray.GetLength(0); row ++ ) {
				sb.Append("{");
				for ( int column = 0; column < _jaggedArray[row].GetLength(0); column ++ ) {
					sb.Append(string.Format("{0:00}",_jaggedArray[ row ][ column ]));
					if(column < _jaggedArray[row].GetLength(0) - 1)
						sb.Append(", ");
					
				}
				sb.Append("}");
				if(row < _jaggedArray.GetLength(0) - 1)
					sb.Append(",\n");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns true for keys that are not paired as ordinary groups: blocks, lockers,
		/// blocked-by-locker cells, ropes, the number, electro and order hundreds, shadow, hidden
		/// and hidden-once. Its result only affects the idExceptList count, which matters in
		/// setHiddenOnce.
		/// </summary>
		static bool isIgnoreGroupID( int _groupID ) {
			bool result = false;
			if ( _groupID.Equals( PuzzleConstants.TILE_ID_BLOCK ) || _groupID.Equals( PuzzleConstants.TILE_ID_BLOCK2 )
			    || _groupID.Equals( PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_GREEN ) 
			    || _groupID.Equals( PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_ORANGE ) 
			    || _groupID.Equals( PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_BLUE ) 
			    || _groupID.Equals( PuzzleConstants.TILE_ID_LOCKER_GREEN ) 
			    || _groupID.Equals( PuzzleConstants.TILE_ID_LOCKER_ORANGE ) 
			    || _groupID.Equals( PuzzleConstants.TILE_ID_LOCKER_BLUE )
			    || _groupID.Equals( PuzzleConstants.TILE_ID_ROPE_BLUE ) 
			    || _groupID.Equals( PuzzleConstants.TILE_ID_ROPE_RED ) 
				|| _groupID.Equals( PuzzleConstants.TILE_ID_ROPE_GREEN )) {
				result = true;
			}
			else {
				int temp = Mathf.FloorToInt(_groupID / 100f) * 100;
				if ( temp.Equals( PuzzleConstants.TILE_ID_NUMBER_ZERO ) 
				    || temp.Equals( PuzzleConstants.TILE_ID_ELELTRO )
				    || temp.Equals( PuzzleConstants.TILE_ID_ORDER ) ) {
					result = true;
				}
				else if(_groupID.Equals( PuzzleConstants.TILE_ID_SHADOW)
				        || _groupID.Equals( PuzzleConstants.TILE_ID_HIDDEN_ONCE )
				        || _groupID.Equals( PuzzleConstants.TILE_ID_HIDDEN ) ) {
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Maps an ID to a tile type by range, checking the ranges in order. Anything zero or less,
		/// or in a gap such as 1201 to 2000, stays Empty. For example, 46 is Normal, 1050 Hidden,
		/// 5003 Locker, 6105 Order and 7203 Character.
		/// </summary>
		static TileType getTileTypeByFaceID(int _faceID) {
			TileType type = TileType.Empty;
			if(0 < _faceID) {
				if(_faceID <= 1000) {
					type = TileType.Normal;
				}
				else if ( 1000 < _faceID && _faceID <= 1100 ) {
					type = TileType.Hidden;
				}
				else if ( 1100 < _faceID && _faceID <= 1200 ) {
					type = TileType.Hidden_Once;
				}
				else if ( 2000 < _faceID && _faceID <= 2100 ) {
					type = TileType.Shadow;
				}
				
				// 퍼즐 타입별 Key 정의
				else if ( 5000 < _faceID && _faceID <= 5005 ) {
					type = TileType.Locker;
				}
				else if ( 5100 < _faceID && _faceID <= 5105 ) {
					type = TileType.BlockByLocker;
				}
				else if ( PuzzleConstants.TILE_ID_NUMBER_ZERO < _faceID && _faceID <= (PuzzleConstants.TILE_ID_NUMBER_ZERO + 9) ) {
					type = TileType.Number;
				}
				else if ( PuzzleConstants.TILE_ID_ELELTRO < _faceID && _faceID <= (PuzzleConstants.TILE_ID_ELELTRO + 100) ) {
					type = TileType.Electro;
				}
				else if ( PuzzleConstants.TILE_ID_ORDER < _faceID && _faceID <= (PuzzleConstants.TILE_ID_ORDER + 100) ) {
					type = TileType.Order;
				}
				else if ( PuzzleConstants.TILE_ID_BOOBYTRAP < _faceID && _faceID <= (PuzzleConstants.TILE_ID_BOOBYTRAP + 100) ) {
					type = TileType.BoobyTrap;
				}
				else if ( 6300 < _faceID && _faceID < 6400 ) {
					type = TileType.Rope;
				}
				else if ( _faceID == PuzzleConstants.TILE_ID_GHOST_BLUE ) {
					type = TileType.Ghost_Blue;
				}
				else if ( _faceID == PuzzleConstants.TILE_ID_GHOST_RED ) {
					type = TileType.Ghost_Red;
				}
				else if ( _faceID == PuzzleConstants.TILE_ID_GHOST_GREEN ) {
					type = TileType.Ghost_Green;
				}
				else if ( 9000 < _faceID && _faceID <= 9999 ) {
					type = TileType.Block;
				}
				else if ( _faceID == PuzzleConstants.TILE_ID_PVPSKILL_FROZEN ) {
					type = TileType.Freeze;
				}
				else if ( _faceID == PuzzleConstants.TILE_ID_PVPSKILL_BLIND ) {
					type = TileType.blind;
				}
				else if ( _faceID == PuzzleConstants.TILE_ID_GOLDEN_KEY ) {
					type = TileType.GoldenKey;
				}
				else if ( PuzzleConstants.TILE_ID_CHARACTER_NONE < _faceID && _faceID < 7500 ) {
					type = TileType.Character;
				}
			}
			return type;
		}
	}
}
