/*
 * Plain holder of eleven string properties, lv1 through lv10 and GradeUp, each with a public
 * getter and setter; nothing here parses or checks their values.
 */
namespace Game
{
	public class STLevelMaxExp
	{
		public STLevelMaxExp()
		{
		}

		public string lv1
		{
			get;
			set;
		}

		public string lv2
		{
			get;
			set;
		}

		public string lv3
		{
			get;
			set;
		}

		public string lv4
		{
			get;
			set;
		}

		public string lv5
		{
			get;
			set;
		}

		public string lv6
		{
			get;
			set;
		}

		public string lv7
		{
			get;
			set;
		}

		public string lv8
		{
			get;
			set;
		}

		public string lv9
		{
			get;
			set;
		}

		public string lv10
		{
			get;
			set;
		}

		public string GradeUp
		{
			get;
			set;
		}
	}
}
