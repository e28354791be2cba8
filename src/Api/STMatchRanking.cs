/*
 * Holds one ranking row: its rank, score, an STGameFriend, a mine flag, an STUserCharacter and a
 * facebookId string.
 */
using UnityEngine;

using Evrera.Net;

namespace Api {
	public class STMatchRanking {

	public STMatchRanking () {}

	/** 랭킹 */
	public int ranking {get; set;}

	/** 점수 */
	public int score {get; set;}

	/** 소셜 친구 */
	public STGameFriend gameFriend {get; set;}

	/** 나인지 여부 */
	public bool mine { get; set; }

	/** 캐릭터 */
	public STUserCharacter character { get; set; }

	public string facebookId {get; set;}
}
}
