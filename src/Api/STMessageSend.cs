namespace Api {
	/// <summary>
	/// Message to receiverMid; free set to true sends it without spending a heart.
	/// </summary>
	public class STMessageSend : Evrera.Net.IModel {
		public STMessageSend() {}
		/** 수신자 mid */
		public string receiverMid {get; set;}			
		
		/** 내용 */
		public string content {get; set;}				
		
		/** 하트 소진 파라메터 추가. false : 하트소비. true : N무료*/
		public bool free {get;set;}
	}
}
