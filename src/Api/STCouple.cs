/*
 * Extends BaseModel with the partner's mid and picture, a goods type, long begin and end values, a
 * breakup flag, and post and cooperation counts.
 */
using Evrera.Net;

namespace Api {
	public class STCouple : BaseModel {
		public STCouple() {}

		public string partnerMid {get; set;}
		public string partnerPic {get; set;}
		public string goodsType {get; set;}
		public long beginAt {get; set;}
		public long endAt {get; set;}
		public bool breakup {get; set;}
		public int postCount {get; set;}
		public int coopCount {get; set;}
	}
}
