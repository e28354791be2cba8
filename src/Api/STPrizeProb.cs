/*
 * Extends STPrize with a double prob value and has only a parameterless constructor.
 */
namespace Api {	
	public class STPrizeProb : STPrize {
		public STPrizeProb() {}
		/** 획득 확률 */
		public double prob {get;set;}
	}	
}
