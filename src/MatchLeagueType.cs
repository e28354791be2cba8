/// <summary>
/// Match league tiers; NONE=0 is what an unset value reads as.
/// </summary>
public enum MatchLeagueType
{
    NONE = 0,
    NORMAL = 1,
    PREMIUM = 2,
}
