/*
 * Fills the co-op clear result window when it opens. init reads the reply and the clear time from
 * the window's parameters. It writes the title, time, score, summed coins and lit stars, then
 * plays a sound and marks the window initialized. Without a reply it hides at once instead.
 */
using System;
using UnityEngine;
using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// Result window after a cleared co-op stage, filled from param["response"] (the game/save
	/// reply) and param["clearTime"] in seconds. Close reports a plain close through
	/// param["WindowsClose"] (null), which ends the stage.
	/// </summary>
	public class ResultStageClearCoopWindow : MonoWindow
	{
		private UILabel _txtTitle;
		private UILabel _txtClearTime;
		private UILabel _txtScore;
		private UILabel _txtCoin;
		private UISprite[] _spStars = new UISprite[3];
		private ButtonForNGUI _btnClose;

		protected override void _onAwake()
		{
			base._onAwake();

			_txtTitle = Finder.findChild<UILabel>(transform, "Container_0/foundation/frame/spWindowTitle/spBg/Label_Title");
			_txtClearTime = Finder.findChild<UILabel>(transform, "Container_0/Top/Time/Label");
			_txtScore = Finder.findChild<UILabel>(transform, "Container_0/Top/Score/Label");
			_txtCoin = Finder.findChild<UILabel>(transform, "Container_0/Top/Compensation/LabelCoin");

			for (int i = 0; i < _spStars.Length; i++)
			{
				_spStars[i] = Finder.findChild<UISprite>(transform, "Container_0/Top/clearGrade/star" + i);
				_spStars[i].gameObject.SetActive(false);
			}

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
			_btnClose.onMouseClick = _onClickCloseButton;
		}

		public override void init()
		{
			base.init();

			// Without a reply the window is closed as a plain close, so the stage still ends.
			if (null == param || null == param["response"])
			{
				if (null != param)
					param["WindowsClose"] = null;
				hide();
				return;
			}

			_txtTitle.text = Languages.instance.find("STAGE_TITLE");

			// The clear time shows as mm:ss, e.g. 125 gives "02:05".
			int clearTime = 0;
			if (null != param["clearTime"])
			{
				// Convert.ToSingle accepts any boxed number. The value is truncated and negatives
				// become 0, e.g. 125.9 gives 125.
				clearTime = Mathf.Max(0, (int)Convert.ToSingle(param["clearTime"]));
			}
			_txtClearTime.text = string.Format("{0}:{1}", (clearTime / 60).ToString("00"), (clearTime % 60).ToString("00"));

			Response response = param["response"] as Response;
			// A missing result leaves score, coins and stars as the prefab shows them.
			STGameResult gameResult = (null == response || null == response.result) ? null : response.result.gameResult;
			if (null != gameResult)
			{
				_txtScore.text = gameResult.score.ToString("N0");
				// The shown coins are the sum of the clear, grade and character coins, with
				// thousands separators.
				_txtCoin.text = (gameResult.clearCoin + gameResult.clearGradeCoin + gameResult.characterCoin).ToString("N0");

				for (int i = 0; i < _spStars.Length; i++)
				{
					// Grade n lights the first n stars, e.g. 2 lights star0 and star1.
					_spStars[i].gameObject.SetActive(i < gameResult.clearGrade);
				}
			}

			SoundManager.instance.play("se_74");
			_initialized = true;
		}

		private void _onClickCloseButton(MouseEvent2D evt)
		{
			// The same plain close as an empty reply, so the caller sees no other outcome.
			param["WindowsClose"] = null;
			hide();
		}
	}
}
