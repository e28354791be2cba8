// Stands in for the Google Mobile Ads SDK's RewardBasedVideoAd (GoogleMobileAds.Api): a video is
// never loaded, so none is shown and none rewarded.
using System;

namespace GoogleMobileAds.Api {
	public class RewardBasedVideoAd {
		private static RewardBasedVideoAd _instance;

		public static RewardBasedVideoAd Instance {
			get {
				if( _instance == null ) {
					_instance = new RewardBasedVideoAd();
				}
				return _instance;
			}
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private RewardBasedVideoAd() {
		}

		public void LoadAd( AdRequest request, string adUnitId ) {
			NoFill.post( this, () => OnAdFailedToLoad );
		}

		public bool IsLoaded() {
			return false;
		}

		public void Show() {
		}
	}
}
