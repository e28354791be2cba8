using Evrera.Net;

namespace Api {
	/// <summary>
	/// Match invitation from inviterMid to inviteeMid, with the sender's slot and player count.
	/// </summary>
	public class STMatchInvite : Evrera.Net.IModel {
		public STMatchInvite() {}

		public string matchKey { get; set; }		//RC Key
		public string inviterMid { set; get; }		//초대한 자
		public string inviteeMid { set; get; }		//초대받는 자
		public MatchType matchType { get; set; }	//매치 타입
		public int position { get; set; }			//내 슬롯
		public int numUser { get; set; }			//플레이어 수

    }
}
