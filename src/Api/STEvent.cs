/*
 * Holds an active flag, begin and end as longs, an int event type, a goods array, the remaining
 * seconds and an array of OS type ids.
 */
namespace Api {
	public class STEvent : Evrera.Net.IModel {
		public STEvent() {}

		public bool active {get; set;}
		public long begin {get; set;}
		public long end {get; set;}
		public int eventType {get; set;}

		public STGoodsList[] goodsList { get; set; }

		public long remainSeconds { set; get; }
		public int[] osTypes { get; set; }
	}
}
