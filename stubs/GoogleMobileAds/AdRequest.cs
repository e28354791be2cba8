// Stands in for the Google Mobile Ads SDK's AdRequest and its Builder (GoogleMobileAds.Api).
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api {
	public class AdRequest {
		private AdRequest() {
		}

		public class Builder {
			public Builder AddMediationExtras( MediationExtras extras ) {
				return this;
			}

			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}
}
