using Evrera.Net;

namespace Api {
    /// <summary>
    /// Daily quest progress toward maxProgress. When rewardExists is false, rewardGoodsType and
    /// rewardAmount carry no reward.
    /// </summary>
    public class STDailyQuest : BaseModel {
        public STDailyQuest() { }

        /** 데일리퀘스트 타입 */
        public int dailyQuestType { get; set; }

        /** progress 즉 달성량. */
        public int progress { get; set; }

        /** 해당 타입의 전체 달성시 */
        public int maxProgress { get; set; }

        /** 달성시 줄 보상 (null 일수도 있슴. 단일 보상 아이템만)*/
        public bool rewardExists { get; set; }

        /** 달성시 줄 보상 - 재화타입 */
        public string rewardGoodsType { get; set; }

        /** 보상의 갯수 */
        public int rewardAmount { get; set; }
    }
}
