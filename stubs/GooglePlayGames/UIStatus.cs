// Stands in for Google Play Games' UIStatus (GooglePlayGames.BasicApi): the outcome of a screen of
// the games service.
namespace GooglePlayGames.BasicApi {
	public enum UIStatus {
		Valid = 1,
		InternalError = -2,
		NotAuthorized = -3,
		VersionUpdateRequired = -4,
		Timeout = -5,
		UserClosedUI = -6,
		UiBusy = -12,
		LeftRoom = -18
	}
}
