/*
 * Runs a paged in-game tutorial chosen by the step name passed in param["step"]. init shows either
 * the basic content or the ETC content and moves it to its first page. The prev and next buttons
 * then change the page counter of whichever content is active. After every move, SetButton works
 * out which of prev, next and close to show from the page number and, for ETC steps, a per-step
 * page count. Device input is switched off in init and back on in _close, which also marks the
 * step complete in TutorialManager and hides the window.
 */
using UnityEngine;
using Evrera;

namespace Game
{
    public class UITutorialIngame : MonoWindow
    {

        ButtonForNGUI _btnPrev;
        ButtonForNGUI _btnNext;
        ButtonForNGUI _btnSkip;
        ButtonForNGUI _btnClose;

        /// <summary>
        /// Page counts per ETC step, passed to SetETCButtonState as nMaxPage; pages are numbered
        /// from 0, so a count of 2 means pages 0 and 1.
        /// </summary>
        static int ETC_ROPE_MAXPAGE = 2;
		static int ETC_TURN_MAXPAGE = 2;
		static int ETC_PRISON_MAXPAGE = 2;
        static int ETC_BOSS_MAXPAGE = 2;
        static int ETC_GOLDENKEY_MAXPAGE = 2;
        static int ETC_KEYBLOCK_MAXPAGE = 2;
        static int ETC_QUESTION_MAXPAGE = 2;
        static int ETC_NUMBLOCK_MAXPAGE = 2;
        static int ETC_BLINKBLOCK_MAXPAGE = 2;
        static int ETC_STONEWALL_MAXPAGE = 2;
        static int ETC_MULTI_MAXPAGE = 4;

        /// <summary>
        /// InitIngameTutorial starts the basic content at page 1, and SetBasicButtonState handles
        /// pages 0 to 4.
        /// </summary>
        int _nBasicPage = 2;
        int _nETCPage = 0;
        /// <summary>
        /// Name of the TutorialStep taken from param["step"]; SetButton and InitIngameTutorial
        /// compare it to step names, and _close parses it back into the enum.
        /// </summary>
        string _sStep;

        /// <summary>
        /// Shared speech-bubble label; SetBasicText and SetETCText both write here.
        /// </summary>
        UILabel labelExplain;
        TutorialIngameBasic tutoIngameBasic;
        TutorialIngameETC tutoIngameETC;

        public UITutorialIngame()
        {

        }

        protected override void _onAwake()
        {
            base._onAwake();

            _btnPrev = Finder.findChild<ButtonForNGUI>(transform, "container_0/btnPrev");
            _btnNext = Finder.findChild<ButtonForNGUI>(transform, "container_0/btnNext");
            _btnSkip = Finder.findChild<ButtonForNGUI>(transform, "container_0/btnSkip");
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "container_0/btnClose");

            labelExplain = Finder.findChild<UILabel>(transform, "container_0/bubbleBox/Sprite/txt");
            // Cleared so no text shows until a caller sets some.
            labelExplain.text = string.Empty;

			tutoIngameBasic = Finder.findChild<TutorialIngameBasic>(transform, "container_0/content_Basic");
            tutoIngameETC = Finder.findChild<TutorialIngameETC>(transform, "container_0/content_Etc");

            _btnPrev.onMouseClick = _onClickBtn;
            _btnNext.onMouseClick = _onClickBtn;
            _btnSkip.onMouseClick = _onClickBtn;
            _btnClose.onMouseClick = _onClickBtn;

            //이전 버튼
            _btnPrev.spriteNameDisable = "im_arrow_06";

            _btnSkip.SetText("Label", Languages.instance.find("SKIP"));
            UILabel newTitle = Finder.findChild<UILabel>(transform, "container_0/content_Basic/new_title");
            newTitle.text = Languages.instance.find("WORLD_LABEL_OPTION_TUTORIAL");
        }

