/// <summary>
/// Touch and mouse input states; IDLE=0 is what an unset value reads as.
/// </summary>
public enum TouchState
{
    IDLE = 0,
    MAGNIFYING = 1,
    REDUCING = 2,
    MOUSE_CLICK = 3,
    MOUSE_DOWN = 4,
    MOUSE_UP = 5,
    STATIONARY = 6,
    TOUCH_AND_MOVED = 7,
}
