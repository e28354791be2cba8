/*
 * Holds compile-time switches and tutorial stage numbers; because the bools are const, any branch
 * that tests them is fixed at compile time.
 */
namespace ConstDefine
{
    static class AliasDefine
    {
        public const bool showStoryMode = false;
        public const bool verificationVersion = true;
        public const string prefStoryModeNames = "storyworld/pref_storyMode2018";
        public const string uiStoryModeNames = "storyworld/ui_storyMode2018";      


        public const int battleTutoStage = 16;
        public const int charactershopTutorialStage = 2;

        public const bool userCheckTempCode = true;
    }
}
