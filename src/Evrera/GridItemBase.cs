using UnityEngine;
using Evrera.Net;

namespace Evrera
{
	/// <summary>
	/// One row of an EndlessScrollView. The view reuses a few rows for all its models: it sets
	/// dataIndex and data as a row scrolls in and then calls adjust to redraw it.
	/// </summary>
	public class GridItemBase : ButtonForNGUI
	{
		public int dataIndex;

		private BaseModel _data;

		public BaseModel data
		{
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// Redraws the row from data; rows of each list override it.
		/// </summary>
		public virtual void adjust()
		{
		}
	}
}
