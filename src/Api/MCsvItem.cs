namespace Game {
	/// <summary>
	/// Row of the item table (table/item), found by item code such as "IT1002". Every cell is
	/// text: value and the usemode columns hold numbers and cooltime a decimal, which callers
	/// parse themselves.
	/// </summary>
	public class MCsvItem {
		public MCsvItem() {}

		/** 아이템 코드 */
		public string code { get; set; }

		/** 이름 */
		public string name { get; set; }

		/** 아이콘 */
		public string imgcode { get; set; }

		/** 효과 값 */
		public string value { get; set; }

		/** 쿨타임 */
		public string cooltime { get; set; }

		/** 상점 정렬 순서 (모드별) */
		public string usemodeAllShop { get; set; }
		public string usemodeNormal { get; set; }
		public string usemodeCompetition { get; set; }
		public string usemodeBattle { get; set; }
		public string usemodeQuest { get; set; }
	}
}
