/*
 * Carries an asset bundle's version, checksum, progress split count and name as settable
 * properties.
 */
namespace Api {
	public class STAssetBundleInfo {
		public STAssetBundleInfo() {
		}

		public int version {
			get;
			set;
		}

		public long checksum {
			get;
			set;
		}

		public int progressSplitCount {
			get;
			set;
		}

		public string bundleName {
			get;
			set;
		}
	}
}
