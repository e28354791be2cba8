/*
 * Extends BaseModel and exposes code and count as public fields, not properties.
 */
namespace Api {
	public class STOwnedItem : Evrera.Net.BaseModel {
		public string code;
		public int count;
	}
}
