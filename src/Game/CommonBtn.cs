/*
 * Shared sprite names for the small common buttons, exposed as public static string fields.
 */
using UnityEngine;

namespace Game
{
	public static class  CommonBtn {
	
		public static string COMMON_BTN_YELLOW_SMALL  = "common_btn_yellow_small";
		public static string COMMON_BTN_BLUE_SMALL = "common_btn_release";
		public static string COMMON_BTN_GREEN_SMALL = "common_btn_green";
	}
	
}