        public override void init()
        {
            base.init();

            if (param["step"] == null)
            {
                // Without a step the window hides at once, before input is disabled, so nothing
                // needs restoring.
                hide();
                return;
            }

            _sStep = param["step"].ToString();
            InitIngameTutorial(_sStep);

            // Player input stays off while the tutorial shows; within this class only _close turns
            // it back on.
            DeviceInputManager.instance.enable = false;
            _initialized = true;

            // Invoke with a delay of 0 defers DisappearDimmed instead of calling it inline during
            // init.
            Invoke("DisableDimmed", 0);
        }

        void DisableDimmed()
        {
            WindowsManager.instance.DisappearDimmed();
        }

        private void _onClickBtn(MouseEvent2D evt)
        {
            TouchState type = evt.type;
            if (type == TouchState.MOUSE_CLICK)
            {

                // InitIngameTutorial fixed which content is active, so this decides whether the
                // buttons page the basic or the ETC content.
                if (tutoIngameBasic.gameObject.activeSelf)
                {
                    if (_btnPrev == evt.target)
                    {
                        // Pages are not range-checked; the prev, next and close visibility set by
                        // SetButton is what limits where a click can go.
                        _moveBasicPage(_nBasicPage - 1);
                    }
                    else if (_btnNext == evt.target)
                    {
                        _moveBasicPage(_nBasicPage + 1);

                    }
                    else if (_btnSkip == evt.target || _btnClose == evt.target)
                    {
                        _close();
                    }
                }
                else
                {
                    if (_btnPrev == evt.target)
                    {
                        _moveETCPage(_nETCPage - 1);
                    }
                    else if (_btnNext == evt.target)
                    {
                        _moveETCPage(_nETCPage + 1);
                    }
                    else if (_btnSkip == evt.target || _btnClose == evt.target)
                    {
                        _close();
                    }
                }

            }
        }

		private void _close()
        {
            DeviceInputManager.instance.enable = true;

            // Enum.Parse throws if _sStep is not a TutorialStep name; a valid name marks that step
            // complete.
            TutorialStep step = (TutorialStep)System.Enum.Parse(typeof(TutorialStep), _sStep);
			TutorialManager.instance.complete (step);

            if (step == TutorialStep.INGAME_BASIC)
            {
                ADBrixManager.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_02_terms);
            }
          
