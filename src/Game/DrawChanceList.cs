using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// Draw chances shown by the gacha's probability window, read once from the "table/drawchance"
	/// table. Each row belongs to a group ("nomal_draw", "premium_draw" …) and gives what can come
	/// out, its grade, its chance in percent and how many.
	/// </summary>
	public class DrawChanceList
	{
		private static DrawChanceList _instance = null;

		private CSVParser _csv;

		public static DrawChanceList instance
		{
			get
			{
				if (null == _instance)
				{
					_instance = new DrawChanceList();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Rows of the group in table order; none when the table or the group is missing.
		/// </summary>
		public Row[] findGroup(string group)
		{
			_load();

			if (null == _csv)
			{
				return new Row[0];
			}

			return _csv.findAll<Row>("group", group);
		}

		private void _load()
		{
			if (null != _csv)
			{
				return;
			}

			TextAsset res = AssetBundleManager.instance.loadFromFile<TextAsset>("table/drawchance");
			if (null != res && !string.IsNullOrEmpty(res.text))
			{
				_csv = new CSVParser().parse(res.text);
			}
		}

		public class Row
		{
			public Row() {}

			public string group { get; set; }
			public string code { get; set; }
			public string name { get; set; }
			public string grade { get; set; }
			public string chance { get; set; }
			public string count { get; set; }
		}
	}
}
