/*
 * Message popup: _onAwake looks up the child widgets and makes the close button hide the window,
 * and init then puts the string passed as param "msg" into the info label. init relies on _onAwake
 * having run first, because it uses _txtInfo.
 */
using Evrera;
using UnityEngine;

namespace Game
{
    public class UITutorialBattle : MonoWindow
    {
        private UITexture _txtBG;
        private UISprite _spIcon;
        private UILabel _txtInfo;
        private ButtonForNGUI _btnOk;

        public UITutorialBattle()
        {
        }

        protected override void _onAwake()
        {
            base._onAwake();
            initInstances();
        }

        private void initInstances()
        {
            this._txtBG = Finder.findChild<UITexture>(this.transform, "textureBG");
            this._spIcon = Finder.findChild<UISprite>(this.transform, "frame/spIcon");
            this._txtInfo = Finder.findChild<UILabel>(this.transform, "txtInfo");
            this._btnOk = Finder.findChild<ButtonForNGUI>(this.transform, "btnClose");
            this._btnOk.onMouseClick = (evt) => 
            {
                this.hide();
            };
        }

        public override void init()
        {
            base.init();

            this._initialized = true;
            // The as cast yields null for a non-string value instead of throwing.
            string msg = this.param["msg"] as string;
            this._txtInfo.text = msg;
        }

    }

}
