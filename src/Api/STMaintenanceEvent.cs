namespace Api {
	/// <summary>
	/// Maintenance or event notice. available tells whether the server can be used, and a null
	/// osTypes means every OS.
	/// </summary>
	public class STMaintenanceEvent {
		public STMaintenanceEvent() {}
		/** 이벤트 종류 */
		public enumEventType eventType { get; set; }

		/** 시작 시각 */
		public long begin { get; set; }
		
		/** 종료 시각 */
		public long end { get; set; }
		
		/** 활성 여부 */
		public bool active { get; set; }
		
		/** 남은 시간 초 */
		public long remainSeconds { get; set; }
		
		/** 서버가 가능한 상태인지 */
		public bool available { get; set; }
		
		/** 출력되는 이벤트 타이틀**/
		public string title { get; set; }
		
		/** 출력되는 이벤트 관련 설명**/
		public string content { get; set; }

		/** 이벤트가 가능한 os 종류. GoodsExchange 설명 참고. null 은 모든 os **/
		public int[] osTypes { get; set; }
	}
}
