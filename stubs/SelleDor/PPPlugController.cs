// Stands in for the platform SDK's plug-in controller (SelleDor.Unity.PPPlugController). Nothing is
// signed in and nothing is paid: sign-in and account calls are refused, and every purchase answers
// unpaid unless a test has set paidForTest. Answers arrive on the engine's next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelleDor.Unity {
	public class PPPlugController {
		private static PPPlugController _instance;

		public static PPPlugController Instance {
			get {
				if( _instance == null ) {
					_instance = new PPPlugController();
				}
				return _instance;
			}
		}

		// Set only by a test's own call: purchases then answer paid.
		public static bool paidForTest;

		public event Action<string> OnViewClose;
		public event Action<string> OnViewError;
		public event Action<string> OnRetryPurchase;
		public event Action<string> OnRetryUnfinishedPurchaseStart;
		public event Action<string> OnRetryUnfinishedPurchaseEnd;
		public event Action<string> OnReceiveNotification;

		private bool _pushAllow;

		public void Initialize( string json ) {
		}

		public void LoginByGamePlayIdGuest( PPEventHandler handler ) {
			_fail( handler, "NOT_SIGNED_IN" );
		}

		public void LogoutWithGooglePlay( PPEventHandler handler ) {
			_success( handler, _answer( 0, "LOGGED_OUT" ) );
		}

		public void Purchase( string productId, PPEventHandler handler ) {
			if( !paidForTest ) {
				_fail( handler, "UNPAID" );
				return;
			}
			Dictionary<string, object> value = new Dictionary<string, object>();
			value["store_product_id"] = productId;
			value["transaction_id"] = "TEST-" + Guid.NewGuid().ToString( "N" );
			_success( handler, _answer( 0, value ) );
		}

		public void FinishPurchase( string transactionId, string payId, PPEventHandler handler ) {
			_success( handler, _answer( 0, transactionId ) );
		}

		public void CheckPublisherPolicy( PPEventHandler handler ) {
			_fail( handler, "NOT_SIGNED_IN" );
		}

		public void CheckPublisherPolicy( string locale, PPEventHandler handler ) {
			_fail( handler, "NOT_SIGNED_IN" );
		}

		public void SetPublisherPolicy( bool agree ) {
		}

		public void SetAdvertisePolicy( bool isAdAgree, bool isNightAd ) {
		}

		public bool IsPushAllow() {
			return _pushAllow;
		}

		public void SetPushAllow( bool agree ) {
			_pushAllow = agree;
		}

		public void SetLocalPushAllow( bool agree ) {
		}

		public void OpenCustomerCenter( string locale ) {
		}

		public void OpenTermsAndPolicy() {
		}

		private static string _answer( int code, object value ) {
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["response_code"] = code;
			answer["value"] = value;
			return JSON.ToJson( answer );
		}

		private static void _success( PPEventHandler handler, string msg ) {
			if( handler != null ) {
				Engine.Post( () => handler.Success( msg ) );
			}
		}

		private static void _fail( PPEventHandler handler, string reason ) {
			string msg = _answer( -1, reason );
			if( handler != null ) {
				Engine.Post( () => handler.Fail( msg ) );
			}
		}
	}
}
