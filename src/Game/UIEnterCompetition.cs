/*
 * A confirm window for entering a competition. It shows the entry cost on the OK button and lists
 * rank rewards in a scroll. OK or close writes true or false into param["ok"] and hides the
 * window, leaving the caller to read the choice.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;


namespace Game
{
    public class UIEnterCompetition : MonoWindow
    {
        private UILabel _txtAmount = null;

        private int _costCoin;
        private Api.STMatchRankingReward[] _rewards;
        private UIEnterCompetitionScroll _scroll = null;

        private ButtonForNGUI _btnOK = null;
        private ButtonForNGUI _btnCancle = null;

        private UISprite _spReward = null;


        protected override void _onAwake()
        {
            base._onAwake();
            
            _txtAmount = Finder.findChild<UILabel>(transform, "btnOK/txtAmount");
            _spReward = Finder.findChild<UISprite>(transform, "btnOk/spReward");
            _btnOK = Finder.findChild<ButtonForNGUI>(transform, "btnOK");
            _btnOK.onMouseClick = onClickOK;

            _btnCancle = Finder.findChild<ButtonForNGUI>(transform, "Container_WindowPanel/foundation/btnClose");
            _btnCancle.onMouseClick = onClickCancle;
        }

        private void onClickCancle(MouseEvent2D evt)
        {
            // A param object is created when none exists, so the result can always be written
            // before hiding.
            if (param == null)
                param = new WindowParam();

            param["ok"] = false;

            hide();
        }

        private void onClickOK(MouseEvent2D evt)
        {
            if (param == null)
                param = new WindowParam();

            param["ok"] = true;

            hide();
        }

        public override void init()
        {
            base.init();

            // Without both "costCoin" and "rewards" the method returns before filling the window
            // and _initialized stays unset.
            if (param["costCoin"] == null)
                return;

            if (param["rewards"] == null)
                return;

            _scroll = Finder.findChild<UIEnterCompetitionScroll>(transform, "scroll");

            // The unboxing cast only works when "costCoin" holds a boxed int, and "as" leaves
            // _rewards null when "rewards" is not a reward array.
            _costCoin = (int)param["costCoin"];
            _rewards = param["rewards"] as Api.STMatchRankingReward[];

            _txtAmount.text = GlobalUtils.prettyPrizeAmount(_costCoin);
            
            _scroll.SetModelList(_rewards);                     

            _initialized = true;
        }
    }
}
