using UnityEngine;

using Evrera.Net;

namespace Api {
	/// <summary>
	/// One player's match record: wins, losses, experience, rank points and an optional ranking.
	/// npc marks a computer-controlled player.
	/// </summary>
	public class STUserMatch : BaseModel {

	public STUserMatch() {}

	/** 매치랭킹 */
	public STMatchRanking matchRanking {get; set;}
	
	/** 승 */
	public int win {get; set;}

	/** 패 */
	public int lose {get; set;}

	/** 경험치 */
	public int exp {get; set;}

	/** 매치 레벨 */
	public int matchGrade {get; set;}

	/** 현재 등급 */
	public int level {get; set;}

	/** 랭킹 포인트 */
	public int rankPoint { get; set; }

	/** NPC 여부 */
	public bool npc { get; set; }
}

public class STFriendUserMatch : STUserMatch {

	public STFriendUserMatch() {}

	/** 친구상태 */
	public int state { get; set; }
}
}
