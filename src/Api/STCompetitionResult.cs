/*
 * Holds the gained exp, rank, cleared flag, two character bonus values, a top ranker, the player's
 * own entry and a reward. ToString writes only the five int and bool values; topRanker, mine and
 * reward never appear in its output.
 */
using System.Text;

namespace Api {
	public class STCompetitionResult : Evrera.Net.IModel {
		public STCompetitionResult() {}

		/** 획득(증가)경험치 */
		public int gainExp { get; set; }		

		/** 현재 순위 */
		public int rank { get; set; }			

		/** 클리어 여부*/
		public bool cleared { get; set; }		

		/** 캐릭터 경험치 획득 보너스 */
		public int gainCharacterBonusExp { get; set; }	
		
		/** 캐릭터 점수 획득 보너스 */
		public int gainCharacterBonusScore { get; set; }	

		/** 1위 랭킹. */
		public STGameFriend topRanker { get; set; }

		/** 내 랭킹. */
		public STGameFriend mine { get; set; }	

		/** 획득 보상 */
		public STPrize reward { get; set; }	

		/// <summary>
		/// For example, gainExp 30, rank 2, cleared true and bonuses 0 and 5 give "gainExp(30)
		/// rank(2) cleared(True) gainCharacterBonusExp(0) gainCharacterBonusScore(5)" inside the
		/// surrounding brackets.
		/// </summary>
		public override string ToString () {
			StringBuilder sb = new StringBuilder ();
			sb.Append ("[<STBingoResult> gainCoin(");
			sb.Append (") gainExp(");
			sb.Append (gainExp.ToString ());
			sb.Append (") rank(");
			sb.Append (rank.ToString ());
			sb.Append (") cleared(");
			sb.Append (cleared.ToString ());
			sb.Append (") gainCharacterBonusExp(");
			sb.Append (gainCharacterBonusExp.ToString ());
			sb.Append (") gainCharacterBonusScore(");
			sb.Append (gainCharacterBonusScore.ToString ());
			sb.Append (") profile(");
			sb.Append (")]");
			return sb.ToString ();
		}
	}
}
