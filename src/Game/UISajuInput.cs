/*
 * Handles the profile entry window: a nickname field and two gender toggles, where the sign button
 * validates input and then posts the name and a male flag to user/profile/put. When the player has
 * no named profile yet, the close button is hidden, so the window can only be left by submitting.
 * If profile edit goods exist, the window opens in BUY state with the current name filled in and
 * the sign button hidden. Validation returns numeric error codes that _showErrorMsg maps to
 * localized messages. A reply stores the returned profile on the player, sets param["updated"] and
 * closes the window.
 */
using System;

using UnityEngine;

using Evrera;
using Evrera.Net;

using Api;

namespace Game
{
    public class UISajuInput : Evrera.MonoWindow
    {
        enum SEXTYPE
        {
            BOY,
            GIRL,
            END
        }

        private UILabel _txtNickTitle;
        private UIInput _inputNick;
        private ButtonForNGUI[] _toggleSex;

        private UISprite[] _spCheckSex;

        enum DAYTYPE
        {
            MOON,
            SUN,
            END
        }

        enum PROFILE
        {
            SIGN,
            FREE,
            BUY,
            END
        }
        /// <summary>
        /// -1 means no gender is chosen; 0 and 1 follow the boy and girl order of _toggleSex.
        /// </summary>
        private int _selectSex = -1;
        private int _nCurrNickCount;
        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnSign;
        /// <summary>
        /// Ranges for the date pickers: 56 years, 12 months and 31 days.
        /// </summary>
        private const int LIMIT_YEAR = 56;
        private const int LIMIT_MONTH = 12;
        private const int LIMIT_DAY = 31;
        private SEXTYPE _sexState;

        public override void init()
        {
            base.init();
            _initInstances();
            _initialized = true;

        }

        private void _initInstances()
        {
            _btnSign = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BtnSign");
            _btnSign.onMouseClick = _onClickSign;
            _btnSign.SetText("Label", Languages.instance.find("USER_PROFILE_ENTER"));

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;

            // Without a profile name, the player cannot close the window and must submit.
            if (Player.instance.profile == null || String.IsNullOrEmpty(Player.instance.profile.name))
                _btnClose.gameObject.SetActive(false);
            else
                _btnClose.gameObject.SetActive(true);

                _inputNick = Finder.findChild<UIInput>(transform, "Container_0/ContainerWindow/Sprite_Nick_Frame/Input_Nick");
            if (_inputNick != null)
            {
                _inputNick.validation = UIInput.Validation.LocalName;
            }

            _txtNickTitle = Finder.findChild<UILabel>(transform, "Container_0/ContainerWindow/Sprite_Nick_Frame/Label_Nick");
            _txtNickTitle.text = Languages.instance.find("USER_PROFILE_EDIT_NICKNAME");

            // Both arrays are sized by SEXTYPE.END and run in parallel: index 0 is boy, 1 is girl.
            _toggleSex = new ButtonForNGUI[(int)SEXTYPE.END] {
                Finder.findChild<ButtonForNGUI>(transform, "Container_0/ContainerWindow/Toggle_Boy"),
                Finder.findChild<ButtonForNGUI>(transform, "Container_0/ContainerWindow/Toggle_Girl")
            };

            _spCheckSex = new UISprite[(int)SEXTYPE.END]
            {
				Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/Toggle_Boy/Sprite_Check"),
				Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/Toggle_Girl/Sprite_Check")
            };

            for (int i = 0; i < _toggleSex.Length; i++)
            {
                _toggleSex[i].onMouseClick = _onClickSexType;
                // All checks start hidden, matching _selectSex at -1.
                _spCheckSex[i].gameObject.SetActive(false);
            }

            // The state is SIGN unless profile edit goods exist, in which case it is BUY; FREE is
            // never chosen here.
            PROFILE state = PROFILE.SIGN;

            if (Player.instance.sajuProfileEditGoods != null)
            {
                MonoConsole.log(Player.instance.sajuProfileEditGoods.price, Player.instance.sajuProfileEditGoods.purchaseMethod);
                state = PROFILE.BUY;
            }

            _setDefaultInput(state);
            _setBtnMode(state);
            _localize();
        }

        private void _onInitItemDay(GameObject go, int wrapIndex, int realIndex)
        {
            _onInitItemCommon(go, wrapIndex, realIndex, LIMIT_DAY, 1);
        }

        private void _onInitItemMonth(GameObject go, int wrapIndex, int realIndex)
        {
            _onInitItemCommon(go, wrapIndex, realIndex, LIMIT_MONTH, 1);
        }

        private void _onInitItemYear(GameObject go, int wrapIndex, int realIndex)
        {
            DateTime now = DateTime.Now;
            // For current year Y, years run from Y-55 to Y, 56 values in all.
            int start = now.Year - LIMIT_YEAR + 1;
            _onInitItemCommon(go, wrapIndex, realIndex, LIMIT_YEAR, start, true);
        }

