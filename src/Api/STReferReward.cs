namespace Api {
	/// <summary>
	/// Reward given once count users have used the user's recommender code.
	/// </summary>
	public class STReferReward : Evrera.Net.IModel {
		public STReferReward() {}

		public int count { get; set; }
		public STGoodsList reward { get; set; }
	}
}
