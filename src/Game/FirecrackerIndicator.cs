/*
 * Shows the finish label at once and runs the base indicator's Show only after EFFECT_FINISH_TIME
 * (2 seconds). Hide stops that pending wait first, so a hidden indicator never gets the delayed
 * base Show.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
	/// <summary>
	/// "Finish" with fire crackers at the end of a match.
	/// </summary>
	public class FirecrackerIndicator : BaseUIIndicator
	{
		private const float EFFECT_FINISH_TIME = 2.0f;

		private UISpriteObject m_spLabel;

		public override void Show()
		{
			visible = true;
			m_spLabel.visible = true;

			// Each call starts another wait, so two Show calls reach base.Show twice.
			StartCoroutine(onComplete());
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

			m_spLabel = Finder.findChild<UISpriteObject>(transform, "spLabel");
		}

		private IEnumerator onComplete()
		{
			yield return new WaitForSeconds(EFFECT_FINISH_TIME);
			base.Show();
		}

		#endregion
	}
}
