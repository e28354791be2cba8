using UnityEngine;
using System.Collections;

namespace Game
{
	/// <summary>
	/// The plus/minus bonus shown after a cleared mini game map. The sign flips back and forth and
	/// stops on one; "show" is dispatched when it has stopped.
	/// </summary>
	public class PlusMinusBonus : BaseUIIndicator
	{
		private const float FLIP_INTERVAL = 0.1f;
		private const int FLIP_COUNT = 15;
		private const float RESULT_TIME = 1.5f;

		private UISpriteObject m_spPlus;
		private UISpriteObject m_spMinus;

		public override void Show()
		{
			visible = true;
			StartCoroutine(onFlip());
		}

		public override void Hide()
		{
			StopAllCoroutines();
			visible = false;
			base.Hide();
		}

		#region Private

		protected override void _onAwake()
		{
			base._onAwake();

			m_spPlus = Finder.findChild<UISpriteObject>(transform, "spPlus");
			m_spMinus = Finder.findChild<UISpriteObject>(transform, "spMinus");
		}

		private IEnumerator onFlip()
		{
			bool bPlus = false;
			int nFlip = FLIP_COUNT + Random.Range(0, 2);

			for (int i = 0; i < nFlip; ++i)
			{
				bPlus = !bPlus;
				m_spPlus.visible = bPlus;
				m_spMinus.visible = !bPlus;
				SoundManager.instance.play("se_6");

				yield return new WaitForSeconds(FLIP_INTERVAL);
			}

			yield return new WaitForSeconds(RESULT_TIME);

			base.Show();
		}

		#endregion
	}
}