			hide();
		}

        private void InitIngameTutorial(string _sStep)
        {
            if (_sStep == TutorialStep.INGAME_BASIC.ToString())
            {
                tutoIngameBasic.gameObject.SetActive(true);
                tutoIngameETC.gameObject.SetActive(false);
                // The basic content starts at page 1, where prev is disabled and next and close
                // are hidden, so the way on from pages 1 to 3 is the public _moveBasicPageForced.
                _moveBasicPage(1);
            }
            else
            {
                tutoIngameBasic.gameObject.SetActive(false);
                tutoIngameETC.gameObject.SetActive(true);
                // Every other step starts at page 0 of the ETC content, which receives _sStep to
                // pick its pages.
                _moveETCPage(0);
            }
        }

        private void _moveBasicPage(int nPage)
        {
            Debug.Log("Move Basic Page : " + nPage);
            _nBasicPage = nPage;

            tutoIngameBasic.SetBasicCurrentPage(_nBasicPage);
            SetButton();
        }

        /// <summary>
        /// Public entry for moving the basic content to any page, including those where no
        /// navigation button is shown.
        /// </summary>
        public void _moveBasicPageForced(int nPage)
        {
            Debug.Log("Move basic Page Forcesd" + nPage);
            _moveBasicPage(nPage);
        }

        private void _moveETCPage(int nPage)
        {
            _nETCPage = nPage;

            tutoIngameETC.SetETCCurrentPage(_sStep, _nETCPage);
            SetButton();
        }

        public void SetBasicText(string Explain)
        {
            labelExplain.text = Explain;
        }

        /// <summary>
        /// ETC text goes to the same bubble label as basic text.
        /// </summary>
        public void SetETCText(string Explain)
        {
            SetBasicText(Explain);
        }

        /// <summary>
        /// Picks the button rules for the current step; a step with no branch here, such as
        /// CHARACTER, leaves the buttons as they were.
        /// </summary>
        void SetButton()
        {
            if (_sStep == TutorialStep.INGAME_BASIC.ToString())
            {
                SetBasicButtonState(_nBasicPage);

            }
            else if (_sStep == TutorialStep.INGAME_ROPE.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_ROPE_MAXPAGE);

            }
            else if (_sStep == TutorialStep.INGAME_TURN.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_TURN_MAXPAGE);
            }
			else if (_sStep == TutorialStep.INGAME_PRISON.ToString())
			{
				SetETCButtonState (_nETCPage, ETC_PRISON_MAXPAGE);
			}
            else if (_sStep == TutorialStep.INGAME_BOSS.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_BOSS_MAXPAGE);
            }
            else if (_sStep == TutorialStep.INGAME_GOLDENKEY.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_GOLDENKEY_MAXPAGE);
            }
            else if (_sStep == TutorialStep.INGAME_KEYBLOCK.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_KEYBLOCK_MAXPAGE);
            }
            else if (_sStep == TutorialStep.INGAME_QUESTION.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_QUESTION_MAXPAGE);
            }
            else if (_sStep == TutorialStep.INGAME_STONEWALL.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_STONEWALL_MAXPAGE);
            }
            else if (_sStep == TutorialStep.INGAME_NUMBLOCK.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_NUMBLOCK_MAXPAGE);
            }
            else if (_sStep == TutorialStep.INGAME_BLINKBLOCK.ToString())
            {
                SetETCButtonState(_nETCPage, ETC_BLINKBLOCK_MAXPAGE);
            }
        }


        /// <summary>
        /// Same button state as page 0 of the basic content, without changing _nBasicPage.
        /// </summary>
        public void SetBasicButtonStateForced()
        {
            _btnPrev.enable = false;
			_btnNext.gameObject.SetActive (true);
            _btnClose.gameObject.SetActive(false);
        }

        /// <summary>
        /// Page 0 shows only next, pages 1 to 3 show no navigation, and page 4 shows only close;
        /// prev is disabled on every page, and any other number only logs.
        /// </summary>
        void SetBasicButtonState(int nCurrentPage)
        {
            if (nCurrentPage == 0)
            {
                _btnPrev.enable = false;
                _btnNext.gameObject.SetActive(true);
				_btnClose.gameObject.SetActive(false);
			}
            else if (nCurrentPage == 1 || nCurrentPage == 2 || nCurrentPage == 3)
            {
                _btnPrev.enable = false;
                _btnNext.gameObject.SetActive(false);
                _btnClose.gameObject.SetActive(false);
            }
            else if (nCurrentPage == 4)
            {
                _btnPrev.enable = false;
                _btnNext.gameObject.SetActive(false);
                _btnClose.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("SetBasicButtonState ======= 해당 사항 없음");
            }
        }

        /// <summary>
        /// With nMaxPage 2, page 0 disables prev and shows next; page 1 enables prev, hides next
        /// and shows close because 1 + 1 &gt;= 2. A one-page step shows close on page 0, and a
        /// negative page matches no case and only logs.
        /// </summary>
        void SetETCButtonState(int nCurrentPage, int nMaxPage)
        {
            MonoConsole.log(new object[] { "SetETCButtonState : " + nCurrentPage + "-" + nMaxPage });

            if (nCurrentPage == 0 && nCurrentPage + 1 >= nMaxPage)
            {
                _btnPrev.enable = false;
                _btnNext.gameObject.SetActive(false);
                _btnClose.gameObject.SetActive(true);
            }
            else if (nCurrentPage == 0 && nCurrentPage + 1 < nMaxPage)
            {
                _btnPrev.enable = false;
                _btnNext.gameObject.SetActive(true);
                _btnClose.gameObject.SetActive(false);
            }
            else if (nCurrentPage > 0 && nCurrentPage + 1 >= nMaxPage)
            {
                _btnPrev.enable = true;
                _btnNext.gameObject.SetActive(false);
                _btnClose.gameObject.SetActive(true);
            }
            else if (nCurrentPage > 0 && nCurrentPage + 1 < nMaxPage)
            {
                _btnPrev.enable = true;
                _btnNext.gameObject.SetActive(true);
                _btnClose.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("SetETCButtonState ======= 해당 사항 없음");
            }
        }
    }
}
