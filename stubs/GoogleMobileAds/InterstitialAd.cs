// Stands in for the Google Mobile Ads SDK's InterstitialAd (GoogleMobileAds.Api): never loaded,
// never shown.
using System;

namespace GoogleMobileAds.Api {
	public class InterstitialAd {
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd( string adUnitId ) {
		}

		public void LoadAd( AdRequest request ) {
			NoFill.post( this, () => OnAdFailedToLoad );
		}

		public bool IsLoaded() {
			return false;
		}

		public void Show() {
		}

		public void Destroy() {
		}
	}
}
