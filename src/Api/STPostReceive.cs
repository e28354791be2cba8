namespace Api {
	/// <summary>
	/// Request to receive one post.
	/// </summary>
	public class STPostReceive : Evrera.Net.IModel {
		public STPostReceive() {}

		public string postId { get; set; }
		public string postType { get; set; }
	}
}
