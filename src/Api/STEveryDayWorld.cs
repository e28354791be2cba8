/*
 * Holds a world type string, a play limit maxCount beside the playCount so far, long begin and end
 * bounds, and an STPrize array.
 */
namespace Api {
    public class STEveryDayWorld {
        public STEveryDayWorld() { }

        //everydayWorldType데이터
        public string everyDayWorldType { get; set; }

        //한정된 횟수.
        public int maxCount { get; set; }

        // 플레이한 횟수
        public int playCount { get; set; }

        //시작-끝.
        public long begin { get; set; }
        public long end { get; set; }

        // 정산 보상들.
        public STPrize[] prizeList { get; set; }
    }
}
