using Evrera.Net;

namespace Api {
	/// <summary>
	/// Time extension request; index is a block code such as T06.
	/// </summary>
	public class STExtendSecond : Evrera.Net.IModel{
		public STExtendSecond() {}
		public string type {get; set;}		// 아이템 키
		public int stageNum {get; set;}	// 스페이지 번호
		public string index {get; set;}	// 블럭번호: T06, X06 등
	}
}
