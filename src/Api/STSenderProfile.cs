namespace Api {
	/// <summary>
	/// The sender of a post.
	/// </summary>
	public class STSenderProfile : Evrera.Net.IModel {
		public STSenderProfile() {}

		public string mid { get; set; }
		public bool showProfile { get; set; }
		public string displayName { get; set; }
		public string pictureUrl { get; set; }
		public string statusMessage { get; set; }
	}
}
