// Stands in for BestHTTP's HTTPMethods: the request's method.
namespace BestHTTP {
	public enum HTTPMethods : byte {
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch,
		Merge,
		Options
	}
}
