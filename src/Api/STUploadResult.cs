/*
 * A class with no base type that holds a success flag and a pictureUrl string.
 */
using Evrera.Net;

namespace Api {
    public class STUploadResult {
        public STUploadResult() {
        }

        // 여부
        public bool success { get; set; }

        // url
        public string pictureUrl { get; set; }
    }
}
