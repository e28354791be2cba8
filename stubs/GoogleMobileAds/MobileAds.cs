// Stands in for the Google Mobile Ads SDK's MobileAds (GoogleMobileAds.Api): there is no ad network
// here, so start-up does nothing.
namespace GoogleMobileAds.Api {
	public static class MobileAds {
		public static void Initialize( string appId ) {
		}

		public static void SetiOSAppPauseOnBackground( bool pause ) {
		}
	}
}
