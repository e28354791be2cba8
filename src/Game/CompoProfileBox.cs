/*
 * Shows the player's profile picture, loading the image for the given member id and URL into the
 * cached texture. The texture is also exposed to other code through picProfileMy.
 */
using UnityEngine;
using System;
using Evrera;
using Evrera.Net;

namespace Game
{
    public class CompoProfileBox : MonoObject
    {
        private UITexture _picProfile_My;

        public UITexture picProfileMy
        {
            get { return _picProfile_My; }
        }

        protected override void _onAwake()
        {
            _picProfile_My = Finder.findChild<UITexture>(transform, "profile/spMy");
        }

        public void initialize()
        {

        }

        public void display(UIMiniProfile_Couple miniProfileCouple, UIMiniProfile_Couple.DisplayInfo disp)
        {
            // The texture is handed to ProfileLoaderManager, which loads the image for disp.mid
            // and disp.url into it.
            ProfileLoaderManager.instance.load(disp.mid, disp.url, _picProfile_My);
        }

        void _onClickBtn(MouseEvent2D evt)
        {
        }

        void onCloseCoupleInfoWindow(BaseModel m)
        {
            if (m == null || Convert.ToBoolean(m["isBreakUp"]) == false)
                return;
        }
    }
}
