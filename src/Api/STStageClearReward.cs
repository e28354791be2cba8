/*
 * STStageReward adds a stage number to STGoodsList, and STStageClearReward holds a list of all
 * rewards plus one reward as public fields.
 */
using System.Collections.Generic;

namespace Api {
    public class STStageReward : STGoodsList {
        public int stageNum { get; set; }
    }
    
    public class STStageClearReward : Evrera.Net.BaseModel {
        public List<STGoodsList> allRewards;
        public STGoodsList reward;
    }
}
