namespace Api {

	public class STSajuProfile : Evrera.Net.IModel {

		public STSajuProfile() {}
        
		/// <summary>
		/// Sets every property. birth is a string, and lunar marks a lunar-calendar date.
		/// </summary>
		public STSajuProfile(string _name, string _birth, bool _male, bool _lunar, int _profileCount) {
			name = _name;
			birth = _birth;
			male = _male;
			lunar = _lunar;
			profileCount = _profileCount;
		}

		//사주 이름
		public string name { get; set; }

		//생년월일
		public string birth { get; set; }

		//성별 true: 남
		public bool male { get; set; }

		//음력 여부 true : 음력
		public bool lunar { get; set; }

		//잔여 프로필 수
		public int profileCount { get; set; }
	}
}
