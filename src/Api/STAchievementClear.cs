/*
 * Extends BaseModel with a level, progress measured against maxProgress, an STGoodsList reward
 * array and a flag for whether a reward exists.
 */
using Api;
using Evrera.Net;

namespace Api {
	/**	업적 달성 레벨업. **/ 
	public class STAchievementClear : BaseModel {	
		public int level { get; set; }			/* 레벨 */
		public int progress { get; set; }		/*  달성량.  */	
		public int maxProgress { get; set; }	/* 달성량. */
		public STGoodsList[] rewards { get; set; }
		public bool rewardExists { get; set; }
	}
}
