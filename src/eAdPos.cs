/// <summary>
/// Ad placement positions; an unset value reads as Top=0.
/// </summary>
public enum eAdPos
{
    Top = 0,
    Bottom = 1,
    TopLeft = 2,
    TopRight = 3,
    BottomLeft = 4,
    BottomRight = 5,
    Center = 6,
}
