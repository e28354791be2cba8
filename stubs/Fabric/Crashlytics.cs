// Stands in for Fabric's Crashlytics (Fabric.Crashlytics): no crash reports are sent from here.
namespace Fabric.Crashlytics {
	public class Crashlytics {
		public static void SetUserName( string name ) {
		}
	}
}
