namespace Api {
	/// <summary>
	/// A post of the post box. postType is an EnumPostType value, reason picks the title text
	/// ("POST_" + reason) and remainSec counts down to the post's expiry.
	/// </summary>
	public class STPost : Evrera.Net.BaseModel {
		public STPost() {}

		public string postId { get; set; }
		public int postType { get; set; }
		public STSenderProfile senderProfile { get; set; }
		public string title { get; set; }
		public string content { get; set; }
		public long sendDtm { get; set; }
		public long remainSec { get; set; }
		public int worldNum { get; set; }
		public int reason { get; set; }
		public bool persistent { get; set; }

		/** 첨부 */
		public STPostAttachment[] postAttachments { get; set; }
	}
}
