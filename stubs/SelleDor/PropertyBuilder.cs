// Stands in for the platform SDK's PropertyBuilder (SelleDor.Unity): the start-up properties,
// written as the JSON that PPPlugController.Initialize takes.
using System.Collections.Generic;

namespace SelleDor.Unity {
	public class PropertyBuilder {
		private Dictionary<string, object> _properties = new Dictionary<string, object>();

		public PropertyBuilder( string appId, string appKey, string appSecret ) {
			_properties["app_id"] = appId;
			_properties["app_key"] = appKey;
			_properties["app_secret"] = appSecret;
		}

		public PropertyBuilder TargetServer( PPTargetServer server ) {
			return _set( "target_server", server );
		}

		public PropertyBuilder LogLevel( PPLogLevel level ) {
			return _set( "log_level", level );
		}

		public PropertyBuilder AndroidGcmSenderId( string senderId ) {
			return _set( "android_gcm_sender_id", senderId );
		}

		public PropertyBuilder ShareUdid( bool share ) {
			return _set( "share_udid", share );
		}

		public PropertyBuilder AndroidUseImei( bool use ) {
			return _set( "android_use_imei", use );
		}

		public PropertyBuilder UseAnalytics( bool use ) {
			return _set( "use_analytics", use );
		}

		public PropertyBuilder UseRetryUnfinishedPurchaseOnLogin( bool use ) {
			return _set( "use_retry_unfinished_purchase_on_login", use );
		}

		public PropertyBuilder AndroidMarket( PPAndroidMarket market ) {
			return _set( "android_market", market );
		}

		public PropertyBuilder AndroidScreenOrientation( PPScreenOrientation orientation ) {
			return _set( "android_screen_orientation", orientation );
		}

		public PropertyBuilder AndroidCsboardOrientation( PPScreenOrientation orientation ) {
			return _set( "android_csboard_orientation", orientation );
		}

		public string ToJSON() {
			return JSON.ToJson( _properties );
		}

		private PropertyBuilder _set( string key, object value ) {
			_properties[key] = value;
			return this;
		}
	}
}
