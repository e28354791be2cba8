namespace Api {
	/// <summary>
	/// Request for the posts of one type (an EnumPostType name such as "GIFT").
	/// </summary>
	public class STPostType : Evrera.Net.IModel {
		public STPostType() {}

		public string postType { get; set; }
	}
}
