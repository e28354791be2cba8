namespace Api {

	/// <summary>
	/// detail is HTML. moneyLuck and loveLuck run from 0 to 10, and luckScore is a percent.
	/// </summary>
	public class STSajuToday : Evrera.Net.IModel {

		public STSajuToday() {}

		//텍스트. HTML 형식.
		public string detail { get; set; }
		
		//금전 운 (개수: 0~10)
		public int moneyLuck { get; set; }
		
		//애정 운 (개수: 0~10)
		public int loveLuck { get; set; }
		
		//행운(%)
		public int luckScore { get; set; }
	}
}
