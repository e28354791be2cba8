/*
 * Shows one character card: a spine avatar in its idle pose, popularity, level, name, skill text
 * and one star icon per grade point. _onAwake caches the child widgets and hides the star
 * template. initialize lifts the avatar's draw order above its window panel. display fills the
 * labels and then reuses or clones star copies kept in _listStar. Extra stars are hidden rather
 * than destroyed, so the pool only grows across calls.
 */
using UnityEngine;
using System;
using Evrera;
using Object = UnityEngine.Object;
using System.Collections.Generic;

namespace Game
{
    public class CompoCharacterBox : MonoObject
    {
        private GameObject _spine;
        private UILabel _txtLevel;
        private UILabel _txtCharacterName;
        private UILabel _txtCharacterInfo;
        private Transform[] transStar;
        /// <summary>
        /// Star copies in display order; entry i is the (i+1)-th visible star, and the list never
        /// shrinks.
        /// </summary>
        private List<Transform> _listStar = new List<Transform>();
        private ButtonForNGUI _btnPlantGrow;
        private UISprite _sprPlantGrow;
        private Transform _objStar;
        private UIGrid _grid;

        private UILabel _txtPopularity;

        protected override void _onAwake()
        {
            _spine = Finder.findChild(transform, "spine").gameObject;
            _txtPopularity = Finder.findChild<UILabel>(transform, "txtLike");
            _txtLevel = Finder.findChild<UILabel>(transform, "txtLevel");
            _txtCharacterName = Finder.findChild<UILabel>(transform, "txtCharacterName");
            _txtCharacterInfo = Finder.findChild<UILabel>(transform, "txtCharacterInfo");
            _grid = Finder.findChild<UIGrid>(transform, "starbox");
            _objStar = Finder.findChild<Transform>(transform, "starbox/star1");
            // star1 is only a clone template, so it is hidden; clones copy this inactive state and
            // must be switched on explicitly.
            _objStar.gameObject.SetActive(false);

        }

        void _onPlantGrowBtn(MouseEvent2D evt)
        {
            WindowParam param = new WindowParam();
            param.aniType = WindowAniType.POP;
            WindowsManager.instance.show<UIPopularDescription>("ui/ui_popularDescription", param, true, true);
        }

        public void initialize()
        {
            var uiPanel = WindowsManager.instance.getMother(transform).gameObject.GetComponent<UIPanel>();
            // The spine avatar draws through a MeshRenderer, not an NGUI widget, so its sorting
            // order is set one above the owning panel's to draw on top of that panel.
            _spine.GetComponent<MeshRenderer>().sortingOrder = uiPanel.sortingOrder + 1;
        }

        public void display(UIMiniProfile_Couple.DisplayInfo disp)
        {
            // The skin is chosen by the character value's string form, then the idle animation is
            // started on the new skin.
            Character.AvatarSystem.instance.change(_spine, disp.getCharacter().ToString());
            Character.AvatarSystem.instance.play(_spine, "idle");
            _txtPopularity.text = String.Format("인기도 {0}", disp.popularity);
            _txtLevel.text = String.Format("Lv.{0}", disp.level);
            _txtCharacterName.text = disp.charName;
            _txtCharacterInfo.text = disp.skillInfo;

            // All pooled stars are hidden first; for example, grade 5 then grade 3 leaves stars 4
            // and 5 hidden.
            for (int i = 0; i < _listStar.Count; i++)
            {
                _listStar[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < disp.charGrade; i++)
            {
                // Each missing index is filled in order, so Add always places the new clone at
                // index i.
                if (_listStar.Count > i)
                {
                    _listStar[i].gameObject.SetActive(true);
                }
                else
                {
                    _listStar.Add((Transform)Instantiate(_objStar));
                    // SetParent keeps world placement by default, so scale, position and rotation
                    // are reset to local defaults afterwards.
                    _listStar[i].SetParent(_grid.transform);
                    _listStar[i].localScale = Vector3.one;
                    _listStar[i].localPosition = Vector3.zero;
                    _listStar[i].localRotation = Quaternion.identity;
                    _listStar[i].gameObject.SetActive(true);
                }

            }

            // Asks the UIGrid to lay out the active stars again, since their count may have
            // changed.
            _grid.repositionNow = true;
        }
    }
}
