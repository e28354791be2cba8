using UnityEngine;
using System.Collections;

namespace Game
{
	/// <summary>
	/// "Ready" then "Go" at the start of a stage. ScenePuzzle starts the game 1.3 s after asking
	/// for it, so the whole effect ends within that time.
	/// </summary>
	public class ReadyIndicator : BaseUIIndicator
	{
		private const float READY_TIME = 0.7f;
		private const float GO_TIME = 0.5f;

		private UISpriteObject m_spReady;
		private UISpriteObject m_spGo;

		public override void Show()
		{
			visible = true;
			m_spReady.visible = true;
			m_spGo.visible = false;

			StartCoroutine(onShow());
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

			m_spReady = Finder.findChild<UISpriteObject>(transform, "spReady");
			m_spGo = Finder.findChild<UISpriteObject>(transform, "spGo");
		}

		private IEnumerator onShow()
		{
			yield return new WaitForSeconds(READY_TIME);

			m_spReady.visible = false;
			m_spGo.visible = true;

			yield return new WaitForSeconds(GO_TIME);

			base.Show();
		}

		#endregion
	}
}
