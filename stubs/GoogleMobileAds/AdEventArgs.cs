// Stands in for the Google Mobile Ads SDK's event arguments (GoogleMobileAds.Api): a failed load's
// message, and a reward (never given here).
using System;

namespace GoogleMobileAds.Api {
	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message { get; set; }
	}

	public class Reward : EventArgs {
	}
}
