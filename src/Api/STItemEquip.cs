namespace Api {
	/// <summary>
	/// Equip request; itemIds joins the item ids with commas, e.g. "A1,B2".
	/// </summary>
	public class STItemEquip : Evrera.Net.IModel {
		public STItemEquip() {}
		public string itemIds { get; set; } // 장착지 아이템 ID ,로 구분한 구조임
    }
}
