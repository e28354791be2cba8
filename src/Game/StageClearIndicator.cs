using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// Stage clear indicator.
	/// </summary>	
	public class StageClearIndicator : BaseUIIndicator
	{
		private const float EFFECT_FINISH_TIME = 3.0f;

		private Evrera.MonoObject	m_firecracker;

		/// <summary>
		/// Show this instance.
		/// </summary>
		public override void Show()
		{
			visible = true;
			// The base display appears only after EFFECT_FINISH_TIME (three seconds), and each
			// call to Show starts its own timer.
			StartCoroutine(onComplete());
		}

		/// <summary>
		/// Hide this instance.
		/// </summary>
		public override void Hide()
		{	
			visible = false;
			base.Hide ();
		}

		#region Private

		/// <summary>
		/// Initialize this instance.
		/// override to initialize
		/// </summary>
		protected override void _onAwake()
		{
			base._onAwake ();
			m_firecracker = gameObject.AddComponent<Evrera.MonoObject>();
		}

		private IEnumerator onComplete()
		{	
			yield return new WaitForSeconds(EFFECT_FINISH_TIME);
			finishEffect();
		}

		private void finishEffect()
		{
			base.Show ();
		}
		#endregion
	}

}
