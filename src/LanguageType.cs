/// <summary>
/// Language codes from ko=0 to cn_t=6, with end=7 one past the last code.
/// </summary>
public enum LanguageType
{
    ko = 0,
    en = 1,
    ind = 2,
    th = 3,
    jp = 4,
    cn_s = 5,
    cn_t = 6,
    end = 7,
}
