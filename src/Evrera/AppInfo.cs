using System.Globalization;
using UnityEngine;

namespace Evrera
{
	/// <summary>
	/// The application's version as the build names it. "1.2.9" gives nVersion 1 and fVersion 2.9,
	/// so the two can be compared with the version thresholds in the code.
	/// </summary>
	public class AppInfo
	{
		private static AppInfo _instance;

		public static AppInfo instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new AppInfo();
				}
				return _instance;
			}
		}

		public string version { get; private set; }

		// 메이저 버전
		public int nVersion { get; private set; }

		// 마이너.패치 버전
		public double fVersion { get; private set; }

		public AppInfo()
		{
			version = Application.version;
			if (version == null)
			{
				version = string.Empty;
			}

			string[] parts = version.Split('.');

			int major;
			int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major);
			nVersion = major;

			double minor = 0;
			if (parts.Length > 1)
			{
				string sMinor = parts.Length > 2 ? parts[1] + "." + parts[2] : parts[1];
				double.TryParse(sMinor, NumberStyles.Float, CultureInfo.InvariantCulture, out minor);
			}
			fVersion = minor;
		}
	}
}
