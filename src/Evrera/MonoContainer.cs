namespace Evrera {
	/// <summary>
	/// An object that holds others, such as a window or a panel. MonoContainerManager keeps the
	/// open ones in the order they opened.
	/// </summary>
	public class MonoContainer : MonoObject {
	}
}
