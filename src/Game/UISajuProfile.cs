/*
 * Awake finds the labels, ten money marks, ten love marks and the two buttons, and wires the
 * buttons; init then fills the card from Player.instance's profile and today. Edit opens the
 * UISajuInput2018 form, and when that form closes its callback redraws the card, so an edited
 * nickname or gender shows at once.
 */
using System;
using UnityEngine;
using Evrera;
using Api;

namespace Game
{
    /// <summary>
    /// The player's profile card: nickname, gender and today's fortune (money and love from 0 to
    /// 10, luck in percent). Edit opens the profile form again; Close shuts the card.
    /// </summary>
    public class UISajuProfile : MonoWindow
    {
        /// <summary>
        /// Each row has ten marks, so a luck value above 10 lights all ten and a value of 0 or
        /// below lights none.
        /// </summary>
        private const int LUCK_MAX = 10;

        private UILabel _txtName;
        private UILabel _txtLuckScore;
        private UISprite _spSex;
        private UISprite[] _spMoneyLuck;
        private UISprite[] _spLoveLuck;
        private ButtonForNGUI _btnEdit;
        private ButtonForNGUI _btnClose;

        protected override void _onAwake()
        {
            base._onAwake();

            _txtName = Finder.findChild<UILabel>(transform, "Container_0/txtName");
            _txtLuckScore = Finder.findChild<UILabel>(transform, "Container_0/txtLuckScore");
            _spSex = Finder.findChild<UISprite>(transform, "Container_0/spSex");

            // The marks are found as spLuck_0 to spLuck_9, and _display indexes both arrays up to
            // LUCK_MAX.
            _spMoneyLuck = new UISprite[LUCK_MAX];
            _spLoveLuck = new UISprite[LUCK_MAX];
            for (int i = 0; i < LUCK_MAX; i++)
            {
                _spMoneyLuck[i] = Finder.findChild<UISprite>(transform, "Container_0/moneyLuck/spLuck_" + i);
                _spLoveLuck[i] = Finder.findChild<UISprite>(transform, "Container_0/loveLuck/spLuck_" + i);
            }

            _btnEdit = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BtnEdit");
            _btnEdit.SetText("Label", Languages.instance.find("USER_PROFILE_EDIT_NICKNAME"));
            _btnEdit.onMouseClick = _onClickEdit;

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;
        }

        public override void init()
        {
            base.init();

            _display();
            _initialized = true;
        }

        /// <summary>
        /// Without a fortune for today the luck marks stay off and the score shows "-".
        /// </summary>
        private void _display()
        {
            STSajuProfile profile = Player.instance.profile;
            if (null != profile)
            {
                // Without a profile, the name and gender keep whatever they showed before.
                _txtName.text = profile.name;
                _spSex.spriteName = profile.male ? "ic_boy" : "ic_girl";
            }

            STSajuToday today = Player.instance.today;
            // For example, a moneyLuck of 3 lights marks 0, 1 and 2 and hides 3 to 9.
            int moneyLuck = (null == today) ? 0 : today.moneyLuck;
            int loveLuck = (null == today) ? 0 : today.loveLuck;

            for (int i = 0; i < LUCK_MAX; i++)
            {
                // Every mark is set on or off on each redraw, so a lower value after a redraw
                // hides the marks that a higher value had lit.
                _spMoneyLuck[i].gameObject.SetActive(i < moneyLuck);
                _spLoveLuck[i].gameObject.SetActive(i < loveLuck);
            }

            _txtLuckScore.text = (null == today) ? "-" : string.Format("{0}%", today.luckScore);
        }

        private void _onClickEdit(MouseEvent2D evt)
        {
            WindowParam param = new WindowParam();
            param.aniType = WindowAniType.THREAD_DROP;
            param.onClose = _onCloseInput;
            WindowsManager.instance.show<UISajuInput2018>("storyworld/ui_sajuInput2018", param, true, true);
        }

        private void _onCloseInput(Evrera.Net.BaseModel m)
        {
            // The form's result model goes unused, because the card rereads everything from
            // Player.instance.
            _display();
        }

        private void _onClickClose(MouseEvent2D evt)
        {
            hide();
        }
    }
}