        private void _onInitItemCommon(GameObject go, int wrapIndex, int realIndex, int limit, int startIndex, bool centerOffset = false)
        {
            var label = Finder.findChild<UILabel>(go, "Label");
            // Maps the wrap item's real index onto 0..limit-1, adding limit because C#'s % keeps a
            // negative sign. Month example: realIndex 0 gives 1, -1 gives 2, and 1 gives -1, then
            // 11, which shows 12. For year, the limit/2 offset of 28 puts start+28 at realIndex 0.
            int index = (-realIndex + (centerOffset ? limit / 2 : 0)) % limit;
            if (index < 0)
                index += limit;
            index += startIndex;

            label.text = index.ToString();
        }

        private void _localize()
        {
            // Sets the same title label as _initInstances and also fills the description label.
            UILabel labelNickTitle = Finder.findChild<UILabel>(transform, "Container_0/ContainerWindow/Sprite_Nick_Frame/Label_Nick");
            labelNickTitle.text = Languages.instance.find("USER_PROFILE_EDIT_NICKNAME");

            UILabel labelNickDesc = Finder.findChild<UILabel>(transform, "Container_0/ContainerWindow/Sprite_Nick_Frame/Label_Desc");
            labelNickDesc.text = Languages.instance.find("USER_PROFILE_EDIT_TEXT1");
        }

        private void _setDefaultInput(PROFILE state)
        {
            // SIGN only shows a placeholder; other states fill the field with the current profile
            // name, which needs Player.instance.profile to be set.
            if (state == PROFILE.SIGN)
            {
                _inputNick.defaultText = "nick";
            }
            else
            {
                _inputNick.defaultText = Player.instance.profile.name;
                _inputNick.value = Player.instance.profile.name;
            }
        }

        private void _setBtnMode(PROFILE state)
        {
            if (state == PROFILE.SIGN)
                _btnSign.gameObject.SetActive(true);
            else
                _btnSign.gameObject.SetActive(false);
        }

        private void _onClickSexType(MouseEvent2D evt)
        {
            // The first toggle means boy; any other target counts as girl, and the check marks
            // follow the choice.
            if (evt.target.Equals(_toggleSex[0]))
            {
                _selectSex = 0;

                _spCheckSex[0].gameObject.SetActive(true);
                _spCheckSex[1].gameObject.SetActive(false);
            }
            else
            {
                _selectSex = 1;

                _spCheckSex[0].gameObject.SetActive(false);
                _spCheckSex[1].gameObject.SetActive(true);
            }
        }

        //UI클릭 할당
        private void _onClickSign(MouseEvent2D evt)
        {
            if (_isValidStartProcess() == true)
                _reqProfileSend();
        }

        //검사 : 시작
        private bool _isValidStartProcess()
        {
            // Checks the nickname first, then the gender, and shows only the first error found.
            int istextError = _isValidString(_inputNick.value.ToString());
            if (istextError > -1)
            {
                _showErrorMsg(istextError);
                return false;
            }

            int isSexError = _isValidToggle();
            if (isSexError > -1)
            {
                _showErrorMsg(isSexError);
                return false;
            }

            return true;
        }

        //검사 : 형식
        private int _isValidString(string txt)
        {
            // Returns 1 for an empty nickname, 2 when it takes more than 21 bytes in
            // Encoding.Default (so multibyte characters count more than once), or -1 when it is
            // valid.
            if (string.IsNullOrEmpty(_inputNick.value))
                return 1;

            _nCurrNickCount = System.Text.Encoding.Default.GetByteCount(_inputNick.value);
            MonoConsole.log("NickCount : " + _nCurrNickCount.ToString());
            if (_nCurrNickCount > 21)
                return 2;

            return -1;
        }

        //검사 : 체크
        private int _isValidToggle()
        {
            int result = -1;

            // Code 21 means no gender toggle was clicked.
            if (_selectSex < 0)
                result = 21;

            return result;
        }

        private void _showErrorMsg(int errorIndex)
        {
            string strMessage = string.Empty;

            // Codes with no case here fall back to the common error text.
            switch (errorIndex)
            {
                case 1:
                    strMessage = Languages.instance.find("USER_PROFILE_NICKERROR");
                    break;
                case 2:
                    strMessage = Languages.instance.find("USER_PROFILE_NICKSIZEERROR");
                    break;
                case 10:
                    strMessage = Languages.instance.find("USER_PROFILE_BIRTHERROR");
                    break;
                case 21:
                    strMessage = Languages.instance.find("USER_PROFILE_GENDERERROR");
                    break;
                default:
                    strMessage = Languages.instance.find("COMMON_ERROR");
                    break;
            }

            WindowParam param = new WindowParam();
            param["msg"] = strMessage;
            param.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(param);
        }

        private void _reqProfileSend()
        {
            string strName = _inputNick.value;

            Http http = new Http();
            http["name"] = strName;
            // male is true only for index 0, the boy toggle.
            http["male"] = _selectSex.Equals(0) ? true : false;

            http.send("user/profile/put", "post", _onResponseProfile);
        }

        private void _onResponseProfile(Response res)
        {
            // The returned profile replaces the player's profile, and param["updated"] tells the
            // opener that a submit happened.
            Player.instance.profile = res.result.userProfile;

            param["updated"] = true;
            this.hide();
        }

        private void _onClickClose(MouseEvent2D evt)
        {
            this.hide();
        }
    }
}
