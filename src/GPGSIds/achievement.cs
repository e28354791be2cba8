/*
 * Maps each stage-clear milestone to an achievement ID string, with one class for the AOS suffix
 * and one for IOS. Both classes declare the same ten member names, so the same name can be looked
 * up in either class. The milestones are 15, then up by 30 to 255, then 300.
 */
namespace GPGSIds
{
    /// <summary>
    /// Members are listed out of stage order; this has no effect because each one is a separate
    /// const.
    /// </summary>
    public static class Achievment_AOS
    {
        public const string achievement_135_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_135";

        public const string achievement_300_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_300";

        public const string achievement_45_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_45";

        public const string achievement_255_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_255";

        public const string achievement_105_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_105";

        public const string achievement_75_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_75";

        public const string achievement_15_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_15";

        public const string achievement_225_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_225";

        public const string achievement_165_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_165";

        public const string achievement_195_stage_clear = "YOUR_AOS_ACHIEVEMENT_ID_195";
    }

    /// <summary>
    /// Declares the same ten member names as Achievment_AOS, here in ascending stage order.
    /// </summary>
    public static class Achievment_IOS
	{
		public const string achievement_15_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_15";

		public const string achievement_45_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_45";
		
		public const string achievement_75_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_75";
		
		public const string achievement_105_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_105";
		
		public const string achievement_135_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_135";
		
		public const string achievement_165_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_165";
		
		public const string achievement_195_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_195";
		
		public const string achievement_225_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_225";
		
		public const string achievement_255_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_255";
		
		public const string achievement_300_stage_clear = "YOUR_IOS_ACHIEVEMENT_ID_300";
	}
}
