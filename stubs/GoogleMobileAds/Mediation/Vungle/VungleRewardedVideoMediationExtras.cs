// Stands in for the Vungle mediation adapter's extras (GoogleMobileAds.Api.Mediation.Vungle).
namespace GoogleMobileAds.Api.Mediation.Vungle {
	public class VungleRewardedVideoMediationExtras : MediationExtras {
		public void SetAllPlacements( string[] placements ) {
		}
	}
}
