namespace Api {
	/// <summary>
	/// Draw grade with popularity and free destiny ticket counts.
	/// </summary>
	public class STPotMeta : Evrera.Net.BaseModel {
		public STPotMeta() {}

		/** 뽑기 등급 */
		public PotGrade pot {get; set;}
		/** 인기도 */
		public int popularity {get; set;}
		/** 무료 인연권 */
		public int freeDestiny {get; set;}
		/** 무료 VIP 인연권 */
		public int freeVipDestiny {get; set;}
	}
}
