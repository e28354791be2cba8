/*
 * Holds a grade, a startMillis/endMillis pair of long values and an array of STSkillInfo entries.
 */
namespace Api {
	public class STCharacterMeta : Evrera.Net.IModel {
		public STCharacterMeta() {}
		/** 등급 */	
		public int grade { get; set; }				
		
		public long startMillis { get; set; }
		public long endMillis { get; set; }

		/** 기능모음 */
		public STSkillInfo[] skills { get; set; }	
	}
}
