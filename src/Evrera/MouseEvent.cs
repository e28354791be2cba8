/// <summary>
/// A press, release or click on a game object, given to the handlers that the object's owner set.
/// </summary>
public class MouseEvent {
	public TouchState type;
	public Evrera.MonoObject target;
}
