/*
 * Builds the in-game pause dialog. init sets the localized labels of the three buttons, looks up
 * the window parts, wires each button to a click handler and resets the close reason to Resume.
 * Every handler records a close reason and then calls hide, which writes that reason into param
 * under "closeType" as resume, restart or home. Outside Normal and Boss games the replay button is
 * hidden and the other two are moved to fill its place.
 */
using UnityEngine;
using Evrera;

namespace Game
{
    public class PauseWindow : MonoWindow
    {


        Transform _topUI;
        UISprite _bg;
        UISprite _bg_left;
        UISprite _bg_right;
        UISprite _bgIn_left;
        UISprite _bgIn_right;

        /// <summary>
        /// Reason reported on hide. init resets it to Resume, and each click handler must set it
        /// before calling hide, because hide reads it.
        /// </summary>
        private CloseType m_closeType;

        private enum CloseType
        {
            Resume,
            Home,
            Restart
        }

        ButtonForNGUI _btnClose;
        ButtonForNGUI _btnPlay;
        ButtonForNGUI _btnHome;
        ButtonForNGUI _btnReplay;

        /// <summary>
        /// Labels are set before _windowSetting looks up the buttons. _initialized is set last,
        /// after every lookup and handler assignment has run.
        /// </summary>
        public override void init()
        {
            base.init();
            _labelInitialized();
            _windowSetting();

            m_closeType = CloseType.Resume;
            _initialized = true;
        }

        private void _windowSetting()
        {
                _commonSetting();
            
        }

        private void _labelInitialized()
        {
            UILabel _playText = Finder.findChild<UILabel>(transform, "Container_0/BtnPlay/Label");
            UILabel _homeText = Finder.findChild<UILabel>(transform, "Container_0/BtnHome/Label");
            UILabel _backText = Finder.findChild<UILabel>(transform, "Container_0/BtnReplay/Label");

            _playText.text = Languages.instance.find("INGAME_LABEL_PAUSE_RESUME");
            _homeText.text = Languages.instance.find("INGAME_LABEL_PAUSE_HOME");
            _backText.text = Languages.instance.find("INGAME_LABEL_PAUSE_RETRY");
        }

        private void _commonSetting()
        {
                _topUI = Finder.findChild<Transform>(transform, "Container_0/ContainerTopUI");
                _bg_left = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindow_Left");
                _bg_right = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindow_Right");
                _bgIn_left = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindowIn_Left");
                _bgIn_right = Finder.findChild<UISprite>(transform, "Container_0/ContainerWindow/SpWindowIn_Right");

                _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
                
                _btnPlay = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BtnPlay");
                _btnHome = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BtnHome");
                _btnReplay = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BtnReplay");

                _btnClose.onMouseClick = _onCloseButtonClick;
                
                _btnPlay.onMouseClick = _onBtnPlay;
                _btnHome.onMouseClick = _onBtnHome;
                _btnReplay.onMouseClick = _onBtnReplay;
                
            // Only Normal and Boss keep the replay button. Any other game type hides it, moves
            // Play to y 55 and moves Home to y -57.
            if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Normal 
                || SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Boss)
            {
            }
            else
            {
                _btnReplay.gameObject.SetActive(false);
                _btnPlay.transform.localPosition = new Vector3(0, 55, 0);
                _btnHome.transform.localPosition = new Vector3(0, -57, 0);
            }
        }

        /// <summary>
        /// Maps m_closeType to its string in param after base.hide has run. There is a case for
        /// each of the three enum values, so param always receives a closeType.
        /// </summary>
        public override void hide()
        {
            base.hide();
            switch (m_closeType)
            {
                case CloseType.Resume:
                    param["closeType"] = "resume";
                    break;
				case CloseType.Restart:
					param["closeType"] = "restart";
					break;
                case CloseType.Home:
                    param["closeType"] = "home";
                    break;
            }
        }

        /// <summary>
        /// The close button and Play both report resume.
        /// </summary>
        private void _onCloseButtonClick(MouseEvent2D evt)
        {
            m_closeType = CloseType.Resume;
            hide();
            
        }

        private void _onBtnPlay(MouseEvent2D evt)
        {
            m_closeType = CloseType.Resume;
            hide();
            
        }

        private void _onBtnHome(MouseEvent2D evt)
        {
            m_closeType = CloseType.Home;
            hide();

        }

        /// <summary>
        /// For any game type other than Normal or Boss, the switch leaves m_closeType as it was
        /// (Resume after init), so hide reports resume.
        /// </summary>
        private void _onBtnReplay(MouseEvent2D evt)
        {
            switch(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType)
            {
                case GameType.Normal:
                case GameType.Boss:
                    m_closeType = CloseType.Restart;
                    break;
            }

            hide();

        }
    }
}
