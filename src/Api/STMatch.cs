namespace Api {
	/// <summary>
	/// Match session data from the server. Unset arrays such as stageNums, npcs, stageInfos and
	/// slotsLocked stay null.
	/// </summary>
	public class STMatch {
		public STMatch() {} 

		/** 매치 시작 시 서버로 부터 받은 matchKey */
		public string matchKey { get; set; }					
		public string uri { get; set; }				
		public string key { get; set; }				
		public string matchType { get; set; }		
		public string difficulty { get; set; }		
		public string inviterMid { get; set; }	//초대한 사람
		public string[] rematchPlayerMids { get; set; }	//재대결 요청을 한 mid 리스트
		public int numUser { get; set; }			
		public float timeLimit { get; set; }		
		public int removableBlocks { get; set; }	//블록 지우는 힌트.
    
		public int[] stageNums { get; set; }		//ST 스테이지 번호
    	/** 코옵 평균시간. */
    	public float avgClearSec { get; set; }			//PVP 도전자 평균기록
    	/** NPC **/
    	public bool[] npcs { get; set; }			
		public STPlayMap[] stageInfos { get; set; }	//플레이 정보

		public bool[] slotsLocked { get; set; }	
		/// <summary>
		/// Prints only the key, e.g. [STMatch&lt;matchKey : abc&gt;]. A null key prints as empty.
		/// </summary>
		public override string ToString () {
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			sb.Append ("[STMatch<matchKey : ");
			sb.Append (matchKey);
			sb.Append (">]");
			return sb.ToString ();
		}
	}
}
