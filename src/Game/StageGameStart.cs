/*
 * Starts a story stage from the world map. GameStart opens the stage-ready window with the stage
 * number and panel position. If the player has reached stage 16 without finishing the battle
 * tutorial, it starts that tutorial instead. Inited must be called first with the object holding
 * StoryWorldMenu, because the tutorial path calls into it.
 */
using Evrera;
using UnityEngine;
using static Game.StageIcons;

namespace Game
{
    public class StageGameStart : MonoWindow
    {
        StoryWorldMenu _storyWorldMenu;

        public StageGameStart()
        { }

        public void GameStart(int nStageNum, string uiPanelPos = "")
        {
            if (16 <= Player.instance.m.activeStage && TutorialManager.instance.isComplete(TutorialStep.BATTLE) == false)
            {
                _storyWorldMenu.startBattleTutorial();
                return;
            }

            WindowParam winParam = new WindowParam();
            winParam["stage"] = nStageNum;
            winParam["panelpos"] = uiPanelPos;
            winParam.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<UIStageReady>("ui/ui_stageReady", winParam);
        }

        public void Inited(GameObject obj)
        {
            if (null != obj)
            {
                _storyWorldMenu = obj.GetComponent<StoryWorldMenu>();
            }
        }

        void _onStageMouseEvent(MouseEvent evt)
        {
            if (null != evt.target && evt.type == TouchState.MOUSE_CLICK)
            {
                StageIcon component = evt.target.GetComponent<StageIcon>();
                if (null != component)
                {
                    // Icons at or beyond the configured end number play nothing; others play the
                    // click sound when they have a grade above zero or are the player's current
                    // stage.
                    if (component.stageNumber >= GameConfig.endStageIconNum) return;

                    if (0 < component.grade || component.stageNumber == Player.instance.m.activeStage)
                    {
                        SoundManager.instance.play("se_6");
                    }
                }
            }
        }
    }
}
