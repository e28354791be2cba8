/*
 * Holds two public int fields, start and count, and nothing else.
 */
using Evrera.Net;

namespace Api {
	public class STPvpRanking : IModel {
		public int start;
		public int count;
	}
}
