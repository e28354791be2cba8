namespace Api {
	/// <summary>
	/// Goods attached to a post: amount of attachmentType (an item code).
	/// </summary>
	public class STPostAttachment : Evrera.Net.IModel {
		public STPostAttachment() {}

		public string attachmentType { get; set; }
		public int amount { get; set; }
	}
}
