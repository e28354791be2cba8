namespace Api {
	/// <summary>
	/// Request for the details of a stage.
	/// </summary>
	public class STReqStageDetail : Evrera.Net.IModel {
		public STReqStageDetail() {}

		public int stageNum { get; set; }
		public string clientRandom { get; set; }
	}
}
