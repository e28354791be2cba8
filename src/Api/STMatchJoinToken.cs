using Evrera.Net;

namespace Api {
	/// <summary>
	/// What the client needs to join a match session: endpoint, invitation token, session key,
	/// slot, host flag and item slots. matchType is an int here, unlike the enum in STMatchInvite.
	/// </summary>
	public class STMatchJoinToken : Evrera.Net.IModel {
		public STMatchJoinToken() { }
		public string matchKey { get; set; }
		public string uri { get; set; }	//amf endpoint
		public string token { get; set; }	//invitationToken
		public string key { get; set; }		//sessionKey
		public string reason { get; set; }	//리젝, 탈주 할때 정의
		public int position { get; set; }	//나의 슬롯
		public bool host { get; set; }	//방장여부
		public string[] itemSlots { get; set; } //아이템 슬롯
		public int matchType { get; set; }	//매치타입
		public bool bossCooperation { get; set; }	//보스 협력
		public int stageNum { get; set; }	//stageNum
		public int numUser { get; set; }	//플레이어 수
    }
}
