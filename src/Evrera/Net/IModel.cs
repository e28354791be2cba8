namespace Evrera.Net {
	/// <summary>
	/// Marks a model that goes to and comes from the server: request parameters and parts of replies.
	/// </summary>
	public interface IModel {
	}
}
