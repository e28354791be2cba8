namespace Api {
	/// <summary>
	/// Invitation reward: nums items of the kind given by ItemCode.
	/// </summary>
	public class STInvitationReward {
		public STInvitationReward(){}
		/** 보상 수**/
		public int nums { get; set; }	

		/** 아이템 번호【키】 **/
		public string ItemCode { get; set; }	
	}
}
