using System.Collections;
using System.Text;

namespace Evrera
{
	/// <summary>
	/// List helpers for logs.
	/// </summary>
	public static class CList
	{
		/// <summary>
		/// The items' texts joined by commas; a null list gives "null".
		/// </summary>
		public static string join(IEnumerable list, string separator = ", ")
		{
			if (null == list)
				return "null";

			StringBuilder sb = new StringBuilder();
			foreach (object item in list)
			{
				if (0 < sb.Length)
					sb.Append(separator);
				sb.Append(null == item ? "null" : item.ToString());
			}
			return sb.ToString();
		}
	}
}
