// Stands in for the Google Mobile Ads SDK's mediation extras (GoogleMobileAds.Api.Mediation): the
// settings that a request would hand to a mediated ad network.
namespace GoogleMobileAds.Api.Mediation {
	public abstract class MediationExtras {
	}

	public class MobvistaMediationExtras : MediationExtras {
	}
}
