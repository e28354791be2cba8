/// <summary>
/// The phases are valued Began 0 through Canceled 4, and None, Null and BeganAndEnded fall outside
/// that range.
/// </summary>
public enum NativeTouchPhase
{
    Began = 0,
    Stationary = 2,
    Canceled = 4,
    Moved = 1,
    Ended = 3,
    BeganAndEnded = 100,
    None = -1,
    Null = -1000,
}
