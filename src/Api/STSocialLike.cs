/*
 * Holds one string, likeMid, the mid of the player being liked.
 */
namespace Api {
	public class STSocialLike : Evrera.Net.IModel {
		public STSocialLike() {}
		public string likeMid { get; set; }	// 좋아요  대상자
    }
}
