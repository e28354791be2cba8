// Stands in for the platform SDK's settings (SelleDor.Unity.SelleDorSettings): the app's keys are
// placeholders, as no account of the platform is here.
namespace SelleDor.Unity {
	public enum PPTargetServer {
		ALPHA,
		BETA,
		REAL
	}

	public enum PPLogLevel {
		NONE,
		ERROR,
		DEBUG
	}

	public enum PPAndroidMarket {
		GOOGLE,
		ONESTORE
	}

	public enum PPScreenOrientation {
		PORTRAIT,
		LANDSCAPE
	}

	public static class SelleDorSettings {
		public static PPTargetServer TargetServer = PPTargetServer.ALPHA;
		public static PPLogLevel LogLevel = PPLogLevel.DEBUG;
		public static string PmangAppId = "YOUR_PMANG_APP_ID";
		public static string PmangAppKey = "YOUR_PMANG_APP_KEY";
		public static string PmangAppSecret = "YOUR_PMANG_APP_SECRET";
		public static string GcmSenderId = "YOUR_GCM_SENDER_ID";
		public static PPAndroidMarket AndroidMarket = PPAndroidMarket.GOOGLE;
		public static PPScreenOrientation AndroidScreenOrientation = PPScreenOrientation.PORTRAIT;
		public static PPScreenOrientation AndroidCSBoardOrientation = PPScreenOrientation.PORTRAIT;
	}
}
