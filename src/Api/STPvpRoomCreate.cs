/*
 * Wraps a single difficulty string property in an IModel type.
 */
namespace Api {
	public class STPvpRoomCreate : Evrera.Net.IModel {
		public STPvpRoomCreate() {}

		public string difficulty { set; get; }
	}
}
