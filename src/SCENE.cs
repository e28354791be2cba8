/// <summary>
/// Scene identifiers with contiguous explicit values from INTRO=0 to BATTLEWORLD=9.
/// </summary>
public enum SCENE
{
    INTRO = 0,
    LOGIN = 1,
    LOADING = 2,
    LEAGUE = 3,
    STORYWORLD = 4,
    PUZZLE = 5,
    QUESTWORLD = 6,
    EVENT_CUT = 7,
    EVERYDAY = 8,
    BATTLEWORLD = 9,
}
