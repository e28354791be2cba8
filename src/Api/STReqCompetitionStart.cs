/*
 * Holds one int property, numUser, with a parameterless constructor.
 */
namespace Api {
	public class STReqCompetitionStart : Evrera.Net.IModel {
		public STReqCompetitionStart() {}
		public int numUser { get; set; }
	}
}
