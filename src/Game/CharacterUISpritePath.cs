using UnityEngine;

namespace Game
{
    /// <summary>
    /// 캐릭터 관련 MainHUD에서 쓰이는 스트라이트 경로
    /// </summary>
    public static class CharacterUISpritePath
    {
        /// <summary>
        /// Both star sizes use the same sprite name.
        /// </summary>
        public static string STAR_BIG = "ic_star_level";
        public static string STAR_SMALL = "ic_star_level";
    }
}
