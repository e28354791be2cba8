// Part of the Google Mobile Ads stand-in: no ad is ever served here, so every load fails, on the
// engine's next frame, with the network's "no fill" answer.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	internal static class NoFill {
		internal static void post( object sender, Func<EventHandler<AdFailedToLoadEventArgs>> handler ) {
			Engine.Post( () => {
				EventHandler<AdFailedToLoadEventArgs> h = handler();
				if( h != null ) {
					h( sender, new AdFailedToLoadEventArgs { Message = "No fill" } );
				}
			} );
		}
	}
}
