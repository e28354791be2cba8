using System;
using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// Stage card of the 3D world map for param["stage"]: the stage number and its clear grade.
	/// Start opens the stage ready window for the stage; Close shuts the card.
	/// </summary>
	public class StageDetailWindow : MonoWindow
	{
		private UILabel _txtStage;
		private ClearGradeIconsContainer _gradeContainer;
		private ButtonForNGUI _btnStart;
		private ButtonForNGUI _btnClose;

		private int _nStageNum;

		protected override void _onAwake()
		{
			base._onAwake();

			_txtStage = Finder.findChild<UILabel>(transform, "foundation/txtStage");
			_gradeContainer = Finder.findChild<ClearGradeIconsContainer>(transform, "ClearGradeIconsContainer");

			_btnStart = Finder.findChild<ButtonForNGUI>(transform, "btnStart");
			_btnStart.SetText("Label", Languages.instance.find("BTN_OK"));
			_btnStart.onMouseClick = _onClickStart;

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
			_btnClose.onMouseClick = _onClickClose;
		}

		/// <summary>
		/// Stages without a grade yet show no stars.
		/// </summary>
		public override void init()
		{
			base.init();

			if (null == param || null == param["stage"])
				return;

			_nStageNum = Convert.ToInt32(param["stage"]);
			_txtStage.text = _nStageNum.ToString();

			int grade = 0;
			int[] clearGrades = Player.instance.clearGrades;
			if (null != clearGrades && 0 < _nStageNum && _nStageNum <= clearGrades.Length)
			{
				grade = clearGrades[_nStageNum - 1];
			}
			_gradeContainer.grade = grade;

			_initialized = true;
		}

		private void _onClickStart(MouseEvent2D evt)
		{
			WindowParam winParam = new WindowParam();
			winParam["stage"] = _nStageNum;
			winParam.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<UIStageReady>("ui/ui_stageReady", winParam);

			hide();
		}

		private void _onClickClose(MouseEvent2D evt)
		{
			hide();
		}
	}
}
