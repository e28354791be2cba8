/*
 * Declares the shared API enumerations: attack, enemy, boss and skill kinds, character ids and
 * grades, and post, stage, gate, match, notice, shop, treasure, ad and event types. Every member
 * has an explicit integer value, so reordering members does not change any number. Most of these
 * enums reserve 0 for a NONE, None or Empty member. Since 0 is the C# default of any enum, an
 * unset field reads as that member.
 */
namespace Api
{
    public enum AttackType
    {
        Empty = 0,
        ShortRange = 1,
        Ranged = 2,
    }

    /// <summary>
    /// There is no NONE member here, so SERA is 0 and an unassigned BOSSType value reads as SERA
    /// rather than as "no boss".
    /// </summary>
    public enum BOSSType
    {
        SERA = 0,
        PANGPANG = 1,
    }

    /// <summary>
    /// INK_ATTACK holds 0, so a default BossSkill is INK_ATTACK, not an empty skill.
    /// </summary>
    public enum BossSkill
    {
        INK_ATTACK = 0,
        FREEZE_ATTACK = 1,
        SHUFFLE_ATTACK = 2,
        QUESTION_ATTACK = 3,
        BLINK_ATTACK = 4,
    }

    public enum EnemyType
    {
        Empty = 0,
        Normal = 1,
        Boss = 2,
    }

    public enum EnumAcquisition
    {
        NONE = 0,
        ALL = 1,
        SPIN = 2,
        QUEST_WORLD = 3,
        INVITE_FRIEND = 4,
        ADWIN = 5,
        NEW_USER_CUMULATIVE_LOGIN = 6,
        TREASURE = 7,
        CROSS_PROMOTION = 8,
    }

    public enum EnumCharacter
    {
        NONE = 0,
        CHARACTER_1 = 1,
        CHARACTER_2 = 2,
        CHARACTER_3 = 3,
        CHARACTER_4 = 4,
        CHARACTER_5 = 5,
        CHARACTER_6 = 6,
        CHARACTER_7 = 7,
        CHARACTER_8 = 8,
        CHARACTER_9 = 9,
        CHARACTER_10 = 10,
        CHARACTER_11 = 11,
        CHARACTER_12 = 12,
        CHARACTER_13 = 13,
        CHARACTER_14 = 14,
        CHARACTER_15 = 15,
        CHARACTER_16 = 16,
        CHARACTER_17 = 17,
        CHARACTER_18 = 18,
        CHARACTER_19 = 19,
        CHARACTER_20 = 20,
        CHARACTER_21 = 21,
        CHARACTER_22 = 22,
        CHARACTER_23 = 23,
        CHARACTER_24 = 24,
        CHARACTER_25 = 25,
        CHARACTER_26 = 26,
        CHARACTER_27 = 27,
        CHARACTER_28 = 28,
        CHARACTER_29 = 29,
        CHARACTER_30 = 30,
        /// <summary>
        /// END is 31, one past CHARACTER_30, so the values 1 through END minus 1 span exactly the
        /// thirty characters, and NONE stays outside that range.
        /// </summary>
        END = 31,
    }

    public enum EnumCharacterGrade
    {
        NONE = 0,
        D = 1,
        C = 2,
        B = 3,
        A = 4,
        S = 5,
        /// <summary>
        /// Grades rise in value from D=1 to S=5, and END=6 sits one past S as the upper bound.
        /// </summary>
        END = 6,
    }

    public enum EnumCharacterSkillType
    {
        NONE = 0,
        HINT = 1,
        SCORE = 2,
        COIN = 3,
        TIME = 4,
        DESTROY = 5,
        CREATE_HAMMER = 6,
        CREATE_HINT = 7,
        CREATE_SHUFFLE = 8,
        COLLABO_BLOK = 9,
        PVP_EXP = 10,
        /// <summary>
        /// The PVP_-prefixed members take the contiguous values 10 to 15, after the non-prefixed
        /// skill kinds.
        /// </summary>
        PVP_COMBO = 11,
        PVP_CREATE_HINT = 12,
        PVP_BOMB_ATTACK = 13,
        PVP_NPC_ATTACK = 14,
        PVP_TUTU_BLOCK = 15,
    }

    public enum EnumCharacterType
    {
        NONE = 0,
        MAIN = 1,
        SUB = 2,
    }

