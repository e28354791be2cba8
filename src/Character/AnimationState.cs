/*
 * Character animation states, with NONE=0 as the default before any other state.
 */
namespace Character
{
    public enum AnimationState
    {
        NONE = 0,
        IDLE = 1,
        WIN = 2,
        LOSE = 3,
        RUN = 4,
    }
}
