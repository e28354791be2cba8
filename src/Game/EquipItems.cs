/*
 * Serializable records of equip items, each pairing an item code with an equipped flag, one slot
 * per kind.
 */
using System;

namespace Game
{
	[Serializable]
	public struct EquipItemData
	{
		public string sItemCode;
		public bool isEquip;
	}

	[Serializable]
	public struct ItemEquips
	{
		public EquipItemData EasyMode;
        public EquipItemData EasyCombo;
		public EquipItemData ScoreBooster;
        public EquipItemData TimePlus;
	}
}
