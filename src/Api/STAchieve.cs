using Api;
using Evrera.Net;

namespace Api {
	/** 업적. **/ 
	public class STAchieve : BaseModel {
		/* 업적 코드. */
		public int achieveType { get; set; }
		/* 달성량.  */
		public int progress { get; set; }
		/* 전체 달성량. */
		public int maxProgress { get; set; }
		/* 달성시 줄 보상 (null 일수도 있슴. 단일 보상 아이템만)*/
		public bool rewardExists { get; set; }
		/* 달성시 줄 보상 - 재화타입 */
		public string rewardGoodsType { get; set; }	
		/* 보상의 갯수 */
		public int rewardAmount { get; set; }	
	}
}
