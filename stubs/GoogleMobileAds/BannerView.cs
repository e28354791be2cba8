// Stands in for the Google Mobile Ads SDK's BannerView (GoogleMobileAds.Api): never loaded, never
// shown.
using System;

namespace GoogleMobileAds.Api {
	public class BannerView {
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public BannerView( string adUnitId, AdSize adSize, AdPosition position ) {
		}

		public void LoadAd( AdRequest request ) {
			NoFill.post( this, () => OnAdFailedToLoad );
		}

		public void Show() {
		}

		public void Hide() {
		}

		public void Destroy() {
		}
	}
}
