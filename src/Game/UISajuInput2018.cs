namespace Game
{
    /// <summary>
    /// The 2018 layout of the profile form: the same nickname and gender form, posted to
    /// "user/profile/put", in the story world's window set.
    /// </summary>
    public class UISajuInput2018 : UISajuInput
    {
    }
}
