using System.Collections.Generic;

namespace Game {
	/// <summary>
	/// A message that a match player broadcasts to the other players of the room, and that comes
	/// back to every player (the sender too). messageType says what it is; mid is the sender,
	/// insteadNPC marks a move made for the NPC. The match server sets pairedBlocksResult on a
	/// PairedBlocks message, and the boards of a shuffle (originData, convertData).
	/// </summary>
	public class SocketBroadcastMessage {
		public BoradcastType messageType;
		public string mid;
		public bool insteadNPC;

		/** UseItem */
		public ItemType itemType;

		/** PairedBlocks: 지운 블록 (row, column 쌍) */
		public List<int[]> removedGrids;
		public int stageNum;
		public int bossHitDamage;
		public string pairedBlocksResult;

		/** UseActiveSkill */
		public string skillCode;
		public float skillValue;
		public string receiveMid;

		/** ShuffleAutoCoop */
		public int autoShuffleCounter;

		/** 보드 */
		public int[][] rowData;
		public int[][] originData;
		public int[][] convertData;

		/// <summary>
		/// The removed blocks as grids, in the order they were sent; none gives an empty list.
		/// </summary>
		public List<Grid> GetGridList() {
			List<Grid> list = new List<Grid>();
			if (removedGrids == null) {
				return list;
			}

			for (int i = 0; i < removedGrids.Count; i++) {
				list.Add(new Grid(removedGrids[i][0], removedGrids[i][1]));
			}
			return list;
		}
	}

	/// <summary>
	/// Builds the broadcasts of the local player (mid is the player's own).
	/// </summary>
	public static class SocketBroadcastMessageFactory {
		static SocketBroadcastMessage _create(BoradcastType type) {
			SocketBroadcastMessage message = new SocketBroadcastMessage();
			message.messageType = type;
			message.mid = Player.instance.m.mid;
			return message;
		}

		public static SocketBroadcastMessage CreateSendBroadcastHostUser() {
			return _create(BoradcastType.BoradcastHostUser);
		}

		public static SocketBroadcastMessage CreateSendWarning() {
			return _create(BoradcastType.Warning);
		}

		public static SocketBroadcastMessage CreateSendUseItem(ItemType itemType) {
			SocketBroadcastMessage message = _create(BoradcastType.UseItem);
			message.itemType = itemType;
			return message;
		}

		public static SocketBroadcastMessage CreateSendRemoveGridMessage(List<int[]> removeGrids, int nStageID, bool bInsteadNPC, int nBossHitDamage) {
			SocketBroadcastMessage message = _create(BoradcastType.PairedBlocks);
			message.removedGrids = removeGrids;
			message.stageNum = nStageID;
			message.insteadNPC = bInsteadNPC;
			message.bossHitDamage = nBossHitDamage;
			return message;
		}

		public static SocketBroadcastMessage CreateSendNextStageMessage() {
			return _create(BoradcastType.NextStageByCoop);
		}

		public static SocketBroadcastMessage CreateSendShuffleCoop() {
			return _create(BoradcastType.ShuffleCoop);
		}

		public static SocketBroadcastMessage CreateSendShuffleCoopAuto(bool bInsteadNPC, int nAutoShuffleCounter) {
			SocketBroadcastMessage message = _create(BoradcastType.ShuffleAutoCoop);
			message.insteadNPC = bInsteadNPC;
			message.autoShuffleCounter = nAutoShuffleCounter;
			return message;
		}

		public static SocketBroadcastMessage CreateSendUseActiveSkillMessage(string strSkillCode, float fSkillValue, bool bInsteadNPC, string strReceiveMid) {
			SocketBroadcastMessage message = _create(BoradcastType.UseActiveSkill);
			message.skillCode = strSkillCode;
			message.skillValue = fSkillValue;
			message.insteadNPC = bInsteadNPC;
			message.receiveMid = strReceiveMid;
			return message;
		}

		public static SocketBroadcastMessage CreateSendReconnectByCoopMessage() {
			return _create(BoradcastType.ReconnectByCoop);
		}

		public static SocketBroadcastMessage CreateSendCurrentBoardDataMessage(int nCurrentStage, int[,] rowData, int[,] convertData) {
			SocketBroadcastMessage message = _create(BoradcastType.ReconnectCurrentBoardData);
			message.stageNum = nCurrentStage;
			message.rowData = PuzzleUtility.ConvertDimArrayToJaggedArray(rowData);
			message.convertData = PuzzleUtility.ConvertDimArrayToJaggedArray(convertData);
			return message;
		}
	}
}
