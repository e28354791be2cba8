/*
 * Holds a mid, a goods type string and an STGameFriend.
 */
using Evrera.Net;

namespace Api {
	public class STRingRequest : BaseModel {
		public STRingRequest() { }

		public string mid {get; set;}
		public string goodsType {get; set;}
		public STGameFriend gameFriend { get; set; }

	}
}
