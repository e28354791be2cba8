namespace Game
{
    /// <summary>
    /// Room of a one-on-one stage match, opened from the stage ready window once matchmaking has
    /// given a join token: the PvP room (player slots, countdown, start) over the stage's match.
    /// </summary>
    public class StagePVPRoomWindow : PVPRoomWindow
    {
    }
}
