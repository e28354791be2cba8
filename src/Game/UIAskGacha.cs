/*
 * Sets up the gacha confirmation popup after the base two-button window init: it reads the
 * optional premium and tutorial flags from param, disables and greys out the cancel button in
 * tutorial mode, fills the title and body text of the chosen variant from Languages, and shows
 * only that variant's child panel.
 */
using UnityEngine;

namespace Game {
    /// <summary>
    /// Gacha question popup.
    /// </summary>
    public class UIAskGacha : Dialogue2ButtonWindow {
        private UILabel _labelNormal;
        private UILabel _labelPremium;

        private UILabel _labelNormalTitle;
        private UILabel _labelPremiumTitle;

        public override void init() {
            base.init();

            // A missing param or missing key leaves the flag false; a present value goes through
            // Convert.ToBoolean, which throws for values it cannot convert.
            var premium = false;
            if (param != null && param["premium"] != null) {
                premium = System.Convert.ToBoolean(param["premium"]);
            }

            var tutorial = false;
            if (param != null && param["tutorial"] != null)
            {
                tutorial = System.Convert.ToBoolean(param["tutorial"]);
            }

            var btnColider = _btnCancel.GetComponent<BoxCollider>();
            if (btnColider != null)
            {
                // Set in both directions, so a non-tutorial init turns the cancel collider back
                // on.
                btnColider.enabled = !tutorial;
            }
            if (tutorial == true)
            {
                var spCancel = _btnCancel.GetComponent<UISprite>();
                if (spCancel != null)
                {
                    // 140/255 is about 0.55, a mid grey applied to both the cancel sprite and its
                    // label to show it cannot be pressed.
                    spCancel.color = new Color(140 / 255f, 140 / 255f, 140 / 255f);
                }

                var ButtonLabel = Finder.findChild<UILabel>(_btnCancel.gameObject, "Label");

                if (ButtonLabel != null)
                {
                    ButtonLabel.color = new Color(140 / 255f, 140 / 255f, 140 / 255f);
                }
            }

            // Only the chosen variant's labels are looked up, so the other pair of label fields is
            // not assigned by this call.
            if (premium) {
                #region PREMIUM

                _labelPremium = Finder.findChild<UILabel>(transform, "premium/labelInfo");
                _labelPremiumTitle = Finder.findChild<UILabel>(transform, "premium/txtTitle");
                _labelPremium.text = Languages.instance.find("CHAR_ASK_PREMIUM");
                _labelPremiumTitle.text = Languages.instance.find("CHAR_ASK_TITLE_PREMIUM");

                #endregion
            }
            else {
                #region NORMAL
                _labelNormal = Finder.findChild<UILabel>(transform, "normal/labelInfo");
                _labelNormalTitle = Finder.findChild<UILabel>(transform, "normal/txtTitle");
                _labelNormal.text = Languages.instance.find("CHAR_ASK_NORMAL");
                _labelNormalTitle.text = Languages.instance.find("CHAR_ASK_TITLE_NORMAL");
                #endregion
            }

            GameObject uiNormal = Finder.findChild(transform, "normal").gameObject;
            GameObject uiPremium = Finder.findChild(transform, "premium").gameObject;

            // With premium true the "normal" panel is hidden and "premium" shown; with false it is
            // the reverse.
            uiNormal.SetActive(!premium);
            uiPremium.SetActive(premium);

            // Set last, only after every lookup and text assignment above has run without
            // throwing.
            _initialized = true;
        }
    }
}