    public enum EnumPostType
    {
        NONE = 0,
        HEART_REQUEST = 1,
        HEART = 2,
        KEY_REQUEST = 3,
        GIFT = 4,
        HEART_REQUEST_REPLY = 5,
        HEART_REQUEST_REPLY_REWARD = 6,
        INVITE_REWARD = 7,
        ADMIN_SEND = 8,
        COUPON = 9,
        MESSAGE = 10,
        INVITE_MATCH = 11,
    }

    public enum EnumSkillType
    {
        Empty = 0,
        Active = 1,
        Passive = 2,
    }

    public enum EnumStageType
    {
        NONE = 0,
        QUEST_A = 1,
        QUEST_B = 2,
        QUEST_C = 3,
        QUEST_D = 4,
    }

    public enum GateOpenType
    {
        NONE = 0,
        STAR = 1,
        KEY = 2,
        COUPON = 3,
        COIN = 4,
        WAIT = 5,
    }

    public enum Gender
    {
        NONE = 0,
        /// <summary>
        /// ALL has its own value of 1, separate from NONE=0. A check for "no gender set" and a
        /// check for "any gender" therefore test different values.
        /// </summary>
        ALL = 1,
        MAN = 2,
        WOMAN = 3,
    }

    public enum MatchType
    {
        NONE = 0,
        INVITATION_MATCH = 1,
        MATCH_MAKING = 2,
        STAGE_COOPERATION = 3,
        TEAM_MATCH = 4,
        BINGO = 5,
        TEAM_COOPERATION = 6,
        INDIVIDUAL_COOPERATION = 7,
        STAGE_MATCH = 8,
    }

    public enum NoticeActionType
    {
        NONE = 0,
        DIAMOND_SHOP = 1,
        SPECIAL_SHOP = 2,
        QUEST_WORLD = 3,
        BINGO = 4,
        MATCH = 5,
    }

    /// <summary>
    /// The first member, BANNER, is 0, so a default NoticeType means a banner.
    /// </summary>
    public enum NoticeType
    {
        BANNER = 0,
        FULL_SCREEN = 1,
    }

    /// <summary>
    /// The numbering runs the opposite way from EnumCharacterGrade. VIP=1 and S=2 lead, down to
    /// D=6, so a smaller number is the higher letter here, and the two enums cannot be compared or
    /// cast into each other by value.
    /// </summary>
    public enum PotGrade
    {
        NONE = 0,
        VIP = 1,
        S = 2,
        A = 3,
        B = 4,
        C = 5,
        D = 6,
    }

    public enum PurchaseMethod
    {
        None = 0,
        IAP = 1,
        DIAMOND = 2,
        COIN = 3,
        STAR = 4,
    }

    public enum TreasureBoxType
    {
        NONE = 0,
        GOLD = 1,
        SILVER = 2,
        BRONZE = 3,
    }

    /// <summary>
    /// SEQUENCE is 0, so an unset request type reads as SEQUENCE.
    /// </summary>
    public enum eAdRequestType
    {
        SEQUENCE = 0,
        HEART = 1,
        DOBULE_COIN = 2,
        TIME_EXTEND = 3,
        IN_STORY = 4,
    }

    public enum enumEventType
    {
        /// <summary>
        /// Values run without gaps from NONE=0 to RUN_AWAY=27, so a member appended at the end
        /// would take 28.
        /// </summary>
        NONE = 0,
        MARKET_REVIEW = 1,
        CONTINUOUS_LOGIN = 2,
        CUMULATIVE_LOGIN = 3,
        USER_COMEBACK = 4,
        GIFT_SHOP = 5,
        WELCOME = 6,
        HEART_INTERVAL = 7,
        CHALLENGE_WORLD = 8,
        DAILY_MISSION = 9,
        ONTIME = 10,
        SPADE_INTERVAL = 11,
        CLIENT_VERSION_UPDATE = 12,
        NEW_USER_CUMULATIVE_LOGIN = 13,
        PREMIUM_PET_SUMMON = 14,
        TOAST_ON_PROMOTION = 15,
        NEW_USER_PUSH_2 = 16,
        TREASURE_BOX_EXPOSE = 17,
        TREASURE_BOX_GOLD = 18,
        TREASURE_BOX_SILVER = 19,
        SECOND_TIME_EXTEND = 20,
        NTUPLE_PROMOTION = 21,
        BINGO_MATCH = 22,
        HEART_USED = 23,
        WEEKLY_LOGIN = 24,
        RALLY_MATCH = 25,
        RALLY_STAGE = 26,
        RUN_AWAY = 27,
    }
}
