/*
 * Shows one page of an in-game tutorial inside a parent tutorial window. The title sprite and
 * content texture are found in _onAwake, so that must run before any page is set. A caller passes
 * a step name and page number to SetETCCurrentPage, which stores both and refreshes the title,
 * text and illustration. The step name must parse as a TutorialStep member. Its numeric value plus
 * the page picks the text, and the text and picture change only when that text exists.
 */
using System;
using Evrera;

namespace Game {
    public class TutorialIngameETC : MonoObject {

        // common
        int nCurrentPage;
        UISprite sprTitle;
        UITexture sprTuto;

        string strStep;

        public TutorialIngameETC()
        {

        }

        protected override void _onAwake()
        {
            base._onAwake();

            // common
            nCurrentPage = 0;
            sprTitle = Finder.findChild<UISprite>(this.transform, "Title");
            sprTuto = Finder.findChild<UITexture>(this.transform, "texture_content");
        }
        
        public int GetETCCurrentPage()
        {
            return nCurrentPage;
        }

        /// <summary>
        /// Both fields are stored before refreshing, because DoPlayTutorialETC reads strStep and
        /// nCurrentPage rather than taking arguments.
        /// </summary>
        public void SetETCCurrentPage(string sStep, int nNext)
        {
            strStep = sStep;
            nCurrentPage = nNext;

            DoPlayTutorialETC();
        }

        private void SetTitle()
        {
            // A step not in this chain keeps whatever sprite name was set before, and
            // MakePixelPerfect still runs on it.
            if (strStep == TutorialStep.INGAME_ROPE.ToString()) sprTitle.spriteName = "txt_tut_title_04";
            else if (strStep == TutorialStep.INGAME_TURN.ToString()) sprTitle.spriteName = "txt_tut_title_05";
            else if (strStep == TutorialStep.INGAME_PRISON.ToString()) sprTitle.spriteName = "txt_tut_title_15";
            else if (strStep == TutorialStep.INGAME_BOSS.ToString()) sprTitle.spriteName = "txt_tut_title_07";
            else if (strStep == TutorialStep.INGAME_GOLDENKEY.ToString()) sprTitle.spriteName = "txt_tut_title_08";
            else if (strStep == TutorialStep.INGAME_KEYBLOCK.ToString()) sprTitle.spriteName = "txt_tut_title_09";
            else if (strStep == TutorialStep.INGAME_QUESTION.ToString()) sprTitle.spriteName = "txt_tut_title_10";
            else if (strStep == TutorialStep.INGAME_STONEWALL.ToString()) sprTitle.spriteName = "txt_tut_title_11";
            else if (strStep == TutorialStep.INGAME_NUMBLOCK.ToString()) sprTitle.spriteName = "txt_tut_title_12";
            else if (strStep == TutorialStep.INGAME_BLINKBLOCK.ToString()) sprTitle.spriteName = "txt_tut_title_13";

            sprTitle.MakePixelPerfect();
        }

        void DoPlayTutorialETC()
        {
            SetTitle();

            string key = string.Format("INGAMETUTO_{0}_{1}", strStep, nCurrentPage);

            // Enum.Parse throws if strStep is null or is not the exact name of a TutorialStep
            // member.
            TutorialStep step = (TutorialStep)Enum.Parse(typeof(TutorialStep), strStep);
            // Pages are addressed by offset from the step's enum value, so if a step's value were
            // 400, page 2 would look up the text id "402".
            int nTutorial = (int)step + nCurrentPage;

            string value = Languages.instance.findTutorial(nTutorial.ToString());
            
            if (!string.IsNullOrEmpty(value))
            {
                // The text goes to the UITutorialIngame component on the mother window object,
                // which must carry that component.
                var tutorial = WindowsManager.instance.getMother(this.transform).gameObject.GetComponent<UITutorialIngame>();
                tutorial.SetETCText(value);

                // For step INGAME_ROPE and page 1 this gives "tutorial/ingame_rope_1".
                string sPath = string.Format("tutorial/{0}_{1}", strStep.ToLower(), nCurrentPage);

                var tex = AssetBundleManager.instance.loadFromFile<UnityEngine.Texture2D>(sPath);
                
                // If the texture fails to load, the previous page's picture stays shown.
                if (tex != null)
                {
                    sprTuto.mainTexture = tex;
                }
            }
        }
    }
}
