/*
 * Extends BaseModel with an int ring, a ringId string, expireDays, and free counts for post sends
 * and cooperation play.
 */
namespace Api {
	public class STRingMeta : Evrera.Net.BaseModel {
		public STRingMeta() {}

		public int ring {get; set;}
		public string ringId {get; set;}
		public int expireDays {get; set;}
		public int freePostSendCount {get; set;}
		public int freeCooperationPlay {get; set;}
	}
}
