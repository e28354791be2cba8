// Stands in for the Google Mobile Ads SDK's AdSize and AdPosition (GoogleMobileAds.Api).
namespace GoogleMobileAds.Api {
	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition {
		Top,
		Bottom
	}
}
