/*
 * Holds one string property, chracterCollection, and nothing else.
 */
using Evrera.Net;

namespace Api {
	public class STCharacterCollectionReward : Evrera.Net.IModel {
		public STCharacterCollectionReward() {}
		public string chracterCollection { get; set; }
	}
}
