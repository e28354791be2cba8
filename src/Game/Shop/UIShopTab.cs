/*
 * A shop tab button that styles its label once on awake and switches between the active and
 * inactive look. activate expects the bg and light children to exist, while the label is optional
 * and SetText skips it when it is missing.
 */
using Api;
using Evrera;
using UnityEngine;

namespace Game.Shop
{
    public class UIShopTab : ButtonForNGUI
    {
        UISprite _spBG;
        GameObject _light;
        UILabel _txt;

        protected override void _onAwake()
        {
            base._onAwake();

            _spBG = Finder.findChild<UISprite>(transform, "bg");
            _light = Finder.findChild(transform, "light").gameObject;
            _txt = Finder.findChild<UILabel>(transform, "txt");

            // Unity's implicit bool conversion is false for a missing or destroyed label, so the
            // styling is skipped in that case.
            if (_txt)
            {
                _txt.color = new Color(0.57254905f, 0.38431373f, 0.20392157f);
                _txt.effectStyle = UILabel.Effect.None;
            }
        }

        public void SetText(string strText)
        {
            if (_txt != null)
                _txt.text = strText;
        }

        public void activate(bool isActive)
        {
            if (isActive)
            {
                // The active tab uses tab_01 with the highlight on; the inactive tab uses tab_02
                // with it off.
                _spBG.spriteName = "tab_01";
                _light.SetActive(true);
            }
            else
            {
                _spBG.spriteName = "tab_02";
                _light.SetActive(false);
            }
        }
    }
}
