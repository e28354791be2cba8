/// <summary>
/// An observer that receives a message keyed by an object, with variable extra arguments.
/// </summary>
public interface IMessageObserver
{
    void on_msg(object type, params object[] param);
}
