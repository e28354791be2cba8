namespace Api {
	/// <summary>
	/// One row of the league grade list.
	/// </summary>
	public class STLeagueGradeMeta : Evrera.Net.BaseModel {
		public STLeagueGradeMeta() {}
	}
}
