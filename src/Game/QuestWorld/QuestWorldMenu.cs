/*
 * Runs the quest world's menu bar. Awake finds the labels, the profile picture, the two luck
 * sprites and three buttons, and hooks each button to a handler. setTime starts a once-per-second
 * countdown coroutine, and updateProfile loads the picture and luck icons. The click handlers open
 * the character shop or profile windows and pass their closing on through the public callbacks, or
 * change the scene.
 */
using System;
using System.Collections;
using UnityEngine;
using Evrera;

namespace Game.QuestWorld
{
    /// <summary>
    /// The quest world's own menu: the time left for the quest, the player's profile with today's
    /// luck, and buttons for the character shop, the profile and the way back to the story world.
    /// </summary>
    public class QuestWorldMenu : MonoBehaviour
    {
        /// <summary>
        /// Callbacks set by the owner; each is checked for null before it is invoked.
        /// </summary>
        public delegate void __UIEvent();
        public __UIEvent onCloseUISaju;
        public __UIEvent onOpenUICharacterShop;
        public WindowParam.__onClose onCloseUICharacterShop;

        UILabel _txtEndTime;
        UITexture _txProfile;
        UISprite _spMoneyLuck;
        UISprite _spLoveLuck;
        ButtonForNGUI _btnCharacter;
        ButtonForNGUI _btnProfile;
        ButtonForNGUI _btnClose;
        Coroutine _coTimer;

        void Awake()
        {
            _txtEndTime = Finder.findChild<UILabel>(transform, "time/txt");
            _txProfile = Finder.findChild<UITexture>(transform, "btn_profile/picture");
            _spMoneyLuck = Finder.findChild<UISprite>(transform, "btn_profile/moneyLuck");
            _spLoveLuck = Finder.findChild<UISprite>(transform, "btn_profile/loveLuck");

            _btnCharacter = Finder.findChild<ButtonForNGUI>(transform, "btn_character");
            _btnProfile = Finder.findChild<ButtonForNGUI>(transform, "btn_profile");
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "btn_close");

            _btnCharacter.onMouseClick = _onClickCharacter;
            _btnProfile.onMouseClick = _onClickProfile;
            _btnClose.onMouseClick = _onClickClose;
        }

        /// <summary>
        /// Both times are in milliseconds of the server's clock. The remaining time is counted
        /// down on local time from the moment of the call; at zero the label is cleared.
        /// </summary>
        public void setTime(long now, long end)
        {
            // Stopping the running countdown first keeps a single coroutine writing the label.
            if (null != _coTimer)
            {
                StopCoroutine(_coTimer);
            }
            _coTimer = StartCoroutine(_timer(now, end));
        }

        IEnumerator _timer(long now, long end)
        {
            // The server gap is taken once, and local elapsed time is subtracted from it on each
            // pass.
            TimeSpan remained = TimeSpan.FromMilliseconds(end - now);
            DateTime startTime = DateTime.Now;
            while (true)
            {
                TimeSpan diffTime = DateTime.Now - startTime;

                // Whole seconds left: a gap of 90500 ms gives 90, and after 30.4 local seconds the
                // rounded 30 leaves 60.
                long remainTime = (long)(remained.TotalSeconds) - Mathf.RoundToInt((float)diffTime.TotalSeconds);
                _txtEndTime.text = GlobalUtils.prettyRemainTimeInSec(remainTime, ':');
                // The label is written before this check, so a start of 0 or below shows once and
                // is then cleared.
                if (remainTime <= 0)
                {
                    break;
                }
                yield return new WaitForSeconds(1f);
            }

            _txtEndTime.text = string.Empty;
        }

        public void updateProfile(int moneyLuck = 1, int loveLuck = 1)
        {
            // The picture is looked up by the player's mid, with the stored URL unescaped.
            ProfileLoaderManager.instance.load(Player.instance.m.mid, WWW.UnEscapeURL(Player.instance.pictureUrl), _txProfile);

            // The luck values pick the icons by number, e.g. moneyLuck 3 gives ic_money_3; both
            // default to 1.
            _spMoneyLuck.spriteName = string.Format("ic_money_{0}", moneyLuck);
            _spLoveLuck.spriteName = string.Format("ic_love_{0}", loveLuck);
        }

        void _onClickCharacter(MouseEvent2D evt)
        {
            WindowParam param = new WindowParam();
            param.aniType = WindowAniType.NONE;
            param.onClose = _onCloseCharacterShop;
            // The shop opens without animation and its close goes to _onCloseCharacterShop;
            // onOpenUICharacterShop fires right after the show call.
            WindowsManager.instance.show<UICharacterShop>("charactershop/ui_characterShop2018", param, false, true);
            if (onOpenUICharacterShop != null)
            {
                onOpenUICharacterShop();
            }
        }

        /// <summary>
        /// Passes the shop window's closing model on unchanged.
        /// </summary>
        void _onCloseCharacterShop(Evrera.Net.BaseModel m)
        {
            if (onCloseUICharacterShop != null)
            {
                onCloseUICharacterShop(m);
            }
        }

        /// <summary>
        /// Without a profile the input window opens first, as in the story world's menu.
        /// </summary>
        void _onClickProfile(MouseEvent2D evt)
        {
            WindowParam param = new WindowParam();
            if (null != Player.instance.profile)
            {
                param.aniType = WindowAniType.THREAD_DROP;
                param.onClose = _onCloseUISaju;
                WindowsManager.instance.show<UISajuProfile>("storyworld/ui_sajuProfile", param, false, true);
            }
            else
            {
                param.aniType = WindowAniType.THREAD_DROP;
                param.onClose = _onCloseUISajuInput;
                WindowsManager.instance.show<UISajuInput2018>("storyworld/ui_sajuInput2018", param, false, true);
            }
        }

        void _onCloseUISajuInput(Evrera.Net.BaseModel m)
        {
            // If the input window closes while the player still has no profile, nothing else opens
            // and onCloseUISaju is not called.
            if (null == Player.instance.profile)
            {
                return;
            }
            WindowParam param = new WindowParam();
            param.aniType = WindowAniType.THREAD_DROP;
            param.onClose = _onCloseUISaju;
            WindowsManager.instance.show<UISajuProfile>("storyworld/ui_sajuProfile", param, false, true);
        }

        void _onCloseUISaju(Evrera.Net.BaseModel m)
        {
            if (onCloseUISaju != null)
            {
                onCloseUISaju();
            }
        }

        void _onClickClose(MouseEvent2D evt)
        {
            // Leaves the quest world through a scene change, with the loading screen shown by
            // default.
            SceneChanger.instance.change(SCENE.STORYWORLD);
        }
    }
}
