/*
 * Shows a terms-of-use window with three checkbox rows, an all toggle, a detail link and an OK
 * button. Each row toggles its own agreement. The all checkbox sets every row to its new state,
 * but it does not update when rows change. Every frame, the OK button turns yellow when rows 0 and
 * 1 are agreed and gray otherwise. A click acts only under that same condition: it saves the
 * agreement and app version to LocalCache, passes the choices to PMManager, sets ok in param and
 * hides the window. Row 2 is optional and feeds only the advertise policy.
 */
using Evrera;
using UnityEngine;

namespace Game
{
    public class UITermsOfUse : MonoWindow
    {

        private class BtnTerm : ButtonForNGUI
        {
            private ButtonForNGUI _btnCheck;
            private ButtonForNGUI _btnView;
            private UILabel _txtTitle;

            private UISprite _spCheck;
            private bool _isAgree;
            /// <summary>
            /// Setting IsAgree also shows or hides the check mark, once InitInstances has found it.
            /// </summary>
            public bool IsAgree
            {
                get
                {
                    return _isAgree;
                }
                set
                {
                    _isAgree = value;
                    if (_spCheck != null)
                        _spCheck.enabled = IsAgree;
                }
            }


            protected override void _onAwake()
            {
                base._onAwake();
            }


            /// <summary>
            /// The title key is one-based, so index 0 loads TERMS_CHECK_1. The row's agreement
            /// starts unchecked each time this runs.
            /// </summary>
            public void InitInstances(int index)
            {
                _txtTitle = Finder.findChild<UILabel>(transform, "Label");
                _spCheck = Finder.findChild<UISprite>(transform, "checkBox/iconCheck");
                _btnCheck = Finder.findChild<ButtonForNGUI>(transform, "checkBox");
                _btnCheck.onMouseClick += (MouseEvent2D evt) =>
                {
                    IsAgree = !IsAgree;
                };

                _index = index;
                var num = _index + 1;
                _txtTitle.text = Languages.instance.find("TERMS_CHECK_" + num);

                IsAgree = false;
            }

        }
        private UILabel _txtTitle;
        private BtnTerm[] _btnTerm = new BtnTerm[3];
        private ButtonForNGUI _btnAll;
        private ButtonForNGUI _btnOk;
        private ButtonForNGUI _btnView;  // 이용약관 보기
        private UISprite _spCheckAll;

        private bool _isCheckAll;
        /// <summary>
        /// This setter uses _spCheckAll, which initInstances finds before the first assignment.
        /// </summary>
        private bool IsCheckAll
        {
            get
            {
                return _isCheckAll;
            }
            set
            {
                _isCheckAll = value;
                _spCheckAll.enabled = _isCheckAll;
            }
        }


        protected override void _onAwake()
        {
            base._onAwake();
            initInstances();
        }

        private void initInstances()
        {
            _txtTitle = Finder.findChild<UILabel>(transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
            _txtTitle.text = Languages.instance.find("TERMS_TITLE");

            _btnAll = Finder.findChild<ButtonForNGUI>(transform, "btnAll/checkBox");

            UILabel tmpTile = Finder.findChild<UILabel>(transform, "btnAll/Label");
            tmpTile.text = Languages.instance.find("TERMS_TOTAL");

            _spCheckAll = Finder.findChild<UISprite>(transform, "btnAll/checkBox/iconCheck");
            _btnAll.onMouseClick += (MouseEvent2D evt) =>
            {
                IsCheckAll = !IsCheckAll;
                // Copies the new all state to every row, overwriting individual choices.
                for (int i = 0; i < _btnTerm.Length; i++)
                    _btnTerm[i].IsAgree = IsCheckAll;
            };

            _btnOk = Finder.findChild<ButtonForNGUI>(transform, "btnOk");
            _btnOk.SetText("Label", Languages.instance.find("TERMS_OK"));
            _btnOk.onMouseClick += (MouseEvent2D evt) =>
            {
                _onClickAgree();
            };

            _btnView = Finder.findChild<ButtonForNGUI>(transform, "btnView");
            _btnView.onMouseClick += (MouseEvent2D evt) =>
            {
                BaseSingleton<PMManager>.Instance.openTermsAndPolicy();
            };
            UILabel tmpView = _btnView.GetComponent<UILabel>();
            tmpView.text = Languages.instance.find("TERMS_SEE_DETAIL");

            for (int i = 0; i < _btnTerm.Length; i++)
            {
                // Rows are found as box_00, box_01 and box_02, matching the three-slot array.
                _btnTerm[i] = Finder.findChild<BtnTerm>(transform, "box_" + i.ToString("D2"));
                _btnTerm[i].InitInstances(i);
            }

            IsCheckAll = false;
            _initialized = true;
        }

        protected override void _onUpdate()
        {
            base._onUpdate();
            // The button sprite is recomputed on every update, not on each toggle.
            if (_btnTerm[0].IsAgree == true && _btnTerm[1].IsAgree == true)
                _btnOk.GetComponent<UISprite>().spriteName = "btn_yellow";
            else
                _btnOk.GetComponent<UISprite>().spriteName = "btn_gray";

        }
        private void _onClickAgree()
        {
            if (_btnTerm[0].IsAgree == true && _btnTerm[1].IsAgree == true)
            {
                // The cache is loaded, updated with the agreement and current app version, and
                // saved.
                LocalCache.instance.load();
                LocalCache.instance.m.agreedTerms = true;
                LocalCache.instance.m.agreedTermsVersion = AppInfo.instance.version;
                LocalCache.instance.save();
                // The publisher policy always receives true here, because this branch requires
                // rows 0 and 1. Row 2's choice is passed as both advertise arguments.
                BaseSingleton<PMManager>.Instance.SetPublisherPolicy(_btnTerm[0].IsAgree && _btnTerm[1].IsAgree);
                BaseSingleton<PMManager>.Instance.SetAdvertisePolicy(_btnTerm[2].IsAgree, _btnTerm[2].IsAgree);

                param["ok"] = true;

                hide();

                BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_02_terms);
            }
        }
    }
}
