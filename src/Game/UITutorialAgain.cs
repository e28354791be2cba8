/*
 * Shows a window that lists tutorials in a scrolling grid, three per row, and runs the one the
 * player clicks. _generateList builds one model per button label with its text and a completion
 * flag, pairing each label with the step at the same index in _tutorials. GridItem reads that
 * model to show a numbered preview image, the label, and a dimming box over tutorials not yet
 * completed. The click handler maps a cell's modelIndex back into _tutorials and asks
 * TutorialManager to run that step.
 */
using UnityEngine;
using Evrera;

namespace Game
{
    public class UITutorialAgain : MonoWindow
    {
        internal class GridItem : GridItemBase2
        {
            UILabel _txt;
            UITexture _uiTexture;
            GameObject _dimned;

            protected override void _onAwake()
            {
                _txt = Finder.findChild<UILabel>(transform, "txt");
                _uiTexture = Finder.findChild<UITexture>(transform, "preview");
                _dimned = Finder.findChild(transform, "disBox").gameObject;
            }

            protected override void _onSetModel()
            {

            }

            public override void display()
            {
                // The cell for the last label has a null model and stops here, so its preview,
                // text and dimming are never set.
                if (param == null)
                    return;

                if (param["enable"] == null)
                    return;

                // enable holds TutorialManager.isComplete for the step, so an incomplete tutorial
                // shows with the dimming box on.
                enable = System.Convert.ToBoolean(param["enable"]);

                // Preview images are numbered from 1: the cell at modelIndex 0 loads
                // tutorial/preview_1, and index 4 loads tutorial/preview_5.
                _uiTexture.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("tutorial/preview_" + (1 + modelIndex));
                _txt.text = param["text"].ToString();
                _dimned.SetActive(!enable);

            }
        }

        /// <summary>
        /// Order matters: _generateList pairs entry i with buttonName[i], and the click handler
        /// runs _tutorials[modelIndex], so reordering one list without the other mislabels cells.
        /// </summary>
        TutorialStep[] _tutorials = new TutorialStep[]
        {
            TutorialStep.CHARACTER
            , TutorialStep.INGAME_BASIC     //기본룰
            , TutorialStep.BATTLE           //배틀월드
            , TutorialStep.QUESTWORLD       //퀘스트월드
            , TutorialStep.INGAME_BLINKBLOCK    //깜빡이 블록
            , TutorialStep.INGAME_KEYBLOCK      //열쇠블럭
            , TutorialStep.INGAME_GOLDENKEY     //황금열쇠
            , TutorialStep.INGAME_STONEWALL     //돌테두리
            , TutorialStep.INGAME_QUESTION      //물음표블록
            , TutorialStep.INGAME_ROPE          //정신줄블록
		    , TutorialStep.INGAME_BOSS			//보스몬스터 잡기
            , TutorialStep.INGAME_TURN		    //턴제 모드 안내
            , TutorialStep.INGAME_NUMBLOCK		//숫자블록 모드 안내
            , TutorialStep.INGAME_PRISON		//클래식 모드 안내
        };
        public UITutorialAgain()
        {

        }

        protected override void _onAwake()
        {
            base._onAwake();

            _generateList();

            EndlessScrollView2 scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
            scrollview.onMouseEventItem = _onMouseEventItem;
            scrollview.itemType = typeof(GridItem);
            scrollview.cellSpaceX = 160;
            scrollview.cellSpaceY = 200;
            scrollview.itemNumsPerLine = 3;
            scrollview.setModels(_generateList());
            scrollview.display(0);
            scrollview.itemOrigin.gameObject.SetActive(false);

            Finder.findChild<ButtonForNGUI>(transform, "btnClose").onMouseClick = (evt) =>
            {
                hide();
            };

            _initialized = true;
        }

        void _onMouseEventItem(MouseEvent2D evt)
        {
            GridItemBase2 grid = evt.target as GridItemBase2;

            // Only clicks on a grid cell get through; the index check drops the last cell, index
            // 14, which has no step in the 14-entry _tutorials.
            if (evt.type != TouchState.MOUSE_CLICK || null == grid || grid.modelIndex >= _tutorials.Length)
                return;

            // Clicking the CHARACTER or QUESTWORLD cell does nothing here; STORYWORLD is not in
            // _tutorials, so that test never matches for these cells.
            if (_tutorials[grid.modelIndex] != TutorialStep.CHARACTER &&
               _tutorials[grid.modelIndex] != TutorialStep.QUESTWORLD &&
               _tutorials[grid.modelIndex] != TutorialStep.STORYWORLD)
            {
                TutorialManager.instance.tutorial(_tutorials[grid.modelIndex], null, false);
            }
        }

        /// <summary>
        /// The result is sized to buttonName (15) but only the first _tutorials.Length (14) entries
        /// are filled. The last one stays null.
        /// </summary>
        Evrera.Net.BaseModel[] _generateList()
        {
            string[] buttonName = new string[]
            {
                "캐릭터"
                , "기본룰/아이템"
                , "배틀월드"
                , "퀘스트월드"
                , "깜빡이블록"
                , "열쇠블록"
                , "황금열쇠"
                , "돌 테두리"
                , "물음표블록"
                , "정신줄블록"
                , "보스전"
                , "클래식모드"
                , "숫자블록"
                , "어두컴컴모드"
                , "함께하기"
            };

            Evrera.Net.BaseModel[] scrollData = new Evrera.Net.BaseModel[buttonName.Length];

            for (int i = 0; i < scrollData.Length; ++i)
            {
                if (i < _tutorials.Length)
                {
                    scrollData[i] = new Evrera.Net.BaseModel();
                    scrollData[i]["text"] = buttonName[i];
                    scrollData[i]["enable"] = TutorialManager.instance.isComplete(_tutorials[i]);
                }
            }

            return scrollData;
        }
    }
}
